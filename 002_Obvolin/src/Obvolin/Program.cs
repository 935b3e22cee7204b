using System;
using System.Windows.Forms;

namespace Obvolin
{
	internal static class Program
	{
		/// <summary>
		/// Starts Obvolin; an optional argument names a document to open.
		/// </summary>
		[STAThread]
		private static void Main(string[] args)
		{
			log4net.Config.XmlConfigurator.Configure();
			Application.EnableVisualStyles();
			using (new MeldeNex.ErrorHandling.GUIThreadExceptionHandler())
			{
				Application.Run(new frmApp(args));
			}
		}
	}
}
