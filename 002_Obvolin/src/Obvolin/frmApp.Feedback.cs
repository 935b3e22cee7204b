using System;
using System.Windows.Forms;

using MeldeNex.Libraries.Feedback;

namespace Obvolin
{
	public partial class frmApp
	{
		partial void InitializeFeedbackCommands()
		{
			// Before the separator and About that the registration commands added last
			mnuHelp.MenuItems.Add(mnuHelp.MenuItems.Count - 2, new MenuItem("Send &Feedback...", new EventHandler(OnHelpFeedback)));
			this.Shown += new EventHandler(OnFeedbackShown);
		}

		/// <summary>Counts the run and, on the run it is due, asks for feedback.</summary>
		private void OnFeedbackShown(object sender, EventArgs e)
		{
			FeedbackManager.DoFeedback(Application.UserAppDataRegistry, this, "Obvolin", WebsiteLinks.PostComment, WebsiteLinks.SuggestFeature, WebsiteLinks.BugReport);
		}

		private void OnHelpFeedback(object sender, EventArgs e)
		{
			FeedbackManager.ShowFeedback(this, "Obvolin", WebsiteLinks.PostComment, WebsiteLinks.SuggestFeature, WebsiteLinks.BugReport);
		}
	}
}
