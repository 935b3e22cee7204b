using System;
using System.Windows.Forms;

namespace Obvolin
{
	public partial class frmApp
	{
		internal void OnHelpTrialVersion(object sender, EventArgs e)
		{
		}

		internal void OnHelpGettingStarted(object sender, EventArgs e)
		{
		}

		internal void OnHelpContents(object sender, EventArgs e)
		{
		}

		internal void OnVisitHomePage(object sender, EventArgs e)
		{
		}
	}
}
