/*
 * Drives an update indicator through a small state machine. CompleteSetup moves it to Ready, and
 * CheckForUpdate runs the manager's update check on a thread pool thread. When the check
 * completes, the result is marshalled to the UI thread, where it publishes text and a tooltip
 * through UpdateCheckStatusChange and starts a blinking highlight. Each double-click then takes
 * the next step for the current state: prompting for and starting the download, offering to cancel
 * it, or showing an error. As the download's callback target, it turns progress and completion
 * into status text and, on success, registers the file to install when the application exits.
 * m_oLock guards the state and error text shared with the background completion.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;


namespace MeldeNex.Setup.AutoUpdater
{
	/// <summary>
	/// A null text or tooltip tells the status item to leave that value unchanged, while an empty
	/// string clears it.
	/// </summary>
	internal class UpdateEventArgs : System.EventArgs
	{
		private string m_strText;
		private string m_strToolTip;

		public UpdateEventArgs(string strText,string strToolTip)
		{
			m_strText=strText;
			m_strToolTip=strToolTip;
		}

		public string Text
		{
			get { return m_strText; }
		}

		public string Tooltip
		{
			get { return m_strToolTip; }
		}
	}


    // This class encapsulates the user interface to a ApplicationUpdateManager
	internal class UpdateDetectorUI : IMultisourceDownloadCallbacks, IDisposable
	{
		private enum EState { Initialising, Ready, CheckingForUpdate, 
							  NoUpdateAvailable, UpdateAvailable, 
							  DownloadingUpdate, ReadyToUpdate, DownloadError }

		private enum EUpdateResult { NewVersion, Error, NoNewVersion }

		/// <summary>
		/// Used in three ways: the number of blink ticks before the highlight stops, pixel padding
		/// added to the measured width, and the number of attempts to reach the UI thread after the
		/// check.
		/// </summary>
		private const int mc_nHighlightCount=10;
		private bool m_bHighlight;
		private EState m_CurrentState;
		private UpdateInfo m_UpdateInfo;
		private ApplicationUpdateManager m_UpdateManager;

		private ApplicationUpdateManager.AsyncCheckForUpdates m_AsyncCheck;

		private System.Windows.Forms.Control m_Control;
		private System.Windows.Forms.Timer m_Timer;
		private volatile int m_nHighlightCount;

		private IAbortableOperation m_DownloadOperation;

		private string m_strAppName;
		private string m_strCurrentVersion;

        private string m_strAppPath;
        private string m_strPadFilename;

        private string m_strDownloadError;

		// This is used to lock access to shared variables between the getUpdate thread and the UI
		// thread
		private object m_oLock;


		/// <summary>
		/// Either argument may be null. Without a timer the highlight never blinks, and without a
		/// control the check result is never shown.
		/// </summary>
		public UpdateDetectorUI(System.Windows.Forms.Control Control,System.Windows.Forms.Timer Timer)
		{
			m_bHighlight=false;
			m_CurrentState=EState.Initialising;
			m_DownloadOperation=null;
			m_strDownloadError=string.Empty;

			m_nHighlightCount=mc_nHighlightCount;
			m_Control=Control;
			m_Timer=Timer;
			if(m_Timer!=null)
			{
				m_Timer.Enabled=false;
				// Each tick flips the highlight, so the label alternates colour every 300 ms.
				m_Timer.Interval=300;
				m_Timer.Tick+=new EventHandler(OnTimerTick);
			}

			m_oLock=new object();
		}

		/// <summary>
		/// Must run before CheckForUpdate, which refuses any state but Ready. It returns the width
		/// the label needs, measured from a wide sample caption plus ten pixels.
		/// </summary>
		public int CompleteSetup(Graphics dc,System.Drawing.Font Font)
		{
			// Specify a standard string that is intrinsically wide
			SizeF sz=dc.MeasureString("Update Available...",Font);
			int nWidth=(int)sz.Width+mc_nHighlightCount;

			m_CurrentState=EState.Ready;
			
			return nWidth;
		}
		
		public bool Highlight
		{
			get { return m_bHighlight; }
		}

		public void CheckForUpdate(UpdateInfo Info)
		{
			string strAppName=Application.ProductName;
			string strCurrentVersion=Info.CurrentVersion;
			string strPath=System.IO.Path.GetDirectoryName(Application.ExecutablePath);
			// The feed file sits next to the executable with an .xml extension, so Tool.exe gives
			// Tool.xml in the same folder.
			string strPadFilename=System.IO.Path.ChangeExtension(Application.ExecutablePath,".xml");
			CheckForUpdate(strAppName,strCurrentVersion,Info,strPath,strPadFilename);
		}

        public void CheckForUpdate(string strAppName, string strCurrentVersion, UpdateInfo Info,
                                   string strAppPath,string strPadFilename)
		{
			// Refuse to check for an update unless we're in the ready state
			lock(m_oLock)
			{
				// Only CompleteSetup sets Ready, and a check moves the state away from it, so a
				// second check on the same instance throws.
				if(m_CurrentState!=EState.Ready) throw new ApplicationException("Not ready to check for update");
			}

			m_UpdateManager=new ApplicationUpdateManager(Info.SuppressTracking);
			m_UpdateInfo=Info;
			m_strAppName=strAppName;
			m_strCurrentVersion=strCurrentVersion;
			m_strAppPath=strAppPath;
            m_strPadFilename=strPadFilename;
			OnUpdateCheckStatusChange("Checking...","Checking for an update");

			// Start the update check asynchronously
			lock(m_oLock)
			{
				// Tell the main thread which to use in the callback
				m_AsyncCheck=new ApplicationUpdateManager.AsyncCheckForUpdates(m_UpdateManager.CheckForUpdates);
				m_CurrentState=EState.CheckingForUpdate;
				m_AsyncCheck.BeginInvoke(strAppPath,strPadFilename,new AsyncCallback(UpdateCheckComplete),null);
			}
		}

		public void OnDoubleClick(System.Windows.Forms.Control MainWindow)
		{
			CancelHighlight();

			// If an update is available or we are downloading the update to put up a prompt asking if they
			// want to download
			switch(m_CurrentState)
			{
					// get the update to download
				case EState.UpdateAvailable:
				{
					// Put up the prompt to get the download filename
					frmUpdateAvailable UpdateDialog=new frmUpdateAvailable(m_UpdateManager,
						m_strAppName,m_strCurrentVersion,m_UpdateInfo);
					// On OK the download starts to the chosen destination with this object as the
					// callback target. The stored operation is what a later cancel prompt or
					// Dispose stops.
					if(UpdateDialog.ShowDialog(MainWindow)==DialogResult.OK)
					{
						// Download the update
						m_DownloadOperation=m_UpdateManager.BeginUpdateDownload(
							UpdateDialog.DownloadDestination,MainWindow,this);
						m_CurrentState=EState.DownloadingUpdate;
						OnUpdateCheckStatusChange("Contacting server",null);
					}
					break;
				}

				// Offer to cancel the download in progress
				case EState.DownloadingUpdate:
				{
					if(m_DownloadOperation!=null)
					{
						DialogResult Res=MessageBox.Show(MainWindow,"Cancel downloading the update?",
							"Cancel Download",MessageBoxButtons.YesNo,MessageBoxIcon.Question,
							MessageBoxDefaultButton.Button2);
						// Cancelling returns to UpdateAvailable, so another double-click can start
						// a fresh download.
						if(Res==DialogResult.Yes)
						{
							// Cancel the update and reset the state
							m_DownloadOperation.Cancel();
							m_DownloadOperation=null;
							m_CurrentState=EState.UpdateAvailable;
							OnUpdateCheckStatusChange("Update Available...",null);
						}
					}
					break;
				}

				case EState.ReadyToUpdate:
				{
					// Opens the check dialog again so the user can change the ready update, as the
					// tooltip set on success says.
					frmCheckUpdate Dlg=new frmCheckUpdate(m_strAppName,m_strCurrentVersion,
                        m_UpdateInfo, m_strAppPath,m_strPadFilename);
					Dlg.ShowDialog(MainWindow);
					break;
				}

				case EState.DownloadError:
				{
					MessageBox.Show(MainWindow,m_strDownloadError,"Update Error",
						MessageBoxButtons.OK,MessageBoxIcon.Error);
					// After the error is shown, the indicator is cleared and further double-clicks
					// do nothing.
					m_CurrentState=EState.NoUpdateAvailable;
					OnUpdateCheckStatusChange(string.Empty,string.Empty);
					break;
				}
			}
		}

		/// <summary>
		/// Runs on the thread pool thread when the check ends. EndInvoke rethrows any exception
		/// from the check; only UpdateManifestException is caught here, recording DownloadError and
		/// its message. In either case OnUpdateAvailable is then called synchronously on the
		/// control's thread.
		/// </summary>
		protected void UpdateCheckComplete(IAsyncResult ar)
		{
			bool bUpdateAvailable;
			bool bMainThreadCalled=false;
			int nCounter=0;

			try
			{
				lock(m_oLock)
				{
					bUpdateAvailable=m_AsyncCheck.EndInvoke(ar);
					m_CurrentState=bUpdateAvailable?EState.UpdateAvailable:EState.NoUpdateAvailable;
				}
				
				// If we're being hosted in our own window then we need to switch to the UI thread
				// context incase the function blocks otherwise we may freeze the application.
				do
				{
					try
					{
					// Invoke throws InvalidOperationException while the control has no window
					// handle. The call is retried once a second for up to ten attempts, after
					// which the result is dropped without being shown.
					if(m_Control!=null) m_Control.Invoke(new UpdateAvailableDelegate(OnUpdateAvailable));
					bMainThreadCalled=true;
					}
					catch(InvalidOperationException)
					{
						System.Threading.Thread.Sleep(1000);
						nCounter++;
					}
				}
				while(!bMainThreadCalled && nCounter<mc_nHighlightCount);
			}
			catch(UpdateManifestException ex)
			{
				lock(m_oLock)
				{
					m_CurrentState=EState.DownloadError;
					m_strDownloadError=ex.Message;
				}
			
				do
				{
					try
					{
					if(m_Control!=null) m_Control.Invoke(new UpdateAvailableDelegate(OnUpdateAvailable));
					bMainThreadCalled=true;
					}
					catch(InvalidOperationException)
					{
						System.Threading.Thread.Sleep(1000);
						nCounter++;
					}
				}
				while(!bMainThreadCalled && nCounter<mc_nHighlightCount);
			}
		}

		protected delegate void UpdateAvailableDelegate();

		/// <summary>
		/// Runs on the UI thread. It copies the state and error under the lock, then updates the
		/// status text outside the lock.
		/// </summary>
		protected void OnUpdateAvailable()
		{
			EState CheckState;
			string strDownloadError;
			lock(m_oLock)
			{
				CheckState=m_CurrentState;
				strDownloadError=m_strDownloadError;
			}

			// Check that update is required or that its been called and the state hasn't 
			// been rolled back to no uupdate
			switch(CheckState)
			{
				case EState.UpdateAvailable:
				{
					OnUpdateCheckStatusChange("Update Available...",
						"An update is available.\nDouble click for more information.");
					// Wants it to highlight if its been in the main window status bar
					if(m_Timer!=null)
					{
						// Resets the count so each new availability blinks for the full run.
						m_nHighlightCount=mc_nHighlightCount;
						m_Timer.Enabled=true;
					}
					break;
				}

				case EState.NoUpdateAvailable:
				{
					OnUpdateCheckStatusChange(string.Empty,string.Empty);
					break;
				}

				case EState.DownloadError:
				{
					OnUpdateCheckStatusChange("Update Error",strDownloadError);
					break;
				}
			}
		}

		public event EventHandler<UpdateEventArgs> UpdateCheckStatusChange;
		/// <summary>
		/// Raised synchronously, so subscribers run on whichever thread calls this.
		/// </summary>
		private void OnUpdateCheckStatusChange(string strText,string strTooltip)
		{
			if(UpdateCheckStatusChange!=null) UpdateCheckStatusChange(this,
				new UpdateEventArgs(strText,strTooltip));
		}

		public event EventHandler Refresh;
		private void OnRefresh()
		{
			if(Refresh!=null) Refresh(this,new EventArgs());
		}


		// ---------------------------------------------------------------------
		// MESSAGE HANDLERS


		private void OnTimerTick(object sender, EventArgs e)
		{
			// Flip the button between tomato and default every 300ms
			m_bHighlight=!m_bHighlight;
			// The post-decrement below tests the value before lowering it. Starting at 10, the
			// highlight flips 11 times, and on the eleventh tick CancelHighlight turns it off and
			// stops the timer.
			OnRefresh();

			// The count goes down to zero after N times of flipping the highlight
			if(m_nHighlightCount--==0) CancelHighlight();
		}

		/// <summary>
		/// Also called on every double-click, so any interaction stops the blinking immediately.
		/// </summary>
		private void CancelHighlight()
		{
			m_bHighlight=false;
			if(m_Timer!=null) m_Timer.Enabled=false;
			OnRefresh();
		}


		// ---------------------------------------------------------------------
		// Document download callbacks

		public void BeginMultisourceDownload(int nSources)
		{
		}

		public void BeginDownload(Uri uriSource, string strDestination)
		{
			OnUpdateCheckStatusChange("Downloading",
				string.Format("Downloading update from\n{0}\nto '{1}'",
					uriSource.AbsoluteUri,strDestination));
		}

		public void ResponseReceived(int nTotalBytes)
		{
		}

		public void BytesReceived(int nBytesReceived, int nTotalBytes)
		{
			// Only update the status if not cancelled
			if(m_CurrentState==EState.DownloadingUpdate)
			{
				string strText;
				// The byte count is widened to long before multiplying so large files cannot
				// overflow int: 30,000,000 of 60,000,000 bytes gives 3,000,000,000 / 60,000,000 =
				// 50. When the total is zero or less it shows kilobytes instead, so 524288 bytes
				// reads as 512 KB.
				if(nTotalBytes>0) strText=string.Format("{0}% downloaded",100L*nBytesReceived/nTotalBytes);
				else strText=string.Format("{0} KB downloaded",nBytesReceived/1024);
				OnUpdateCheckStatusChange(strText,null);
			}
		}

		public void DownloadError(System.Exception ex)
		{
			// Kept so EndMultisourceDownload can show the last error's message if the whole
			// download fails.
			m_strDownloadError=ex.Message;
			
			OnUpdateCheckStatusChange("Error downloading",m_strDownloadError);
		}

		public void EndDownload(bool bSuccess)
		{
		}

		public void EndMultisourceDownload(bool bSuccess,string strDownloadDestination)
		{
			m_CurrentState=bSuccess?EState.ReadyToUpdate:EState.DownloadError;
			// Cleared so Dispose and double-click no longer try to cancel a finished download.
			m_DownloadOperation=null;

			if(bSuccess)
			{
				// Passing false below registers the install without exiting now. UpdateInfo runs
				// the installer from its own ApplicationExit handler.
				OnUpdateCheckStatusChange("Update Ready",
					"The update will be applied\nwhen you close the program.\nDouble-click to change.");

				// Do something to initiate the update installation when the app exits
				m_UpdateInfo.RegisterInstallOnAppExit(strDownloadDestination,false,
					m_UpdateManager.NewVersion,m_UpdateManager.GetProgramChangeInfo());
			}
			else OnUpdateCheckStatusChange("Update Error",m_strDownloadError);
		}

		public void Dispose()
		{
			// Stops a download still in progress when the indicator is disposed.
			if(m_DownloadOperation!=null) m_DownloadOperation.Cancel();
		}
	}
}
