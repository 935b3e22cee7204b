/*
 * A modal dialog that checks for an application update, downloads it and records when it should be
 * installed. Init builds the controls and forces a window handle. Unless UpdateInfo already
 * records a downloaded update, it then starts CheckForUpdates on a thread-pool thread. The result
 * comes back through Invoke to OnUpdateAvailable on the UI thread, which sets the check flags.
 * UpdateControls rebuilds the display from those flags and from UpdateInfo. Closing the dialog
 * writes the chosen check interval and the install-on-exit choice back into the same UpdateInfo
 * object, which callers read through the UpdateInfo property.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace MeldeNex.Setup.AutoUpdater
{
	/// <summary>frmCheckUpdate</summary>
	public class frmCheckUpdate : System.Windows.Forms.Form
	{
		#region delegate UpdateAvailableDelegate 

		/// <summary>Notify user interface that an update is available.</summary>
		protected delegate void UpdateAvailableDelegate( bool bUpdateAvailable );

		#endregion

		#region Data members

		/// <summary>Holds supplied update information.</summary>
		private UpdateInfo m_UpdateInfo;

		/// <summary>Manages update check and download operations; can be null.</summary>
		private ApplicationUpdateManager m_UpdateManager;

		/// <summary>
		/// Delegate over m_UpdateManager.CheckForUpdates, kept so UpdateCheckComplete can call
		/// EndInvoke on the same instance that started the call and read its bool result.
		/// </summary>
		private ApplicationUpdateManager.AsyncCheckForUpdates m_AsyncCheck;

		/// <summary>Where user can find information on recent changes to the application.</summary>
		private Uri m_uriChangeInfo;

		/// <summary>
		/// Name and version used only in the caption and label texts; both are set once in Init.
		/// </summary>
		private string m_strAppName;

		private string m_strCurrentVersion;

		/// <summary>true if UpdateCheck returned successfully.</summary>
		private bool m_bUpdateCheckComplete;

		/// <summary>true if UpdateAvailable can be found at UpdateSite.</summary>
		private bool m_bUpdateAvailable;

		/// <summary>
		/// Bound to OnUpdateAvailable in Init and passed to Invoke from the thread-pool thread, so
		/// the result is handled on the UI thread.
		/// </summary>
		private UpdateAvailableDelegate m_UpdateAvailable;

		private System.Windows.Forms.Label lblCurrentVersion;
		private System.Windows.Forms.ComboBox cmbPeriod;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label lblApplicationEntry;
		private System.Windows.Forms.Button bttnClose;
		private System.Windows.Forms.Label lblNew;
		private System.Windows.Forms.Button bttnDownload;
		private System.Windows.Forms.SaveFileDialog sfnDownload;
		private System.Windows.Forms.Label lblRecentChanges;
		private System.Windows.Forms.Button bttnOpenFolder;
		private System.Windows.Forms.ImageList imgButtons;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.CheckBox chkInstallOnExit;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.LinkLabel llblWhatsNew;
		
		#endregion

		#region Constructors & Destructors

		/// <summary>Check for update of the running application with filenames/paths we derive ourselves.</summary>
		public frmCheckUpdate( UpdateInfo Info )
		{
			// The pad file is the executable path with its extension changed, for example Tool.exe
			// gives Tool.xml in the same folder.
			string strAppName = System.Windows.Forms.Application.ProductName;
			string strCurrentVersion = Info.CurrentVersion;
			string strAppPath = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
			string strPadFileName = System.IO.Path.ChangeExtension(System.Windows.Forms.Application.ExecutablePath, ".xml"); 
			this.Init(strAppName, strCurrentVersion, Info, strAppPath, strPadFileName);
		}

		/// <summary>Check for update of an application with a specific pad file.</summary>
		public frmCheckUpdate( string strAppName, string strCurrentVersion, UpdateInfo Info, string strAppPath, string strPadFilename )
		{
			this.Init(strAppName, strCurrentVersion, Info, strAppPath, strPadFilename);
		}


		private void Init(string strAppName, string strCurrentVersion, UpdateInfo Info, string strAppPath, string strPadFilename)
		{
			this.InitializeComponent();
			// The check below may finish before the dialog shows; its result is handed over by Invoke,
			// which needs the window handle.
			this.CreateHandle();
			m_UpdateAvailable  = new UpdateAvailableDelegate(this.OnUpdateAvailable);

			this.m_strAppName = strAppName;
			this.m_strCurrentVersion = strCurrentVersion;

			this.m_UpdateInfo = Info;

			// When an update is already recorded as downloaded, no check starts and
			// m_UpdateManager stays null, which DisplayInfoForUpdateCheck relies on.
			if (! this.UpdateInfo.UpdateDownloaded ) 
			{
				this.InitiateUpdateCheck(strAppPath, strPadFilename);
			}

			// Select the period item in the combo box.
			switch (this.m_UpdateInfo.UpdateInterval)
			{
				// UpdateInterval is in days, and each case matches one combo item in order: 0
				// never, 7 week, 14 2 weeks, 30 month, 60 2 months, 120 4 months. bttnClose_Click
				// maps the index back to days, so both switches and the item list must change
				// together.
				case 0:
					this.cmbPeriod.SelectedIndex = 0;
					break;

				case 7:
					this.cmbPeriod.SelectedIndex = 1;
					break;

				case 14:
					this.cmbPeriod.SelectedIndex = 2;
					break;

				case 30:
					this.cmbPeriod.SelectedIndex = 3;
					break;

				case 60:
					this.cmbPeriod.SelectedIndex = 4;
					break;

				case 120:
					this.cmbPeriod.SelectedIndex = 5;
					break;

				default:
					// Any other value is corrected to 30 days.
					this.m_UpdateInfo.UpdateInterval = 30;
					this.cmbPeriod.SelectedIndex = 3;
					break;
			}

			this.UpdateControls();
		}


		/// <summary>Update user interface to reflect current verseion information.</summary>
		private void UpdateControls()
		{
			this.lblCurrentVersion.Text = string.Format("Currently installed version: {0}", this.m_strCurrentVersion);
			this.Text = string.Format("Update {0}", this.m_strAppName);

			// The downloaded layout needs both the flag and the install file on disk. If the file
			// was removed, the check layout is shown instead.
			bool bUpdateDownloaded = this.m_UpdateInfo.UpdateDownloaded && System.IO.File.Exists(this.m_UpdateInfo.InstallSource);

			if (bUpdateDownloaded) 
			{
				this.DisplayInfoForDownloadedUpdate();
			}
			else
			{
				this.DisplayInfoForUpdateCheck();
			}
		}


		private void DisplayInfoForDownloadedUpdate()
		{
			this.bttnOpenFolder.Visible        = true;
			this.chkInstallOnExit.Visible      = true;
			this.chkInstallOnExit.Checked      = this.m_UpdateInfo.UpdateOnExit;

			this.lblApplicationEntry.Text      = string.Format("A new version of {0} has been downloaded", this.m_strAppName);
			this.chkInstallOnExit.Text         = string.Format("Install version {0} when the application closes", this.m_UpdateInfo.NewVersion);

			this.lblNew.Visible                = false;
			this.bttnDownload.Visible          = false;

			this.UpdateChangesUI(m_UpdateInfo.Changes);
		}


		private void DisplayInfoForUpdateCheck()
		{
			this.bttnOpenFolder.Visible        = false;
			this.chkInstallOnExit.Visible      = false;

			// Did the initial check fail?
			if (this.m_UpdateManager == null)
			{
				// m_UpdateManager is created only by InitiateUpdateCheck, which Init skips when a
				// download is recorded. Reaching this branch therefore means a recorded download
				// whose file no longer exists.
				this.llblWhatsNew.Visible = false;
				this.lblRecentChanges.Visible = false;
				this.lblNew.Visible = false;
				this.bttnDownload.Visible = false;
				this.lblApplicationEntry.Text = string.Format("No updates to {0} can be found", this.m_strAppName);
			}

			if (this.m_UpdateManager != null) 
			{
				// Completed check - set display for available update / no update.
				if (this.m_bUpdateCheckComplete == true)
				{
					if (this.m_bUpdateAvailable)
					{
						this.lblNew.Text                   = string.Format("A newer version ({0}) is available", this.m_UpdateManager.NewVersion);
						this.lblApplicationEntry.Text      = string.Format("A new version of {0} is available", this.m_strAppName);
						UpdateChangesUI(this.m_UpdateManager.GetProgramChangeInfo());
					}
					else
					{
						this.lblNew.Text =				    string.Format( "No update was found for {0}", this.m_strAppName);
						this.lblApplicationEntry.Text      = string.Format("No update to {0} is available", this.m_strAppName);
					}
				}
				else
				{
					this.lblApplicationEntry.Text = string.Format("Checking for a new version of {0}...", this.m_strAppName);
					// An empty string hides both the link and the text label while the check runs.
					this.UpdateChangesUI(string.Empty);
				}

				// The result label appears only after OnUpdateAvailable has run, and Download
				// appears only if that run found an update. Download is the only way to reach
				// OnDownload.
				this.lblNew.Visible = m_bUpdateCheckComplete;
				this.bttnDownload.Visible = m_bUpdateCheckComplete && m_bUpdateAvailable;
			}	
		}

			
		private void UpdateChangesUI( string strProgramChangeInfo )
		{
			if (strProgramChangeInfo != string.Empty)
			{
				// Is info a URL or plain text?
				try
				{
					// The Uri constructor accepts only absolute URIs, so plain text such as "Fixed
					// printing" throws UriFormatException and is shown as text. An absolute URI
					// with a scheme other than http or https is kept, but neither label shows it.
					m_uriChangeInfo = new Uri(strProgramChangeInfo);
					this.llblWhatsNew.Visible = (m_uriChangeInfo.Scheme == Uri.UriSchemeHttp || m_uriChangeInfo.Scheme == Uri.UriSchemeHttps); // http
					this.lblRecentChanges.Visible = false;
				}
				catch( UriFormatException )
				{
					// Not a URL so use it as a string.
					this.m_uriChangeInfo = null;
					// The text label shows the change text after a "Recent Changes:" heading line.
					this.lblRecentChanges.Text = string.Format("Recent Changes:\n{0}", strProgramChangeInfo);
					this.lblRecentChanges.Visible = true;
					this.llblWhatsNew.Visible = false;
				}

			}
			else
			{
				this.lblRecentChanges.Visible = false;
				this.llblWhatsNew.Visible = false;
				m_uriChangeInfo = null;
			}
		}


		private void InitiateUpdateCheck( string strAppPath, string strPadFilename )
		{
			// Get the update manager and check for updates
			//
			this.m_UpdateManager = new ApplicationUpdateManager(false);
			// Cleared before the call starts, so the UpdateControls call below shows the
			// "Checking..." text.
			this.m_bUpdateCheckComplete = false;
			
			this.m_AsyncCheck = new ApplicationUpdateManager.AsyncCheckForUpdates(this.m_UpdateManager.CheckForUpdates);
			// BeginInvoke on the delegate runs CheckForUpdates on a thread-pool thread. When it
			// returns, UpdateCheckComplete is called on that same thread.
			this.m_AsyncCheck.BeginInvoke( strAppPath, strPadFilename, 
				new System.AsyncCallback(this.UpdateCheckComplete), null );
			// This redraw always comes before OnUpdateAvailable. Invoke waits for the UI thread's
			// message loop, which Init, running on that thread, is not pumping.
			this.UpdateControls();
		}

		#endregion

		#region Properties

		/// <summary>Return the UpdateInfo object caller supplied in the constructor.</summary>
		public UpdateInfo UpdateInfo { get { return m_UpdateInfo; } } 

		#endregion

		#region AsyncCheck handlers

		/// <summary>AsyncCheck complete - update UI accordingly.</summary>
		protected void UpdateCheckComplete( IAsyncResult ar )
		{
			bool bUpdateAvailable;

			// Synchronize threads before getting return value from async method.  
			lock(this)
			{
				// EndInvoke returns the bool from CheckForUpdates, or rethrows any exception it
				// raised.
				bUpdateAvailable = this.m_AsyncCheck.EndInvoke(ar);
			}

			// Post a message to the UI thread to update UI accorindgly.
			try
			{
				// Invoke blocks this pool thread until OnUpdateAvailable has finished on the UI
				// thread.
				this.Invoke(m_UpdateAvailable, new Object[] { bUpdateAvailable });
			}
			catch (InvalidOperationException)
			{
				// The dialog was closed (its window is gone) or disposed while the check ran: nothing
				// is left to update
				if (this.IsHandleCreated && !this.IsDisposed && !this.Disposing)
					throw;
			}
		}


		/// <summary>Notification that an update may be available.</summary>
		protected void OnUpdateAvailable(bool bUpdateAvailable)
		{
			// If an update is available, reschedule the next check.
			if (bUpdateAvailable)
			{
				// ScheduleNextUpdate runs only when an update is found; a check that finds nothing
				// leaves the schedule as it was.
				this.m_UpdateInfo.ScheduleNextUpdate();
			}

			// Both flags must be set before UpdateControls, because DisplayInfoForUpdateCheck
			// reads them to choose its texts and which controls are visible.
			this.m_bUpdateAvailable = bUpdateAvailable;
			this.m_bUpdateCheckComplete = true;
			this.UpdateControls();
		}

		#endregion

		protected override void Dispose( bool disposing )
		{
			// components owns the ImageList created in InitializeComponent, so it is disposed here
			// along with the form.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmCheckUpdate));
			this.lblApplicationEntry = new System.Windows.Forms.Label();
			this.lblCurrentVersion = new System.Windows.Forms.Label();
			this.cmbPeriod = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.bttnClose = new System.Windows.Forms.Button();
			this.lblNew = new System.Windows.Forms.Label();
			this.bttnDownload = new System.Windows.Forms.Button();
			this.sfnDownload = new System.Windows.Forms.SaveFileDialog();
			this.lblRecentChanges = new System.Windows.Forms.Label();
			this.llblWhatsNew = new System.Windows.Forms.LinkLabel();
			this.bttnOpenFolder = new System.Windows.Forms.Button();
			this.imgButtons = new System.Windows.Forms.ImageList(this.components);
			this.chkInstallOnExit = new System.Windows.Forms.CheckBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblApplicationEntry
			// 
			this.lblApplicationEntry.BackColor = System.Drawing.Color.White;
			this.lblApplicationEntry.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblApplicationEntry.Location = new System.Drawing.Point(8, 8);
			this.lblApplicationEntry.Name = "lblApplicationEntry";
			this.lblApplicationEntry.Size = new System.Drawing.Size(344, 26);
			this.lblApplicationEntry.TabIndex = 0;
			this.lblApplicationEntry.Text = "{0} is checking for a new version of the software.";
			// 
			// lblCurrentVersion
			// 
			this.lblCurrentVersion.Location = new System.Drawing.Point(8, 72);
			this.lblCurrentVersion.Name = "lblCurrentVersion";
			this.lblCurrentVersion.Size = new System.Drawing.Size(296, 16);
			this.lblCurrentVersion.TabIndex = 1;
			this.lblCurrentVersion.Text = "Currently installed version: {0}";
			// 
			// cmbPeriod
			// 
			this.cmbPeriod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbPeriod.Items.AddRange(new object[] {
														   "never",
														   "week",
														   "2 weeks",
														   "month",
														   "2 months",
														   "4 months"});
			this.cmbPeriod.Location = new System.Drawing.Point(208, 96);
			this.cmbPeriod.Name = "cmbPeriod";
			this.cmbPeriod.Size = new System.Drawing.Size(144, 21);
			this.cmbPeriod.TabIndex = 2;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 96);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(200, 21);
			this.label2.TabIndex = 1;
			this.label2.Text = "Automatically check for updates every";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// bttnClose
			// 
			this.bttnClose.Location = new System.Drawing.Point(277, 200);
			this.bttnClose.Name = "bttnClose";
			this.bttnClose.TabIndex = 3;
			this.bttnClose.Text = "Close";
			this.bttnClose.Click += new System.EventHandler(this.bttnClose_Click);
			// 
			// lblNew
			// 
			this.lblNew.BackColor = System.Drawing.Color.LightYellow;
			this.lblNew.Location = new System.Drawing.Point(8, 128);
			this.lblNew.Name = "lblNew";
			this.lblNew.Size = new System.Drawing.Size(232, 40);
			this.lblNew.TabIndex = 4;
			this.lblNew.Text = "A newer version ({0}) is available";
			this.lblNew.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// bttnDownload
			// 
			this.bttnDownload.Location = new System.Drawing.Point(277, 128);
			this.bttnDownload.Name = "bttnDownload";
			this.bttnDownload.TabIndex = 3;
			this.bttnDownload.Text = "Download...";
			this.bttnDownload.Click += new System.EventHandler(this.OnDownload);
			// 
			// sfnDownload
			// 
			this.sfnDownload.DefaultExt = "msi";
			this.sfnDownload.Filter = "Windows Installer Files (*.msi)|*.msi|All files|*.*";
			this.sfnDownload.RestoreDirectory = true;
			this.sfnDownload.Title = "Where should the update be saved?";
			// 
			// lblRecentChanges
			// 
			this.lblRecentChanges.Location = new System.Drawing.Point(8, 176);
			this.lblRecentChanges.Name = "lblRecentChanges";
			this.lblRecentChanges.Size = new System.Drawing.Size(264, 48);
			this.lblRecentChanges.TabIndex = 5;
			this.lblRecentChanges.Text = "Recent Changes:\\n{0}";
			// 
			// llblWhatsNew
			// 
			this.llblWhatsNew.Location = new System.Drawing.Point(8, 176);
			this.llblWhatsNew.Name = "llblWhatsNew";
			this.llblWhatsNew.Size = new System.Drawing.Size(320, 16);
			this.llblWhatsNew.TabIndex = 6;
			this.llblWhatsNew.TabStop = true;
			this.llblWhatsNew.Text = "What\'s new...";
			this.llblWhatsNew.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnWhatsNewLinkClicked);
			// 
			// bttnOpenFolder
			// 
			this.bttnOpenFolder.ImageIndex = 0;
			this.bttnOpenFolder.ImageList = this.imgButtons;
			this.bttnOpenFolder.Location = new System.Drawing.Point(320, 48);
			this.bttnOpenFolder.Name = "bttnOpenFolder";
			this.bttnOpenFolder.Size = new System.Drawing.Size(32, 23);
			this.bttnOpenFolder.TabIndex = 7;
			this.bttnOpenFolder.Click += new System.EventHandler(this.OnOpenFolder);
			// 
			// imgButtons
			// 
			this.imgButtons.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.imgButtons.ImageSize = new System.Drawing.Size(16, 16);
			this.imgButtons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgButtons.ImageStream")));
			this.imgButtons.TransparentColor = System.Drawing.Color.Magenta;
			// 
			// chkInstallOnExit
			// 
			this.chkInstallOnExit.Location = new System.Drawing.Point(8, 48);
			this.chkInstallOnExit.Name = "chkInstallOnExit";
			this.chkInstallOnExit.Size = new System.Drawing.Size(272, 24);
			this.chkInstallOnExit.TabIndex = 8;
			this.chkInstallOnExit.Text = "Install version {0} when the application closes";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.lblApplicationEntry});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(362, 40);
			this.panel1.TabIndex = 9;
			// 
			// frmCheckUpdate
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(362, 232);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panel1,
																		  this.chkInstallOnExit,
																		  this.bttnOpenFolder,
																		  this.llblWhatsNew,
																		  this.lblRecentChanges,
																		  this.lblNew,
																		  this.bttnClose,
																		  this.cmbPeriod,
																		  this.lblCurrentVersion,
																		  this.label2,
																		  this.bttnDownload});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "frmCheckUpdate";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Update {0}";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Writes the combo choice back in days. An index that matches no case leaves
		/// UpdateInterval unchanged, but Init always selects an item.
		/// </summary>
		private void bttnClose_Click(object sender, System.EventArgs e)
		{
			// Save the new period or disable checking completely
			switch (this.cmbPeriod.SelectedIndex)
			{
				case 0:
					this.m_UpdateInfo.UpdateInterval = 0;
					break;

				case 1:
					this.m_UpdateInfo.UpdateInterval = 7;
					break;

				case 2:
					this.m_UpdateInfo.UpdateInterval = 14;
					break;

				case 3:
					this.m_UpdateInfo.UpdateInterval = 30;
					break;

				case 4:
					this.m_UpdateInfo.UpdateInterval = 60;
					break;

				case 5:
					this.m_UpdateInfo.UpdateInterval = 120;
					break;
			}

			// The checkbox is visible only in the downloaded layout, so its value is saved only
			// when a download is pending.
			if (this.m_UpdateInfo.UpdateDownloaded)
			{
				// Save if update is pending.
				this.m_UpdateInfo.UpdateOnExit = this.chkInstallOnExit.Checked;
			}

			// Shut the dialog
			this.Close();
		}


		private void OnDownload(object sender, System.EventArgs e)
		{
			// Proposes the update manager's file name as the default save name. m_UpdateManager is
			// set here because the Download button is shown only after a completed check.
			this.sfnDownload.FileName = this.m_UpdateManager.NewFilename;
			if (this.sfnDownload.ShowDialog(this) == DialogResult.OK)
			{
				// Now that we've selected a filename to save the update too - download it.
				bool bDownloaded = this.m_UpdateManager.DownloadUpdate(this, this.sfnDownload.FileName);
				if (bDownloaded == true )
				{
					// Launch the Install Now/Later dialog.
					frmStartInstall dlgInstall = new frmStartInstall( this.sfnDownload.FileName );
					// OK registers the file to install when the application exits. Any other
					// result registers the download only, with the same version and change info.
					if (dlgInstall.ShowDialog(this) == DialogResult.OK) 
					{
						// User clicked Yes - install on app exit
						this.m_UpdateInfo.RegisterInstallOnAppExit( this.sfnDownload.FileName, 
							true, 
							this.m_UpdateManager.NewVersion,
							this.m_UpdateManager.GetProgramChangeInfo() );
					}
					else 
					{
						// User clicked No = Install later
						this.m_UpdateInfo.RegisterDownloadedUpdate(this.sfnDownload.FileName, 
							this.m_UpdateManager.NewVersion,
							this.m_UpdateManager.GetProgramChangeInfo() );
					}

					// Update controls now that we have download state.
					this.UpdateControls();
				}
			}
		}


		private void OnWhatsNewLinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// m_uriChangeInfo is null when the change info was plain text or empty, and in those
			// cases the link is already hidden.
			if (this.m_uriChangeInfo != null)
			{
                MeldeNex.Shell.WebBrowser.ShowUrl(this.m_uriChangeInfo);
			}
		}


		private void OnOpenFolder(object sender, System.EventArgs e)
		{
			// Shows the recorded install file in Windows Explorer. The button is visible only in
			// the downloaded layout, where that file was just found on disk.
			MeldeNex.Shell.WindowsExplorer.ExploreItem(m_UpdateInfo.InstallSource);
		}
	}
}
