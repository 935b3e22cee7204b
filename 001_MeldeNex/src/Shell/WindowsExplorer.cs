/*
 * Starts explorer.exe from %SystemRoot% on a separate STA thread. It either opens a folder, or
 * opens an item's folder with the item selected. Any failure is silently dropped.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace MeldeNex.Shell
{
	class WindowsExplorer
	{
		private string m_strTarget;
		private bool m_bFolder;

		private WindowsExplorer(string strTarget, bool bFolder)
		{
			m_strTarget = strTarget;
			m_bFolder = bFolder;
			Thread t = new Thread(new ThreadStart(this.ExploreItem));
			t.TrySetApartmentState(ApartmentState.STA);
			t.Start();
		}

		public static void ExploreItem(string strTarget)
		{
			new WindowsExplorer(strTarget, false);
		}

		public static void ExploreFolder(string strFolder)
		{
			new WindowsExplorer(strFolder, true);
		}

		protected void ExploreItem()
		{
			try
			{
				string strSystemRoot = Environment.ExpandEnvironmentVariables("%SystemRoot%");
				string strExplorerPath = Path.Combine(strSystemRoot, "explorer.exe");
				string strParameters;

				if (m_bFolder)
				{
					strParameters = string.Format("\"{0}\"", m_strTarget);
				}
				else
				{
					// Explorer's /select switch opens the containing folder with the target
					// highlighted; the quotes keep a path with spaces as one argument.
					strParameters = string.Format("/select, \"{0}\"", m_strTarget);
				}

				// If explorer.exe is not found, for example where %SystemRoot% is unset and stays
				// unexpanded, nothing is launched.
				if (File.Exists(strExplorerPath))
				{
					Process p = new Process();
					p.StartInfo = new ProcessStartInfo(strExplorerPath, strParameters);
					p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
					p.StartInfo.UseShellExecute = false;
					p.Start();
				}
			}
			catch (Exception)
			{
				// Ignore
			}
		}
	}
}
