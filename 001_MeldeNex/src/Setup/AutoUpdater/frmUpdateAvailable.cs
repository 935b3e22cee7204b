/*
 * Builds an update notice from the update manager's new version, new file name and change text,
 * together with a download path the user can edit or pick with a save dialog. The buttons give
 * only OK or Cancel. After OK the caller reads DownloadDestination, which is whatever the text box
 * holds when the dialog closes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace MeldeNex.Setup.AutoUpdater
{
	/// <summary>
	/// Tells the user that a newer version is available and asks where to download it. OK starts
	/// the download to DownloadDestination, a full file path.
	/// </summary>
	public class frmUpdateAvailable : System.Windows.Forms.Form
	{
		private Label lblMessage;
		private Label lblChanges;
		private Label lblDestination;
		private TextBox txtDestination;
		private Button bttnBrowse;
		private Button bttnDownload;
		private Button bttnCancel;
		private SaveFileDialog sfnDownload;

		public frmUpdateAvailable(ApplicationUpdateManager UpdateManager, string strAppName,
			string strCurrentVersion, UpdateInfo Info)
		{
			lblMessage = new Label();
			lblChanges = new Label();
			lblDestination = new Label();
			txtDestination = new TextBox();
			bttnBrowse = new Button();
			bttnDownload = new Button();
			bttnCancel = new Button();
			sfnDownload = new SaveFileDialog();

			lblMessage.Location = new Point(12, 12);
			lblMessage.Size = new Size(400, 32);
			// The new version and the caller's current version string are shown as given, and the
			// two are not compared here.
			lblMessage.Text = string.Format("Version {0} of {1} is available.\nCurrently installed version: {2}",
				UpdateManager.NewVersion, strAppName, strCurrentVersion);

			lblChanges.Location = new Point(12, 48);
			lblChanges.Size = new Size(400, 60);
			lblChanges.Text = UpdateManager.GetProgramChangeInfo();

			lblDestination.Location = new Point(12, 114);
			lblDestination.Size = new Size(400, 16);
			lblDestination.Text = "Download the update to:";

			txtDestination.Location = new Point(12, 132);
			txtDestination.Size = new Size(320, 20);
			// The default destination is the temporary folder joined with the update's file name,
			// so Download works without browsing.
			txtDestination.Text = Path.Combine(Path.GetTempPath(), UpdateManager.NewFilename);

			bttnBrowse.Location = new Point(338, 130);
			bttnBrowse.Size = new Size(75, 23);
			bttnBrowse.Text = "Browse...";
			bttnBrowse.Click += new EventHandler(OnBrowse);

			bttnDownload.Location = new Point(256, 166);
			bttnDownload.Size = new Size(75, 23);
			bttnDownload.Text = "Download";
			bttnDownload.DialogResult = DialogResult.OK;

			bttnCancel.Location = new Point(338, 166);
			bttnCancel.Size = new Size(75, 23);
			bttnCancel.Text = "Cancel";
			bttnCancel.DialogResult = DialogResult.Cancel;

			// The first entry, .msi files, is the filter shown when the save dialog opens.
			sfnDownload.Filter = "Windows Installer files (*.msi)|*.msi|All files (*.*)|*.*";

			this.Text = "Update Available";
			this.ClientSize = new Size(425, 201);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.AcceptButton = bttnDownload;
			this.CancelButton = bttnCancel;
			this.Controls.AddRange(new Control[] { lblMessage, lblChanges, lblDestination, txtDestination, bttnBrowse, bttnDownload, bttnCancel });
		}

		/// <summary>
		/// Returns the raw text, untrimmed and unchecked, so an empty or malformed path reaches the
		/// caller as typed.
		/// </summary>
		public string DownloadDestination
		{
			get { return txtDestination.Text; }
		}

		private void OnBrowse(object sender, EventArgs e)
		{
			// Seeds the save dialog with the current text so it opens on that folder and name; if
			// the user cancels, the text box keeps its old value.
			sfnDownload.FileName = txtDestination.Text;
			if (sfnDownload.ShowDialog(this) == DialogResult.OK)
				txtDestination.Text = sfnDownload.FileName;
		}
	}
}
