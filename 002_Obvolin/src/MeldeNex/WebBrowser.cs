/*
 * Opens a URL with the shell's default handler on a separate STA thread, so the caller returns at
 * once. The static ShowUrl creates an instance whose constructor stores the URL and starts that
 * thread.
 */
using System;
using System.Threading;
using System.Diagnostics;

namespace MeldeNex
{
	namespace Shell
	{
		/// <summary>
		/// Show a specific web page.
		/// </summary>
		class WebBrowser
		{
			string m_strUrl;

			private WebBrowser(string strUrl)
			{
				m_strUrl = strUrl;
				Thread oThread = new Thread(new ThreadStart(ShowUrl));
				oThread.ApartmentState = ApartmentState.STA;
				oThread.Start();
			}

			public static void ShowUrl(Uri uriUrl)
			{
				new WebBrowser(uriUrl.AbsoluteUri);
			}

			protected void ShowUrl()
			{
				Process oProcess = new Process();
				// With UseShellExecute the shell picks the program registered for the URL, rather
				// than treating the string as an executable path.
				ProcessStartInfo oStartinfo = new ProcessStartInfo(m_strUrl);
                oStartinfo.WindowStyle = ProcessWindowStyle.Normal;
				oStartinfo.UseShellExecute = true;
				oProcess.StartInfo = oStartinfo;
				// This thread has no handler above it, so a shell that cannot open the URL is told
				// here instead of ending the program.
				try
				{
					oProcess.Start();
				}
				catch (System.ComponentModel.Win32Exception ex)
				{
					System.Windows.Forms.MessageBox.Show(ex.Message + "\n" + m_strUrl, "Web Browser", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				}
				finally
				{
					oProcess.Dispose();
				}
			}
		}
	}
}
