/*
 * Progress dialog that drives a MultisourceDownload. The first time the form becomes visible it
 * starts the download. Its callback methods turn progress into label and progress-bar updates, and
 * a successful finish closes it with DialogResult.OK. FileName exposes the downloader's path, and
 * the Cancel button forwards to the downloader.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Specialized;


namespace MeldeNex.Setup.AutoUpdater
{
    public class frmDownloadUpdate : System.Windows.Forms.Form, IMultisourceDownloadCallbacks
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblFilename;
        private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.Label lblProgress;
        private System.Windows.Forms.ProgressBar prgDownloaded;

        private MultisourceDownload m_Downloader;
        private bool m_bFirstVisible;

        public frmDownloadUpdate(StringCollection SourceUrls, string strDestination)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            m_bFirstVisible = true;
            // With no sources no downloader is created; the dialog then shows this error and can
            // only be dismissed with Cancel.
            if (SourceUrls.Count > 0)
            {
                m_Downloader = new MultisourceDownload(SourceUrls, strDestination, this, this);
            }
            else
            {
                lblFilename.Text = "Error: no download source is specified";
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public string FileName
        {
            get
            {
                if (m_Downloader != null)
                    return m_Downloader.FilePath;
                else
                    return string.Empty;
            }
        }

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.lblFilename = new System.Windows.Forms.Label();
			this.Cancel = new System.Windows.Forms.Button();
			this.lblProgress = new System.Windows.Forms.Label();
			this.prgDownloaded = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Downloading:";
			// 
			// lblFilename
			// 
			this.lblFilename.Location = new System.Drawing.Point(16, 32);
			this.lblFilename.Name = "lblFilename";
			this.lblFilename.Size = new System.Drawing.Size(328, 32);
			this.lblFilename.TabIndex = 0;
			this.lblFilename.Text = "<filename>";
			// 
			// Cancel
			// 
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Location = new System.Drawing.Point(264, 104);
			this.Cancel.Name = "Cancel";
			this.Cancel.TabIndex = 1;
			this.Cancel.Text = "Cancel";
			this.Cancel.Click += new System.EventHandler(this.OnCancel);
			// 
			// lblProgress
			// 
			this.lblProgress.Location = new System.Drawing.Point(16, 64);
			this.lblProgress.Name = "lblProgress";
			this.lblProgress.Size = new System.Drawing.Size(320, 16);
			this.lblProgress.TabIndex = 2;
			this.lblProgress.Text = "0 bytes";
			// 
			// prgDownloaded
			// 
			this.prgDownloaded.Location = new System.Drawing.Point(16, 80);
			this.prgDownloaded.Name = "prgDownloaded";
			this.prgDownloaded.Size = new System.Drawing.Size(320, 16);
			this.prgDownloaded.TabIndex = 3;
			// 
			// frmDownloadUpdate
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.Cancel;
			this.ClientSize = new System.Drawing.Size(346, 136);
			this.ControlBox = false;
			this.Controls.Add(this.prgDownloaded);
			this.Controls.Add(this.lblProgress);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lblFilename);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "frmDownloadUpdate";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Download Update";
			this.VisibleChanged += new System.EventHandler(this.OnVisibleChanged);
			this.ResumeLayout(false);

		}

        #region -- event handlers --

        /// <summary>
        /// The button's DialogResult.Cancel also closes a modal dialog, and because it is the
        /// form's CancelButton, Esc triggers this same click.
        /// </summary>
        private void OnCancel(object sender, System.EventArgs e)
        {
            if (m_Downloader != null)
                m_Downloader.Cancel();
        }

        private void OnVisibleChanged(object sender, System.EventArgs e)
        {
            // m_bFirstVisible makes the download start only once, even if the form is hidden and
            // shown again.
            if (m_bFirstVisible && this.Visible)
            {
                m_bFirstVisible = false;
                if (m_Downloader != null)
                    m_Downloader.BeginDownload();
            }
        }

        #endregion

        #region -- download callbacks --

        public void BeginMultisourceDownload(int nSources)
        {
        }

        public void BeginDownload(Uri uriSource, string strDestination)
        {
            lblFilename.Text = uriSource.AbsoluteUri;
            prgDownloaded.Value = 0;
            lblProgress.Text = "Waiting for a response from the server...";
        }

        public void ResponseReceived(int nTotalBytes)
        {
            // Integer division: 1536 bytes shows as 1 KB, and an unknown length of -1 shows as 0
            // KB.
            lblProgress.Text = string.Format("Response received. {0} KB to download",
                nTotalBytes / 1024);
        }

        public void BytesReceived(int nDownloadedBytes, int nTotal)
        {
            if (nTotal > 0)
            {
                // 100L widens the product to long: 51200 of 204800 bytes gives 25%, while in int
                // 100 * 30000000 would exceed int.MaxValue.
                lblProgress.Text = string.Format("{0} KB downloaded ({1}%)",
                    nDownloadedBytes / 1024, (100L * nDownloadedBytes) / nTotal);

                prgDownloaded.Maximum = nTotal;
                // Math.Min keeps Value within Maximum, which ProgressBar would otherwise reject.
                prgDownloaded.Value = Math.Min(nDownloadedBytes, nTotal);
            }
            else
            {
                // A total of zero or below means the length is unknown, so only the running count
                // is shown.
                lblProgress.Text = string.Format("{0} KB downloaded",
                    nDownloadedBytes / 1024);

            }
        }

        public void DownloadError(Exception ex)
        {
            lblProgress.Text = string.Format("Error: {0}", ex.Message);
        }

        public void EndDownload(bool bSuccess)
        {
        }

        public void EndMultisourceDownload(bool bSuccess, string strDownloadDestination)
        {
            // A failure leaves the dialog open, showing the last error text, until the user
            // cancels.
            if (bSuccess)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        #endregion
    }
}
