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
				ProcessStartInfo oStartinfo = new ProcessStartInfo(m_strUrl);
                oStartinfo.WindowStyle = ProcessWindowStyle.Normal;
				oStartinfo.UseShellExecute = true;
				oProcess.StartInfo = oStartinfo;
				oProcess.Start();
			}
		}
	}
}
