/*
 * Shows a fixed modal prompt that names the downloaded file and gives back the user's answer only
 * as the dialog result. Install Now or Enter returns OK, and Install Later, Esc or the close box
 * returns Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MeldeNex.Setup.AutoUpdater
{
	/// <summary>
	/// Asked after an update has been downloaded: OK installs it when the application closes
	/// (and closes it now), Cancel keeps the download to install later.
	/// </summary>
	public class frmStartInstall : System.Windows.Forms.Form
	{
		private Label lblMessage;
		private Button bttnInstall;
		private Button bttnLater;

		public frmStartInstall(string strDownloadedFile)
		{
			lblMessage = new Label();
			bttnInstall = new Button();
			bttnLater = new Button();

			lblMessage.Location = new Point(12, 12);
			lblMessage.Size = new Size(360, 76);
			// The path appears exactly as passed, in quotes on a line of its own, within the 360
			// by 76 label.
			lblMessage.Text = string.Format("The update has been downloaded to\n'{0}'.\n\nInstall it now? The program will close and the update will be installed.", strDownloadedFile);

			bttnInstall.Text = "Install Now";
			bttnInstall.DialogResult = DialogResult.OK;
			bttnInstall.Location = new Point(196, 100);
			bttnInstall.Size = new Size(85, 23);

			bttnLater.Text = "Install Later";
			bttnLater.DialogResult = DialogResult.Cancel;
			bttnLater.Location = new Point(287, 100);
			bttnLater.Size = new Size(85, 23);

			this.Text = "Install Update";
			this.ClientSize = new Size(384, 135);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			// Enter presses Install Now and Esc presses Install Later, so keyboard use gives the
			// same results as the two buttons.
			this.AcceptButton = bttnInstall;
			this.CancelButton = bttnLater;
			this.Controls.AddRange(new Control[] { lblMessage, bttnInstall, bttnLater });
		}
	}
}
