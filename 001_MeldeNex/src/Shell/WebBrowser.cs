/*
 * Opens a URL with the system's shell handler from a separate STA thread, so the caller returns
 * without waiting for the launch, and any error box appears on that thread.
 */
using System;
using System.Threading;
using System.Diagnostics;

namespace MeldeNex.Shell
{
	class WebBrowser
	{
		private string m_strUrl; 
		private WebBrowser(string strUrl)
		{
			m_strUrl = strUrl;
			Thread t = new Thread(new ThreadStart(this.ShowUrl));
			// The apartment state must be requested before Start; TrySetApartmentState returns
			// false instead of throwing if it cannot be applied.
			t.TrySetApartmentState(ApartmentState.STA);
			t.Start();
		}

		public static void ShowUrl(Uri uriUrl)
		{
			// The instance is not stored; the running thread's delegate keeps it alive until
			// ShowUrl finishes.
			new WebBrowser(uriUrl.AbsoluteUri);
		}

		protected void ShowUrl()
		{
			Process p = new Process();
			// Mono's shell execute never reaches its xdg-open fallback, so on Unix the URL goes to xdg-open.
			p.StartInfo = Environment.OSVersion.Platform == PlatformID.Unix ? new ProcessStartInfo("xdg-open", "\"" + m_strUrl + "\"") : new ProcessStartInfo(m_strUrl);
			p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
			p.StartInfo.UseShellExecute = true;
			try
			{
				p.Start();
			}
			catch (System.ComponentModel.Win32Exception ex)
			{
				// This thread has no handler above it, so a shell that cannot open the URL is told
				// here instead of ending the program.
				System.Windows.Forms.MessageBox.Show(ex.Message + "\n" + m_strUrl, "Web Browser", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
			finally
			{
				p.Dispose();
			}
		}
	}
}
