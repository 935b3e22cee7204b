/*
 * Builds a fixed-size error dialog entirely in code. The exception's message and the log path go
 * in the top label, and its full ToString text goes in a read-only scrolling box. The constructor
 * does all the layout, and the only behaviour after that is the link click, which opens the stored
 * URL.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace MeldeNex.ErrorHandling
{
	/// <summary>
	/// Shown for an unexpected exception: tells the user what happened, where the log was written
	/// and how to report the problem (the bug-report page and the support e-mail address).
	/// </summary>
	public class frmReportBug : System.Windows.Forms.Form
	{
		private Label lblMessage;
		private TextBox txtDetails;
		private Label lblReport;
		private LinkLabel lnkBugReport;
		private Button bttnClose;
		/// <summary>
		/// Kept for the link handler, which opens this value rather than reading the link's text.
		/// </summary>
		private string m_strBugReportUrl;

		public frmReportBug(Exception ex, string strLogFilePath, string strBugReportUrl, string strBugReportEmail)
		{
			m_strBugReportUrl = strBugReportUrl;

			lblMessage = new Label();
			txtDetails = new TextBox();
			lblReport = new Label();
			lnkBugReport = new LinkLabel();
			bttnClose = new Button();

			lblMessage.Location = new Point(12, 12);
			lblMessage.Size = new Size(420, 32);
			lblMessage.Text = string.Format("An unexpected error occurred: {0}\nThe details have been written to '{1}'.", ex.Message, strLogFilePath);

			txtDetails.Location = new Point(12, 50);
			txtDetails.Size = new Size(420, 120);
			txtDetails.Multiline = true;
			txtDetails.ReadOnly = true;
			txtDetails.ScrollBars = ScrollBars.Both;
			txtDetails.Text = ex.ToString();

			lblReport.Location = new Point(12, 178);
			lblReport.Size = new Size(420, 16);
			// A null or empty e-mail drops the address from the sentence, giving "Please report
			// it, with the log file, on the web:".
			lblReport.Text = strBugReportEmail != null && strBugReportEmail.Length > 0 ?
				string.Format("Please report it, with the log file, to {0} or on the web:", strBugReportEmail) :
				"Please report it, with the log file, on the web:";

			lnkBugReport.Location = new Point(12, 196);
			lnkBugReport.Size = new Size(420, 16);
			lnkBugReport.Text = strBugReportUrl;
			// A null or empty URL leaves the link on show but disabled.
			lnkBugReport.Enabled = strBugReportUrl != null && strBugReportUrl.Length > 0;
			lnkBugReport.LinkClicked += new LinkLabelLinkClickedEventHandler(OnBugReportLink);

			bttnClose.Location = new Point(357, 222);
			bttnClose.Size = new Size(75, 23);
			bttnClose.Text = "Close";
			bttnClose.DialogResult = DialogResult.OK;

			this.Text = "Error";
			this.ClientSize = new Size(444, 257);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			// Enter and Escape both go to Close, whose DialogResult of OK ends the modal dialog.
			this.AcceptButton = bttnClose;
			this.CancelButton = bttnClose;
			this.Controls.AddRange(new Control[] { lblMessage, txtDetails, lblReport, lnkBugReport, bttnClose });
		}

		/// <summary>
		/// On Unix the URL is wrapped in quotes so xdg-open receives it as a single argument, even
		/// if it contains spaces.
		/// </summary>
		private void OnBugReportLink(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Mono's shell execute never reaches its xdg-open fallback for a URL, so on Unix the URL
			// goes to xdg-open, the desktop's default handler.
			Process.Start(Environment.OSVersion.Platform == PlatformID.Unix ? new ProcessStartInfo("xdg-open", "\"" + m_strBugReportUrl + "\"") : new ProcessStartInfo(m_strBugReportUrl) { UseShellExecute = true });
		}
	}
}
