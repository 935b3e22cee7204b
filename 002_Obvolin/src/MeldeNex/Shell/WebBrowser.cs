using System;
using System.Threading;
using System.Diagnostics;

namespace MeldeNex.Shell
{
	internal class WebBrowser
	{
		#region Member variables

		private string m_strUrl;

		#endregion

		/// <summary>
		/// Each instance starts its own STA thread, so the caller returns before the shell opens
		/// the URL.
		/// </summary>
		private WebBrowser(string strUrl)
		{
			m_strUrl = strUrl;

			Thread Worker = new Thread(ShowUrl);
			Worker.TrySetApartmentState(ApartmentState.STA);
			Worker.Start();
		}

		public static void ShowUrl(Uri uriUrl)
		{
			WebBrowser Browser = new WebBrowser(uriUrl.AbsoluteUri);
		}

		protected void ShowUrl()
		{
			Process pBrowser = new Process();
			// Mono's shell execute stops when the URL is not itself a program and never reaches its
			// xdg-open fallback, so on Unix the URL goes to xdg-open, the desktop's default handler.
			ProcessStartInfo siBrowser = Environment.OSVersion.Platform == PlatformID.Unix ? new ProcessStartInfo("xdg-open", "\"" + m_strUrl + "\"") : new ProcessStartInfo(m_strUrl);
			siBrowser.WindowStyle = ProcessWindowStyle.Normal;
			// The shell opens the URL with its default handler instead of treating it as an
			// executable path.
			siBrowser.UseShellExecute = true;
			pBrowser.StartInfo = siBrowser;
			// This thread has no handler above it, so a shell that cannot open the URL is told
			// here instead of ending the program.
			try
			{
				pBrowser.Start();
			}
			catch (System.ComponentModel.Win32Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message + "\n" + m_strUrl, "Web Browser", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
			finally
			{
				pBrowser.Dispose();
			}
		}
}
}
