/*
 * Drives the update cycle for an installed application: CheckForUpdates reads the local PAD
 * manifest from the application folder, asks it for the first reachable remote manifest and
 * compares the versions, keeping both manifests in fields. Every other instance member reads those
 * fields, so CheckForUpdates must run first. The accessors and download methods fall back to an
 * empty string, "n/a", false or null when no remote manifest was found, while PromptForUpdate and
 * BeginUpdate use the manifests directly. Downloading is delegated to the remote manifest, either
 * through a modal dialog or in the background. The static InstallMSI and InstallEXE launch the
 * downloaded installer in a separate process and do not wait for it.
 */
using System;
using System.IO;

using System.Diagnostics;
using System.Windows.Forms;
using log4net;
using System.ComponentModel;
using System.Text;

namespace MeldeNex.Setup.AutoUpdater
{
	/// <summary>
	/// Provides a straightforward approach to getting an applicationto update itself,
	/// by providing methods that:
	/// <list type="bullet">
	/// <item>do everything for you</item>
	/// <item>provide more control</item>
	/// </list>
	/// </summary>
	public class ApplicationUpdateManager
	{
		/// <summary>
		/// Manifest read from the PAD file beside the application; set by CheckForUpdates and used
		/// as the baseline for the version comparison and for the installed version shown in the
		/// prompt.
		/// </summary>
		private UpdateManifest	m_LocalManifest;
		/// <summary>
		/// Manifest fetched from the URL that the local manifest names; null until CheckForUpdates
		/// finds one, and every download or new-version query reads from it.
		/// </summary>
		private UpdateManifest	m_RemoteManifest;
		/// <summary>
		/// Passed on to the remote lookup, where true adds a NoTrack=1 query parameter to the
		/// manifest request.
		/// </summary>
		private bool			m_bSuppressTracking;

		/// <summary>
		/// CheckForUpdates also hands this logger to the remote lookup, so request attempts and
		/// failures end up in the same log as the check itself.
		/// </summary>
		private ILog m_Log = LogManager.GetLogger(typeof(ApplicationUpdateManager));
		
		/// <summary>
		/// Mirrors AutoUpdater.CheckForUpdatesDelegate for asynchronous calls
		/// </summary>
		public delegate bool AsyncCheckForUpdates(string strAppPath, string strPadFile);

		/// <summary>
		/// Provides a delegate for a callback method to notify when an update has been completed.
		/// </summary>
		public delegate void UpdateCheckCompleteDelegate(bool bUpdateAvailable);

		/// <summary>
		/// Constructor
		/// </summary>
		public ApplicationUpdateManager(bool bSuppressTracking)
		{
			m_LocalManifest = null;
			m_RemoteManifest = null;
			m_bSuppressTracking = bSuppressTracking;
		}

