/*
 * Holds the update schedule, the next due date and an interval in days, together with a component
 * mask and a tracking flag loaded from the registry, and the details of a downloaded update. Every
 * instance hooks Application.ApplicationExit when it is constructed. If an install was registered
 * through RegisterInstallOnAppExit, that handler launches the downloaded .msi or .exe when the
 * application exits. Save writes only the schedule, while Load reads the schedule, the component
 * words and the tracking flag.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Security.Permissions;
using Microsoft.Win32;
using System.IO;

namespace MeldeNex.Setup.AutoUpdater
{
	/// <summary>
	/// Container for update validation and scheduling data
	/// </summary>
	public class UpdateInfo
	{
		public delegate void ApplicationExitDelegate(UpdateInfo Info);

		private DateTime m_dtNextUpdate;
		private int m_nUpdateInterval;
		private bool m_bSuppressTracking;

		private bool m_bInstallOnExit;
		private string m_strInstallFile;
		private string m_strNewVersion;
		private string m_strChanges;
		private string m_strCurrentVersion;
		private long m_lComponents;

		public UpdateInfo()
		{
			// Due today with a 30-day interval. The current version comes from the version number
			// of the assembly that called this constructor.
			Init(DateTime.Today,30,Assembly.GetCallingAssembly());
		}

		public UpdateInfo(DateTime When,int nInterval)
		{
			Init(When,nInterval,Assembly.GetCallingAssembly());
		}

		public UpdateInfo(string strCurrentVersion)
		{
			Init(DateTime.Today,30,Assembly.GetCallingAssembly());
			// Overrides the assembly version that Init just set.
			m_strCurrentVersion=strCurrentVersion;
		}

		protected void Init(DateTime dtNextUpdate,int nUpdateInterval,Assembly asmVersion)
		{
			m_dtNextUpdate=dtNextUpdate;
			m_nUpdateInterval=nUpdateInterval;
			// Each instance adds its own handler and nothing here removes it, so the instance
			// stays reachable until the application exits.
			Application.ApplicationExit+=new EventHandler(OnApplicationExit);
			m_strInstallFile=string.Empty;
			m_strNewVersion=string.Empty;
			m_strChanges=string.Empty;
			m_strCurrentVersion=asmVersion.GetName(false).Version.ToString();
			m_bSuppressTracking=false;
		}


		public void Save(RegistryKey keyBase)
		{
			if(keyBase==null) throw new ArgumentNullException("keyBase");

			RegistryKey keyCR=keyBase.CreateSubKey("Components");
			using(keyCR)
			{
				// Stored as a UTC file time so Load can parse it back with FromFileTimeUtc.
				keyCR.SetValue("Next",m_dtNextUpdate.ToFileTimeUtc());
				keyCR.SetValue("Interval",m_nUpdateInterval);
			}
		}

		public void Load(RegistryKey keyBase)
		{
			// First try and read the old style update
			RegistryKey keyComps=keyBase.OpenSubKey("Components");
			// Without a Components subkey nothing is read, not even the tracking flag, and the
			// current values stay.
			if(keyComps!=null)
			{
				RegistryKey keyToClose=keyComps;
				try
				{
					// The two 32-bit registry words form one 64-bit value, with Components in the
					// high half and Available Components in the low half. Masking drops sign
					// extension, so -1 in either word contributes 0xFFFFFFFF. For example, 1 and 2
					// give 0x0000000100000002 before the step below.
					long nComp=(int)keyComps.GetValue("Components",00);
					m_lComponents=(long)(nComp&0xFFFFFFFF)<<32;
					nComp=(int)keyComps.GetValue("Available Components",00);
					m_lComponents|=nComp&0xFFFFFFFF;

					// The interval defaults to 7 days when the value is absent.
					int nInterval=(int)keyComps.GetValue("Interval",7);
					// A missing value yields DateTime.MinValue, whose text does not parse as a
					// number. The FormatException path then makes the update due now.
					object objNext=keyComps.GetValue("Next",DateTime.MinValue);
					if(objNext!=null)
					{
						try
						{
							long iTime=long.Parse(objNext.ToString());
							m_dtNextUpdate=DateTime.FromFileTimeUtc(iTime);
						}
						catch(ArgumentOutOfRangeException)
						{
							// Any unusable stored time makes the check due immediately.
							m_dtNextUpdate=DateTime.Now;
						}
						catch(FormatException)
						{
							m_dtNextUpdate=DateTime.Now;
						}
						catch (OverflowException)
						{
							m_dtNextUpdate=DateTime.Now;
						}
					}
					m_nUpdateInterval=nInterval;
					// A zero mask stays zero; any other value is XORed with a fixed constant.
					if (m_lComponents == 0)
					{
						m_lComponents=0;
					}
					else
					{
						m_lComponents ^= 2210266366181557885L;
					}

					// Check if tracking is to be suppressed
					try
					{
						// Read from the base key itself, not from the Components subkey. A nonzero
						// value suppresses tracking, and a value of another type falls back to
						// false.
						int nTrack=(int)keyBase.GetValue("suppress-tracking",0);
						m_bSuppressTracking=(nTrack!=0);
					}
					catch(InvalidCastException)
					{
						m_bSuppressTracking=false;
					}

					return;
				}
				finally
				{
					if(keyToClose!=null) keyToClose.Dispose();
				}
			}
		}


		// ---------------------------------------------------------------------
		// Public accessors

		#region Public accessors

		public int UpdateInterval
		{
			get { return m_nUpdateInterval; }
			set { m_nUpdateInterval=value; }
		}

		public bool UpdateDue
		{
			get 
			{
				DateTime dtNow=DateTime.Now;
				return dtNow>=m_dtNextUpdate;
			}
		}

		public void RemindUpdate(int nDays)
		{
			DateTime dtNextUpdate=CalculateNextUpdate(nDays);
			SetNextUpdate(dtNextUpdate);
		}

		public void ScheduleNextUpdate()
		{
			DateTime dtNextUpdate=CalculateNextUpdate(m_nUpdateInterval);
			SetNextUpdate(dtNextUpdate);
		}

		public long Components
		{
			get { return m_lComponents; }
		}

		public bool SuppressTracking
		{
			get { return m_bSuppressTracking; }
		}

		// Callback to notify the system when apps need to start the install
		public event ApplicationExitDelegate ApplicationExit;

		public bool UpdateOnExit
		{
			get { return m_bInstallOnExit; }
			set { m_bInstallOnExit=value; }
		}

		public bool UpdateDownloaded
		{
			// True once either Register method has recorded a file.
			get { return m_strInstallFile!=string.Empty; }
		}

		public string InstallSource
		{
			get { return m_strInstallFile; }
		}

		public string NewVersion
		{
			get { return m_strNewVersion; }
		}

		public string CurrentVersion
		{
			get { return m_strCurrentVersion; }
		}

		public string Changes
		{
			get { return m_strChanges; }
		}

		#endregion


		public void RegisterInstallOnAppExit(string strFilename,bool bExit,string strNewVersion,string strChanges)
		{
			// Sets everything the exit handler needs. With bExit true, it raises ApplicationExit
			// for a host to handle, or exits the application itself when nothing is subscribed.
			m_bInstallOnExit=true;
			m_strInstallFile=strFilename;
			m_strNewVersion=strNewVersion;
			m_strChanges=strChanges;
			if(bExit)
			{
				if(ApplicationExit!=null) ApplicationExit(this);
				else Application.Exit();
			}
		}

		public void RegisterDownloadedUpdate(string strDownloadLocation,string strNewVersion,string strChanges)
		{
			// Records the download without arming the install on exit.
			m_bInstallOnExit=false;
			m_strInstallFile=strDownloadLocation;
			m_strNewVersion=strNewVersion;
			m_strChanges=strChanges;
		}


		#region Private methods

		private void SetNextUpdate(DateTime dtWhen)
		{
			m_dtNextUpdate=dtWhen;
		}

		private DateTime CalculateNextUpdate(int nDays)
		{
			// Midnight today plus nDays, so 7 gives midnight one week from today.
			return DateTime.Today+new TimeSpan(nDays,0,0,0);
		}

		private void OnApplicationExit(object sender,EventArgs e)
		{
			// Only go through with this if an install on exit was registered
			if(m_bInstallOnExit && m_strInstallFile!=null)
			{
				// The extension is lower-cased so Setup.MSI still installs. Any extension other
				// than .msi or .exe is ignored.
				string strExt=System.IO.Path.GetExtension(m_strInstallFile).ToLower();

				// Try to install either as an MSI pack or an executable
				if(strExt==".msi") ApplicationUpdateManager.InstallMSI(m_strInstallFile);
				else if(strExt==".exe") ApplicationUpdateManager.InstallEXE(m_strInstallFile);
			}
		}

		#endregion
	}
}
