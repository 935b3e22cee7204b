/*
 * Opens Explorer at the folder holding a given item, with the item selected. It runs on a separate
 * STA thread so the caller does not wait; the static ExploreItem creates an instance whose
 * constructor starts that thread.
 */
using System;
using System.IO;
using System.Threading;
using System.Diagnostics;

namespace MeldeNex
{
	namespace Shell
	{
		/// <summary>
		/// Show a specific folder in Windows Explorer.
		/// </summary>
		class WindowsExplorer
		{
			string m_strTarget;

			private WindowsExplorer(string strTarget)
			{
				m_strTarget = strTarget;
				Thread oThread = new Thread(new ThreadStart(ExploreItem));
				oThread.ApartmentState = ApartmentState.STA;
				oThread.Start();
			}

			public static void ExploreItem(string strTarget)
			{
				new WindowsExplorer(strTarget);
			}

			protected void ExploreItem()
			{
                try
                {
                    const string strExplorer = "explorer.exe";
                    string strSystemRoot = Environment.ExpandEnvironmentVariables("%SystemRoot%");
                    string strExplorerHost = Path.Combine(strSystemRoot, strExplorer);
                    // The /select switch makes Explorer show the containing folder with the item
                    // highlighted; the quotes keep a path with spaces as one argument.
                    string strParams = string.Format("/select, \"{0}\"", m_strTarget);

                    // If explorer.exe is not under %SystemRoot%, nothing is shown. Any exception
                    // is swallowed, so a failure never ends the background thread with an error.
                    if (File.Exists(strExplorerHost))
                    {
                        Process oProcess = new Process();
                        ProcessStartInfo oStartinfo = new ProcessStartInfo(strExplorerHost, strParams);
                        oStartinfo.WindowStyle = ProcessWindowStyle.Normal;
                        oStartinfo.UseShellExecute = false;
                        oProcess.StartInfo = oStartinfo;
                        oProcess.Start();
                    }
                }
                catch (Exception) { }
			}
		}
	}
}
