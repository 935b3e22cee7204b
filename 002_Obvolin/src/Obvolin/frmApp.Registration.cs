using System;
using System.Windows.Forms;

using MeldeNex.Registration;

namespace Obvolin
{
	public partial class frmApp
	{
		internal void OnVisitPurchase(object sender, EventArgs e)
		{
		}

		internal void OnRegister(object sender, EventArgs e)
		{
		}
	}
}
