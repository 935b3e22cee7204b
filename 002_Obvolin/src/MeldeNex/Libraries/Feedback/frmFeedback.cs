/*
 * Builds a fixed feedback prompt whose opening sentence depends on whether this is the first
 * prompt, plus three links that keep their target URLs in Tag. One shared click handler opens the
 * URL of the clicked link in the browser, and the dialog stays open while it does. The caller
 * reads DontAsk after the dialog closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MeldeNex.Libraries.Feedback
{
	/// <summary>
	/// Asks the user for feedback: links to post a comment, suggest a feature or report a bug,
	/// each opened in the web browser, and a "don't ask again" box.
	/// </summary>
	public class frmFeedback : System.Windows.Forms.Form
	{
		private Label lblMessage;
		private LinkLabel lnkPostComment;
		private LinkLabel lnkSuggestFeature;
		private LinkLabel lnkReportBug;
		private CheckBox chkDontAsk;
		private Button bttnClose;

		public frmFeedback(bool bFirstPrompt, string strAppDisplayName, string strUrlPostComment,
			string strUrlSuggestFeature, string strUrlReportBug)
		{
			lblMessage = new Label();
			lnkPostComment = new LinkLabel();
			lnkSuggestFeature = new LinkLabel();
			lnkReportBug = new LinkLabel();
			chkDontAsk = new CheckBox();
			bttnClose = new Button();

			lblMessage.Location = new Point(12, 12);
			lblMessage.Size = new Size(340, 32);
			// A true bFirstPrompt gives the thank-you wording, and false gives the shorter
			// invitation.
			lblMessage.Text = bFirstPrompt ?
				string.Format("Thank you for using {0}. We would like to hear what you think of it.", strAppDisplayName) :
				string.Format("Tell us what you think of {0}.", strAppDisplayName);

			lnkPostComment.Location = new Point(24, 52);
			lnkPostComment.Size = new Size(320, 18);
			lnkPostComment.Text = "Send us a comment";
			// Tag carries the URL through to OnLinkClicked, which lets all three links share one
			// handler.
			lnkPostComment.Tag = strUrlPostComment;

			lnkSuggestFeature.Location = new Point(24, 74);
			lnkSuggestFeature.Size = new Size(320, 18);
			lnkSuggestFeature.Text = "Suggest a feature";
			lnkSuggestFeature.Tag = strUrlSuggestFeature;

			lnkReportBug.Location = new Point(24, 96);
			lnkReportBug.Size = new Size(320, 18);
			lnkReportBug.Text = "Report a bug";
			lnkReportBug.Tag = strUrlReportBug;

			foreach (LinkLabel lnk in new LinkLabel[] { lnkPostComment, lnkSuggestFeature, lnkReportBug })
				lnk.LinkClicked += new LinkLabelLinkClickedEventHandler(OnLinkClicked);

			chkDontAsk.Location = new Point(12, 126);
			chkDontAsk.Size = new Size(240, 20);
			chkDontAsk.Text = "Don't ask me again";

			bttnClose.Location = new Point(277, 124);
			bttnClose.Size = new Size(75, 23);
			bttnClose.Text = "Close";
			bttnClose.DialogResult = DialogResult.OK;

			this.Text = "Feedback";
			this.ClientSize = new Size(364, 159);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			// Close is both the accept and the cancel button, so Enter, Esc and the Close button
			// all end the dialog with OK.
			this.AcceptButton = bttnClose;
			this.CancelButton = bttnClose;
			this.Controls.AddRange(new Control[] { lblMessage, lnkPostComment, lnkSuggestFeature, lnkReportBug, chkDontAsk, bttnClose });
		}

		public bool DontAsk
		{
			// Valid after the dialog closes; the box starts unchecked on every new form.
			get { return chkDontAsk.Checked; }
		}

		private void OnLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Casts the sender to LinkLabel and its Tag to string; a null or malformed URL makes
			// the Uri constructor throw here, before any browser is opened.
			MeldeNex.Shell.WebBrowser.ShowUrl(new Uri((string)((LinkLabel)sender).Tag));
		}
	}
}
