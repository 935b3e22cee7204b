/*
 * Opens Explorer on a background thread, either showing a folder or with one item selected. Each
 * public method builds an instance whose constructor stores the target and mode, then starts an
 * STA worker running ExploreItem, so the caller returns at once. The worker finds explorer.exe
 * under %SystemRoot% and starts it only if that file exists, and any exception is caught there.
 */
using System;
using System.IO;
using System.Threading;
using System.Diagnostics;

namespace MeldeNex.Shell
{
	/// <summary>
	/// This class is used to start a Windows Explorer in a separate thread with the specified item selected or a folder open
	/// </summary>
	internal class WindowsExplorer
	{
		#region Member variables

		private string m_strTarget;
		private bool m_bFolder;

		#endregion

		#region Constructor

		private WindowsExplorer(string strTarget, bool bFolder)
		{
			m_strTarget = strTarget;
			m_bFolder = bFolder;

			Thread Worker = new Thread(ExploreItem);
			Worker.TrySetApartmentState(ApartmentState.STA);
			Worker.Start();
		}

		#endregion

		#region Public methods

		public static void ExploreItem(string strTarget)
		{
			WindowsExplorer explorer = new WindowsExplorer(strTarget, false);
		}

		public static void ExploreFolder(string strFolder)
		{
			WindowsExplorer explorer = new WindowsExplorer(strFolder, true);
		}

		#endregion

		#region Protected methods

		protected void ExploreItem()
		{
			try
			{
				string strExplorer;
				string strWindowsFolder = Environment.ExpandEnvironmentVariables(@"%SystemRoot%");
				strExplorer = Path.Combine(strWindowsFolder, "explorer.exe");
				string strParams;
				// Quotes are stripped so the target can sit inside one pair of quotes, and null
				// becomes empty.
				string strTarget = (m_strTarget ?? string.Empty).Replace("\"", string.Empty);

				if (m_bFolder)
				{
					strParams = string.Format("\"{0}\"", strTarget);
				}
				else
				{
					// /select opens the item's folder with the item highlighted.
					strParams = string.Format("/select, \"{0}\"", strTarget);
				}

				// Without explorer.exe nothing starts and nothing is reported.
				if (File.Exists(strExplorer))
				{
					Process pExplorer = new Process();
					ProcessStartInfo siExplorer = new ProcessStartInfo(strExplorer, strParams);
					siExplorer.WindowStyle = ProcessWindowStyle.Normal;
					siExplorer.UseShellExecute = false;
					pExplorer.StartInfo = siExplorer;
					pExplorer.Start();
				}
			}
			catch (Exception)
			{
			}
		}
		#endregion
	}
}