		/// <summary>
		/// Checks for updates to the application.
		/// </summary>
		/// <param name="strAppPath">Path to the application files. This could be obtained from
		/// <code>System.Environment.CommandLine</code>, <code>System.Windows.Forms.Application.StartupPath</code>,
		/// or other means.</param>
		/// <param name="strPadFilename">The filename of the PAD file. *This is not a path.* This method requires that
		/// the PAD file resides in the same directory as the application files (e.g. strAppPath).</param>
		/// <returns></returns>
		/// <exception cref="MeldeNex.Setup.AutoUpdater.UpdateManifestException">If a valid PAD file could not be found or parsed.</exception>
		/// <exception cref="ArgumentNullException">If strAppPath or strPadFilename is null.</exception>
		/// <exception cref="ArgumentException">If strPadFilename or strAppPath are invalid.</exception>
		public bool CheckForUpdates(string strAppPath, string strPadFilename)
		{
			// Quick idiot-checks on input
			if (strAppPath == null)
			{
				throw new ArgumentNullException(
					"MeldeNex.Setup.AutoUpdater.ApplicationUpdateManager.CheckForUpdates",
					"strAppPath");
			}
			if (strPadFilename == null)
			{
				throw new ArgumentNullException(
					"MeldeNex.Setup.AutoUpdater.ApplicationUpdateManager.CheckForUpdates",
					"strPadFilename");
			}
			// Only characters that are illegal in any path are rejected here; a well-formed path
			// that does not exist passes and is handled below by returning false.
			if (strAppPath.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
			{
				throw new ArgumentException("Application path is invalid " +
					"(MeldeNex.Setup.AutoUpdater.ApplicationUpdateManager.CheckForUpdates)",
					"strAppPath");
			}
			if (strPadFilename.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
			{
				throw new ArgumentException("Pad filename is invalid " +
					"(MeldeNex.Setup.AutoUpdater.ApplicationUpdateManager.CheckForUpdates)",
					"strPadFilename");
			}
				
			// Open user's local manifest
			try
			{
				// The PAD file is expected directly in the application folder, e.g. "C:\App" and
				// "app.xml" give "C:\App\app.xml".
				string strLocalPad = Path.Combine(strAppPath, strPadFilename);
				// A missing local manifest is logged as fatal but reported as "no update" instead
				// of being thrown.
				if (!File.Exists(strLocalPad))
				{
					m_Log.Fatal(string.Format("Local manifest does not exist ({0})", strLocalPad));
					return false;
				}
				m_Log.Info(string.Format("Reading local manifest: {0}", strLocalPad));
				m_LocalManifest = new UpdateManifest(strLocalPad);
				m_Log.Info(m_LocalManifest != null ? m_LocalManifest.ToString() : "No local manifest");

				// Read pad file from application URL and compare
				m_Log.Info("Searching for remote manifest");
				// Tries each update source that the local manifest lists and returns the first
				// remote manifest that could be downloaded, or null when no source responded.
				m_RemoteManifest = m_LocalManifest.GetFirstReferencedUpdateManifest(
                    m_bSuppressTracking, m_Log);
				m_Log.Info(m_RemoteManifest != null ? m_RemoteManifest.ToString() : "No remote manifest");

				// An update exists only when a remote manifest was found and its version is
				// strictly higher; equal versions, e.g. 2.1.0 against 2.1.0, give false.
				bool bNewerManifestReceived = (m_RemoteManifest != null &&
					m_RemoteManifest.IsNewerThan(m_LocalManifest));
				m_Log.InfoFormat("Update available: {0}",
                    bNewerManifestReceived ? "Yes" : "No");
				return bNewerManifestReceived;
			}
			catch (UpdateManifestException ex)
			{
				// Parse failures of either manifest are logged and rethrown unchanged, so callers
				// still receive the UpdateManifestException.
				m_Log.Fatal(ex.Message);
				throw;
			}
		}

		/// <summary>
		/// Gets a CRLF-separated list of changes contained in this update.
		/// </summary>
		public string GetProgramChangeInfo()
		{
			// Before a successful check, or when no remote manifest was found, there is no change
			// text, so an empty string is returned.
			if (m_RemoteManifest == null)
			{
				return string.Empty;
			}
			return m_RemoteManifest.ProgramChangeInfo;
		}

		/// <summary>
		/// Asks the user if he/she would like to update the program.
		/// </summary>
		/// <param name="Owner">Owning window for the parent.</param>
		/// <param name="strAppName">General program name ("App XYZ")</param>
		/// <returns>true if the user selected yes.</returns>
		public bool PromptForUpdate(IWin32Window Owner, string strAppName)
		{
			string strMsg;

			// Prompt for user input
			StringBuilder sb = new StringBuilder();
			sb.Append("A new version of {0} is available. \n");
			sb.Append("Would you like to update?\nInstalled version: {1}\n");
			sb.Append("New version: {2}");
			// Placeholders {0}, {1} and {2} take the application name, the local version and the
			// remote version, each as major.minor.build. Both manifests must already be loaded, or
			// this line throws NullReferenceException.
			strMsg = string.Format(sb.ToString(), strAppName, m_LocalManifest.Version, m_RemoteManifest.Version);

			// Yes is the default button, so pressing Enter accepts the update; any other result
			// counts as a refusal.
			return MessageBox.Show(Owner, strMsg, "Update Application",
				MessageBoxButtons.YesNo, MessageBoxIcon.Question, 
				MessageBoxDefaultButton.Button1) == DialogResult.Yes;
		}

		/// <summary>
		/// The new version available.
		/// </summary>
		public string NewVersion
		{
			get
			{
				if (m_RemoteManifest == null)
				{
					// Placeholder text shown when no remote manifest is loaded.
					return @"n/a";
				}

				return m_RemoteManifest.Version;
			}
		}
        
        /// <summary>
		/// Filename of the new update file only (not entire URL).
        /// </summary>
        public string NewFilename
        {
            get
            {
                if (m_RemoteManifest == null)
                {
                    return string.Empty;
                }
                return m_RemoteManifest.NewFilename;
            }
        }

		/// <summary>
		/// Downloads and installs the update after the user has confirmed.
		/// </summary>
		public void BeginUpdate() 
		{
			// Downloads into the temporary folder through a modal dialog that has no owner window;
			// null means the dialog did not close with OK, and in that case nothing is installed.
			string strSource = m_RemoteManifest.DownloadUpdate(null);
			if (strSource == null)
			{
				return;
			}

			// The downloaded file is handed to msiexec, so this path treats the update as an MSI
			// package.
			InstallMSI(strSource);
		}

		/// <summary>
		/// Downloads the update file to the destination, including a dialog if necessary.
		/// </summary>
		/// <param name="strDestination">The destination.</param>
		/// <returns>true if the file was downloaded (without errors or cancellation, false otherwise</returns>
		public bool DownloadUpdate(IWin32Window owner, string strDestination)
		{
			// Without a remote manifest there is nothing to download, so false is returned and no
			// dialog is shown.
			if (m_RemoteManifest == null)
			{
				return false;
			}
			return m_RemoteManifest.DownloadUpdate(owner, strDestination);
		}

		/// <summary>
		/// Starts downloading the update for the application. The download begins in the background.
		/// </summary>
		/// <param name="strDestination">The destination.</param>
		/// <param name="CallbackControl">The control to use to callback into the UI thread. This needs to be a Control which is the parent window of the current UI.</param>
		/// <param name="Callbacks">Instance of IMultisourceDownloadCallbacks</param>
		/// <returns>An IAbortableOperation instance with which can be used to track state or abort the update.</returns>
		public IAbortableOperation BeginUpdateDownload(string strDestination, Control CallbackControl, IMultisourceDownloadCallbacks Callbacks)
		{
			// Returns null instead of an operation when no remote manifest exists; callers must
			// check for null before tracking or aborting.
			if (m_RemoteManifest == null)
			{
				return null;
			}
			return m_RemoteManifest.BeginUpdateDownload(strDestination, CallbackControl, Callbacks);
		}

		/// <summary>
		/// Given a filename in the special folders directory, execute an MSI file, passing the installation folder as a parameter.
		/// </summary>
		/// <param name="strSourceFilename">Name of the file to execute.</param>
		/// <returns>true if the file was found.</returns>
		/// <exception cref="System.ComponentModel.Win32Exception"/>
		public static bool InstallMSI(string strSourceFilename)
		{
			if (!File.Exists(strSourceFilename))
			{
				string strErr = string.Format("Unable to start the update because the setup file '{0}' could not be found", strSourceFilename);
				MessageBox.Show(strErr);
				return false;
			}

			// msiexec is taken from the Windows system folder rather than found through PATH.
			string strExecutable = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.System), "msiexec.exe");

			if (!File.Exists(strExecutable))
			{
				string strErr = string.Format("Unable to start the update because '{0}' could not be found", strExecutable);
				MessageBox.Show(strErr);
				return false;
			}

			// /i installs the package, and TARGETDIR points the installation at the folder the
			// running application was loaded from; both paths are quoted so that spaces survive.
			string strArgs = string.Format("/i \"{0}\" TARGETDIR=\"{1}\"", strSourceFilename,
				AppDomain.CurrentDomain.BaseDirectory);
			Process p = new Process();
			ProcessStartInfo psi = new ProcessStartInfo(strExecutable, strArgs);
			p.StartInfo = psi;
			// Start returns once msiexec is launched, so true only means the process was started.
			// A failure to start it propagates as Win32Exception, unlike in InstallEXE.
			p.Start();

			return true;
		}

		/// <summary>
		/// Given a filename in the special folders directory, execute an EXE or other executable file.
		/// </summary>
		/// <param name="strSourceFilename">Name of the file to execute.</param>
		/// <returns>true if the file was found and executed succesfully.</returns>
		public static bool InstallEXE(string strSourceFilename)
		{
			if (!File.Exists(strSourceFilename))
			{
				string strErr = string.Format("Unable to start the update because the setup file '{0}' could not be found", strSourceFilename);
				MessageBox.Show(strErr);
				return false;
			}

			try
			{
				Process p = new Process();
				// The file itself is started, with no arguments.
				ProcessStartInfo psi = new ProcessStartInfo(strSourceFilename);
				p.StartInfo = psi;
				p.Start();
			}
			catch (Win32Exception ex)
			{
				// A failure to launch is shown to the user and turned into false instead of
				// propagating.
				string strErr = string.Format("The application could not be updated. Windows reported: {0}", ex.Message);
				MessageBox.Show(strErr);
				return false;
			}

			return true;
		}
	}
}
