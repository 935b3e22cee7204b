/*
 * Checks that every help link reaches the help viewer or the web browser with the right target,
 * and that a missing browser is reported. The constructor points the environment at the viewer and
 * browser programs under a "stubs" folder and at two log files in a fresh temporary folder.
 * AssertLogged polls those logs because both programs run apart from the test. Private members are
 * reached with Field. Links are clicked from the start page, the Help menu and the export dialog.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Obvolin.Tests
{
	/// <summary>
	/// The help viewer and the web browser are the stand-ins in stubs/: MONO_HELP_VIEWER names the
	/// viewer, the browser is the xdg-open first on PATH, and each logs what it was asked to open.
	/// </summary>
	public class HelpTests
	{
		readonly string m_strHelpLog;
		readonly string m_strBrowserLog;
		/// <summary>
		/// Help pages are expected in the Help folder beside the test assemblies.
		/// </summary>
		readonly string m_strHelpFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help");

		public HelpTests()
		{
			string strStubs = AppDomain.CurrentDomain.BaseDirectory;
			// Walks up one folder at a time until it finds one that holds a "stubs" folder; the
			// trailing '/' is trimmed so GetDirectoryName moves to the parent rather than only
			// dropping the slash, and without such a folder it reaches null and Path.Combine
			// throws.
			while (!Directory.Exists(Path.Combine(strStubs, "stubs")))
				strStubs = Path.GetDirectoryName(strStubs.TrimEnd('/'));
			strStubs = Path.Combine(strStubs, "stubs");
			string strTemp = Path.Combine(Path.GetTempPath(), "HelpTests" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(strTemp);
			m_strHelpLog = Path.Combine(strTemp, "help.log");
			m_strBrowserLog = Path.Combine(strTemp, "browser.log");
			// Environment variables are process-wide, so these settings also hold for later tests
			// in the process.
			Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", Path.Combine(strStubs, "help-viewer/help-viewer"));
			Environment.SetEnvironmentVariable("OBVOLIN_HELP_LOG", m_strHelpLog);
			Environment.SetEnvironmentVariable("OBVOLIN_BROWSER_LOG", m_strBrowserLog);
			string strPath = Environment.GetEnvironmentVariable("PATH");
			// The browser folder is prepended only when PATH does not already start with it, so
			// repeated construction does not keep growing PATH.
			if (!strPath.StartsWith(Path.Combine(strStubs, "web-browser")))
				Environment.SetEnvironmentVariable("PATH", Path.Combine(strStubs, "web-browser") + ":" + strPath);
		}

		/// <summary>The viewer and the browser start on their own: waits until the log has the expected lines.</summary>
		static void AssertLogged(string strLog, params string[] astrExpected)
		{
			string[] astrLines = new string[0];
			// Up to 100 tries, 100 ms apart, about ten seconds in all, stopping once the log has
			// as many lines as expected.
			for (int nTry = 0; nTry < 100 && astrLines.Length < astrExpected.Length; nTry++)
			{
				Thread.Sleep(100);
				if (File.Exists(strLog))
					astrLines = File.ReadAllLines(strLog);
			}
			// Both sides are sorted so order does not matter; this also sorts the caller's array
			// in place, and any extra line fails the equality.
			Array.Sort(astrLines);
			Array.Sort(astrExpected);
			Assert.Equal(astrExpected, astrLines);
		}

		string Page(string strTopic)
		{
			return Path.Combine(m_strHelpFolder, strTopic);
		}

		static object Field(object oFrom, string strName)
		{
			// Only non-public instance fields on the object's runtime type are found; a wrong name
			// gives a null FieldInfo and then a NullReferenceException.
			return oFrom.GetType().GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(oFrom);
		}

		[Fact]
		public void StartPageLinksOpenTheirHelpPagesAndTheHomePage()
		{
			using (frmApp App = new frmApp(new string[0]))
			{
				StartupPanel Panel = (StartupPanel)Field(App, "m_StartupPanel");
				// The panel is painted once onto a 900x600 bitmap before its link rectangles are
				// read and clicked.
				using (Bitmap bmp = new Bitmap(900, 600))
				using (Graphics g = Graphics.FromImage(bmp))
					Panel.Paint(g);
				foreach (object Link in (ArrayList)Field(Panel, "m_alLinks"))
				{
					string strText = (string)Field(Link, "m_strText");
					// Only these four links are clicked: three open help pages and one opens the
					// home page.
					if (strText != "Getting started" && strText != "Contents" && strText != "Learn more" && strText != "Visit us on the Web")
						continue;
					RectangleF rc = (RectangleF)Field(Link, "m_rcPosition");
					Cursor NewCursor = null;
					// A left-button release at the centre of the link's rectangle goes straight to
					// the panel; the cursor reference is left for the panel to set.
					Panel.OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, (int)(rc.X + rc.Width / 2), (int)(rc.Y + rc.Height / 2), 0), null, ref NewCursor, App);
				}
				AssertLogged(m_strHelpLog, Page("Getting_Started.htm"), Page("Contents.htm"), Page("Trial_Version.htm"));
				AssertLogged(m_strBrowserLog, WebsiteLinks.HomePage);
			}
		}

		[Fact]
		public void HelpMenuOpensEachHelpPageAndWebPage()
		{
			using (frmApp App = new frmApp(new string[0]))
			{
				foreach (MenuItem Item in ((MenuItem)Field(App, "mnuHelp")).MenuItems)
				{
					// Ten items are clicked, four help pages and six web pages; items with other
					// captions are left alone.
					if (Array.IndexOf(new string[] { "&Contents", "&Index", "&Getting Started", "&Trial Version", "&Home Page", "&FAQ", "C&ontact", "&Report a Bug", "&Suggest a Feature", "&Post a Comment" }, Item.Text) >= 0)
						Item.PerformClick();
				}
				AssertLogged(m_strHelpLog, Page("Contents.htm"), Page("Index.htm"), Page("Getting_Started.htm"), Page("Trial_Version.htm"));
				AssertLogged(m_strBrowserLog, WebsiteLinks.HomePage, WebsiteLinks.FAQPage, WebsiteLinks.Contact,
					WebsiteLinks.BugReport, WebsiteLinks.SuggestFeature, WebsiteLinks.PostComment);
				// Opening all of them must not end the window.
				Assert.False(App.IsDisposed);
			}
		}

		[Fact]
		public void AWebPageNoBrowserCanOpenIsReportedAndTheProgramRunsOn()
		{
			string strPath = Environment.GetEnvironmentVariable("PATH");
			// PATH is pointed at the temporary folder so the browser program cannot be found.
			Environment.SetEnvironmentVariable("PATH", Path.GetTempPath());
			try
			{
				using (frmApp App = new frmApp(new string[0]))
				using (Dialogs Answers = new Dialogs(null))
				{
					foreach (MenuItem Item in ((MenuItem)Field(App, "mnuHelp")).MenuItems)
						if (Item.Text == "&Home Page")
							Item.PerformClick();
					// The report appears on its own some time after the click, so the test waits
					// for it.
					Answers.WaitForOne();
					Assert.Equal(new string[] { "Web Browser" }, Answers.Shown);
					// The report's text must end with the home page address that failed to open.
					Assert.Contains(Answers.Texts, strText => strText != null && strText.EndsWith(WebsiteLinks.HomePage));
				}
			}
			finally
			{
				// Restored in finally so later tests find the browser again.
				Environment.SetEnvironmentVariable("PATH", strPath);
			}
		}

		[Fact]
		public void ExportDialogHelpButtonOpensItsTopic()
		{
			using (frmApp App = new frmApp(new string[0]))
			using (DlgExportData Dialog = new DlgExportData(new ExportInfo(), new SeriesManager(new UIObjectManager(), new ListBox()), false, App.m_Help))
			{
				Dialog.Show();
				((Button)Field(Dialog, "bttnHelp")).PerformClick();
				AssertLogged(m_strHelpLog, Page("Export_Dialog.htm"));
			}
		}
	}
}
