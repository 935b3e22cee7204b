using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MeldeNex.ErrorHandling;
using NSpring.Logging.Loggers;
using Xunit;

namespace Obvolin.Tests
{
	/// <summary>
	/// Runs alone: the handler listens to Application.ThreadException for the whole process (as in
	/// Main, where it outlives the window) and shows its dialogs there.
	/// </summary>
	[CollectionDefinition("ErrorReport", DisableParallelization = true)]
	public class ErrorReportCollection
	{
	}

	[Collection("ErrorReport")]
	public class ErrorReportTests
	{
		static string LogText(GUIThreadExceptionHandler Handler)
		{
			FileLogger Log = (FileLogger)typeof(GUIThreadExceptionHandler).GetField("m_ErrorLog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Handler);
			return File.ReadAllText(Log.FilePath);
		}

		[Fact]
		public void UnexpectedExceptionOnTheGuiThreadIsLoggedAndReportedAndTheWindowRunsOn()
		{
			string strMessage = "Unexpected " + Guid.NewGuid().ToString("N");
			using (GUIThreadExceptionHandler Handler = new GUIThreadExceptionHandler())
			using (frmApp App = new frmApp(new string[0]))
			using (Dialogs d = new Dialogs(null))
			{
				App.Show();
				// Where WinForms hands an exception that a command let escape
				Application.OnThreadException(new InvalidOperationException(strMessage));
				Assert.Contains("Error", d.Shown);
				Assert.Contains(strMessage, LogText(Handler));
				Assert.True(App.Visible);
			}
		}

		[Fact]
		public void ExpectedExceptionGetsAPlainMessageAndIsNotLogged()
		{
			string strMessage = "Expected " + Guid.NewGuid().ToString("N");
			using (GUIThreadExceptionHandler Handler = new GUIThreadExceptionHandler())
			using (Dialogs d = new Dialogs(null))
			{
				Application.OnThreadException(new ApplicationException(strMessage));
				Assert.Contains(strMessage, d.Texts);
				Assert.DoesNotContain("Error", d.Shown);
				Assert.DoesNotContain(strMessage, LogText(Handler));
			}
		}
	}
}
