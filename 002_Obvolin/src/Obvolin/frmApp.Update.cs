using System;
using System.Windows.Forms;

using MeldeNex.Setup.AutoUpdater;

namespace Obvolin
{
	public partial class frmApp
	{
		private ctrlUpdatePanel sbpUpdate;
		private UpdateInfo m_UpdateInfo;
		private frmCheckUpdate m_dlgCheckUpdate;
		private bool m_bCloseForUpdate;

		/// <summary>
		/// The auto-updater: its panel in the status bar, Help -> Check for Updates, the update
		/// schedule kept in the registry, and closing the program when an update is to be
		/// installed now (UpdateInfo installs it when the application exits).
		/// </summary>
		partial void InitializeUpdateCommands()
		{
			m_UpdateInfo = new UpdateInfo();
			m_UpdateInfo.Load(Application.UserAppDataRegistry);
			m_UpdateInfo.ApplicationExit += new UpdateInfo.ApplicationExitDelegate(OnUpdateApplicationExit);

			sbpUpdate = new ctrlUpdatePanel();
			sbStatus.Panels.Add(sbpUpdate);

			mnuHelp.MenuItems.Add(new MenuItem("Check for &Updates...", new EventHandler(OnHelpCheckForUpdates)));

			this.Load += new EventHandler(OnUpdateLoad);
			this.Closed += new EventHandler(OnUpdateClosed);
		}

		private void OnUpdateLoad(object sender, EventArgs e)
		{
			sbpUpdate.CompleteSetup();
			// An interval of 0 is "never" in the Check for Updates dialog
			if (m_UpdateInfo.UpdateDue && m_UpdateInfo.UpdateInterval != 0)
			{
				sbpUpdate.CheckForUpdate(m_UpdateInfo);
				m_UpdateInfo.ScheduleNextUpdate();
			}
		}

		private void OnHelpCheckForUpdates(object sender, EventArgs e)
		{
			m_dlgCheckUpdate = new frmCheckUpdate(m_UpdateInfo);
			using (m_dlgCheckUpdate)
				m_dlgCheckUpdate.ShowDialog(this);
			m_dlgCheckUpdate = null;
			if (m_bCloseForUpdate)
			{
				m_bCloseForUpdate = false;
				Close();
			}
		}

		/// <summary>
		/// An update is to be installed now: the program closes, and UpdateInfo installs the update
		/// as the application exits. A window under a modal dialog does not close, so when the
		/// choice comes from the Check for Updates dialog, that dialog closes first.
		/// </summary>
		private void OnUpdateApplicationExit(UpdateInfo Info)
		{
			if (m_dlgCheckUpdate != null)
			{
				m_bCloseForUpdate = true;
				m_dlgCheckUpdate.Close();
			}
			else
				Close();
		}

		private void OnUpdateClosed(object sender, EventArgs e)
		{
			m_UpdateInfo.Save(Application.UserAppDataRegistry);
		}
	}
}
