/*
 * Tests exporting through the real program. Each test runs the executable in a new application
 * domain on an STA thread, with a timer started in that domain before the program's own entry
 * point. RunExport passes the menu, file, format and subsample settings in as domain data. The
 * timer, through OnTick, answers start-up and export dialogs, and once the window has sat idle
 * with no dialog it posts Export. Export builds a trace, clicks the menu, records what it saw and
 * closes the window. The record comes back as the domain's "result" string, and the tests check it
 * and parse the exported file or clipboard text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Obvolin.Tracing;
using Obvolin.Tracing.BezierCurve;
using Obvolin.Tracing.ScatterSeries;
using Xunit;

namespace Obvolin.Tests
{
	/// <summary>
	/// Each test runs Obvolin.exe as the program in an application domain of its own, so it reads
	/// its own registry key (the one the installer writes the trial start to). A timer on the
	/// window's thread answers the dialogs as a user would and runs the job once the window idles.
	/// The picture is 200x100: X runs 0..1 over pixels 20..180, Y 0..1 over pixels 90..10.
	/// </summary>
	public class ExportTests
	{
		/// <summary>
		/// The trial start is kept here as the two values Sort1 and Sort2, under the company,
		/// program and version that the static constructor gives the installer.
		/// </summary>
		const string mc_strComponents = @"Software\Fernwick Labs\Obvolin\2.0\Components";

		/// <summary>
		/// Runs once before the first test of the class, so every program started here finds a
		/// trial start.
		/// </summary>
		static ExportTests()
		{
			// The trial starts with the install (the values are written once only)
			InstallContext Context = new InstallContext();
			Context.Parameters["CompanyRoot"] = "Fernwick Labs";
			Context.Parameters["AppRoot"] = "Obvolin";
			Context.Parameters["Version"] = "2.0";
			Auto_Update.AutoUpdateInstaller Installer = new Auto_Update.AutoUpdateInstaller();
			Installer.Context = Context;
			Installer.Install(new Hashtable());
		}

		/// <summary>Runs the program, exports through the menu and returns what was seen.</summary>
		static string RunExport(string strMenu, string strFilename, ExportInfo.EFormat Format, string strSubsample)
		{
			// The new domain uses the test output folder as its base, so it loads the same program
			// and test assemblies.
			string strDirectory = AppDomain.CurrentDomain.BaseDirectory;
			AppDomainSetup Setup = new AppDomainSetup();
			Setup.ApplicationBase = strDirectory;
			AppDomain Domain = AppDomain.CreateDomain("Obvolin", null, Setup);
			try
			{
				// Domain data carries the settings into the program's domain: the format goes over
				// as its name and is parsed back there, and a null subsample means no subsampling.
				Domain.SetData("menu", strMenu);
				Domain.SetData("file", strFilename);
				Domain.SetData("format", Format.ToString());
				Domain.SetData("subsample", strSubsample);
				// A thread of its own, so the window's messages and timers are not those of windows
				// that other tests made on this thread
				Thread Program = new Thread(delegate()
				{
					// StartDriver runs first so its timer belongs to this thread; ExecuteAssembly
					// then runs the program, whose message loop delivers the timer's ticks, and
					// returns once the program's entry point returns.
					Domain.DoCallBack(new CrossAppDomainDelegate(StartDriver));
					Domain.ExecuteAssembly(Path.Combine(strDirectory, "Obvolin.exe"));
				});
				// Windows Forms windows and the clipboard need a single-threaded apartment.
				Program.SetApartmentState(ApartmentState.STA);
				Program.Start();
				// Blocks until the program has exited.
				Program.Join();
				// Null when the program ended before Export stored its result.
				return (string)Domain.GetData("result");
			}
			finally
			{
				// Unloading in finally discards the domain even when the run failed.
				AppDomain.Unload(Domain);
			}
		}

		#region In the program's domain
		/// <summary>
		/// These statics belong to the program's domain, and each new domain starts with its own
		/// copies, so s_bStarted and s_Seen are fresh for every run.
		/// </summary>
		static System.Windows.Forms.Timer s_Timer;
		static bool s_bStarted;
		static int s_nDialogTicks, s_nIdleTicks;
		static StringBuilder s_Seen = new StringBuilder();

		static void StartDriver()
		{
			// A Windows Forms timer ticks every 50 ms on the thread that made it, even while a
			// modal dialog runs its own loop there, which is what lets it answer dialogs opened by
			// the menu click.
			s_Timer = new System.Windows.Forms.Timer();
			s_Timer.Interval = 50;
			s_Timer.Tick += new EventHandler(OnTick);
			s_Timer.Start();
		}

		static void OnTick(object sender, EventArgs e)
		{
			frmApp App = null;
			Form Dialog = null;
			// Each tick looks for the main window and a visible modal dialog; with several modal
			// dialogs open, the last one listed is answered.
			foreach (Form f in Application.OpenForms)
			{
				if (f is frmApp)
					App = (frmApp)f;
				else if (f.Modal && f.Visible)
					Dialog = f;
			}
			if (Dialog != null)
			{
				// The job starts only once the window idles with no dialog open (the reminder,
				// then on the program's third run the feedback prompt, show at start)
				s_nIdleTicks = 0;
				// A dialog is answered only on its sixth consecutive tick, about 300 ms after it
				// was seen, and each answer restarts the count.
				if (++s_nDialogTicks <= 5)
					return;
				s_nDialogTicks = 0;
				if (Dialog is DlgExportData)
				{
					// OK is pressed when it is enabled and Cancel otherwise, so an export whose
					// settings the dialog rejects still ends, and the record tells which happened.
					bool bOK = Dialog.Controls.Find("bttnOK", true)[0].Enabled;
					s_Seen.AppendFormat("DlgExportData:{0};", bOK ? "enabled" : "disabled");
					((Button)Dialog.Controls.Find(bOK ? "bttnOK" : "bttnCancel", true)[0]).PerformClick();
				}
				else if (Dialog is frmRemind)
				{
					// The reminder is recorded and dismissed with its continue button.
					s_Seen.Append("frmRemind;");
					((Button)Dialog.Controls.Find("bttnContinue", true)[0]).PerformClick();
				}
				else
					Dialog.Close();
			}
			else if (App != null && !s_bStarted && ++s_nIdleTicks > 5)
			{
				// Six idle ticks in a row, about 300 ms with no dialog, start the job, and
				// s_bStarted keeps it to a single start.
				s_bStarted = true;
				// BeginInvoke runs Export from the window's message loop instead of inside this
				// tick, so later ticks can still answer the dialogs Export opens.
				App.BeginInvoke(new MethodInvoker(delegate { Export(App); }));
			}
		}

		static void Export(frmApp App)
		{
			// Any exception becomes part of the result text, so a failing run shows up in the
			// test's assertion instead of being lost in the other domain.
			try
			{
				ExportThroughMenu(App);
			}
			catch (Exception ex)
			{
				s_Seen.Append(ex.ToString());
			}
			// The result is stored before the window closes, because closing ends the program and
			// RunExport reads it right after.
			AppDomain.CurrentDomain.SetData("result", s_Seen.ToString());
			// The flag is cleared so closing does not stop on the question about saving changes.
			App.SetDirty(false);
			App.Close();
		}

		static void ExportThroughMenu(frmApp App)
		{
			AppDomain Domain = AppDomain.CurrentDomain;
			// A blank 200x100 picture; the shapes below are given in its pixels and mapped by the
			// axes described in the class summary.
			App.NewTrace(new Bitmap(200, 100));
			Obvolin.Tracing.Axis.AxisManager Axes = ModalHelper.Field<Obvolin.Tracing.Axis.AxisManager>(App, "m_Axes");
			BezierCurveSeries Curve = (BezierCurveSeries)SeriesFactory.Create(SeriesFactory.Bezier, Axes);
			Curve.Name = "Curve";
			// The curve's nodes (20,90), (100,10) and (180,90) map to (0,0), (0.5,1) and (1,0);
			// for the middle node X is (100-20)/160 = 0.5 and Y is (90-10)/80 = 1.
			foreach (PointF pt in new PointF[] { new PointF(20, 90), new PointF(100, 10), new PointF(180, 90) })
				Curve.LastSegment.DataPoints.Add(new DataPoint(pt, new SymmetricalControlPoint()));
			ScatterSeries Dots = (ScatterSeries)SeriesFactory.Create(SeriesFactory.Scatter, Axes);
			Dots.Name = "Dots";
			// The dots (60,70) and (140,30) map to (0.25,0.25) and (0.75,0.75); for the first, X
			// is (60-20)/160 = 0.25 and Y is (90-70)/80 = 0.25.
			Dots.Add(new PointF(60, 70));
			Dots.Add(new PointF(140, 30));
			App.GetSeriesManager().Add(Curve);
			App.GetSeriesManager().Add(Dots);

			// The settings as the dialog finds them; the user only presses OK
			ExportInfo Info = ModalHelper.Field<ExportInfo>(App, "m_ExportInfo");
			// The window's own export settings are filled in, so its dialog opens showing them.
			Info.Filename = (string)Domain.GetData("file");
			Info.Format = (ExportInfo.EFormat)Enum.Parse(typeof(ExportInfo.EFormat), (string)Domain.GetData("format"));
			string strSubsample = (string)Domain.GetData("subsample");
			if (strSubsample != null)
			{
				// The subsample text is "from to count", separated by single spaces; the limits
				// are parsed in the invariant culture, and fewer than three parts throws
				// IndexOutOfRangeException.
				string[] astr = strSubsample.Split(' ');
				Info.DataToExport = ExportInfo.EDataToExport.Subsample;
				Info.StepType = ExportInfo.EStepType.Points;
				Info.SubsampleFrom = new MeldeNex.Form.EditControls.TextDouble(astr[0], double.Parse(astr[0], CultureInfo.InvariantCulture));
				Info.SubsampleTo = new MeldeNex.Form.EditControls.TextDouble(astr[1], double.Parse(astr[1], CultureInfo.InvariantCulture));
				Info.SubsamplePoints = int.Parse(astr[2]);
			}
			// The flag is cleared before the click, so the dirty flag recorded afterwards shows
			// only what the export did: the tests expect True after an accepted export and False
			// when it was cancelled or refused.
			App.SetDirty(false);

			s_Seen.Append("export;");
			ModalHelper.Field<MenuItem>(App, (string)Domain.GetData("menu")).PerformClick();

			s_Seen.AppendFormat("dirty={0};", App.IsDirty());
			// For a copy, the clipboard text follows the record after a newline, which is where
			// CopiesDataToClipboard splits it off.
			if ((string)Domain.GetData("menu") == "mnuEditCopyData")
				s_Seen.Append("\n" + Clipboard.GetText());
		}
		#endregion

		/// <summary>Series name to its rows of numbers.</summary>
		static Dictionary<string, List<PointF>> ReadDelimited(string strText, char cSeparator)
		{
			Dictionary<string, List<PointF>> Series = new Dictionary<string, List<PointF>>();
			// Rows stays null until the first name line, so a row that comes before any name
			// throws NullReferenceException.
			List<PointF> Rows = null;
			foreach (string strLine in strText.Replace("\r", "").Split('\n'))
			{
				// A line with exactly two fields is a row of the current series, and any other
				// non-empty line names a new series that becomes the current one; a repeated name
				// replaces the earlier list.
				string[] astr = strLine.Split(cSeparator);
				if (astr.Length == 2)
					Rows.Add(new PointF(float.Parse(astr[0], CultureInfo.InvariantCulture), float.Parse(astr[1], CultureInfo.InvariantCulture)));
				else if (strLine.Length > 0)
					Series[strLine] = Rows = new List<PointF>();
			}
			return Series;
		}

		static void AssertPoint(float fX, float fY, PointF pt)
		{
			// Both coordinates must lie within 1e-4 of the expected values.
			Assert.InRange(pt.X, fX - 1e-4f, fX + 1e-4f);
			Assert.InRange(pt.Y, fY - 1e-4f, fY + 1e-4f);
		}

		static void AssertAllData(Dictionary<string, List<PointF>> Series)
		{
			// The curve must start at (0,0), pass exactly through its middle node (0.5,1) at some
			// row, and end at (1,0); the number of rows in between is left open.
			List<PointF> Curve = Series["Curve"];
			AssertPoint(0f, 0f, Curve[0]);
			Assert.Contains(Curve, pt => Math.Abs(pt.X - 0.5f) < 1e-4f && Math.Abs(pt.Y - 1f) < 1e-4f);
			AssertPoint(1f, 0f, Curve[Curve.Count - 1]);
			Assert.Equal(2, Series["Dots"].Count);
			AssertPoint(0.25f, 0.25f, Series["Dots"][0]);
			AssertPoint(0.75f, 0.75f, Series["Dots"][1]);
		}

		static string TempFile(string strExtension)
		{
			return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + strExtension);
		}

		[Fact]
		public void ExportsCsvFile()
		{
			string strFile = TempFile(".csv");
			// A null subsample exports all the data.
			string strSeen = RunExport("mnuFileExport", strFile, ExportInfo.EFormat.CSV, null);
			// OK was enabled and pressed, and the export marked the trace changed.
			Assert.Contains("export;DlgExportData:enabled;dirty=True;", strSeen);
			AssertAllData(ReadDelimited(File.ReadAllText(strFile), ','));
			File.Delete(strFile);
		}

		[Fact]
		public void ExportsTabFileOfFiveSubsampledPointsBetweenLimits()
		{
			string strFile = TempFile(".txt");
			// From 0.2 to 0.8 in five points the step is (0.8-0.2)/4 = 0.15, which gives X values
			// of 0.2, 0.35, 0.5, 0.65 and 0.8.
			RunExport("mnuFileExport", strFile, ExportInfo.EFormat.Tab, "0.2 0.8 5");
			Dictionary<string, List<PointF>> Series = ReadDelimited(File.ReadAllText(strFile), '\t');
			File.Delete(strFile);
			// The tent rises from (0,0) to (0.5,1) and falls to (1,0)
			float[] afY = { 0.4f, 0.7f, 1f, 0.7f, 0.4f };
			Assert.Equal(5, Series["Curve"].Count);
			for (int n = 0; n < 5; n++)
				AssertPoint(0.2f + n * 0.15f, afY[n], Series["Curve"][n]);
			// Both dots lie inside 0.2..0.8 and are still exported.
			Assert.Equal(2, Series["Dots"].Count);
		}

		[Fact]
		public void ExportsXmlFile()
		{
			string strFile = TempFile(".xml");
			RunExport("mnuFileExport", strFile, ExportInfo.EFormat.XML, null);
			XmlDocument Document = new XmlDocument();
			Document.Load(strFile);
			File.Delete(strFile);
			Dictionary<string, List<PointF>> Series = new Dictionary<string, List<PointF>>();
			// The export root holds one series element per series, identified by its name
			// attribute, with the points inside segment elements; XmlConvert reads the numbers
			// independently of the culture.
			foreach (XmlElement xeSeries in Document.SelectNodes("obvolin-export/series"))
			{
				List<PointF> Rows = Series[xeSeries.GetAttribute("name")] = new List<PointF>();
				foreach (XmlElement xePoint in xeSeries.SelectNodes("segment/point"))
					Rows.Add(new PointF(XmlConvert.ToSingle(xePoint.GetAttribute("x")), XmlConvert.ToSingle(xePoint.GetAttribute("y"))));
			}
			AssertAllData(Series);
		}

		[Fact]
		public void CopiesDataToClipboard()
		{
			// With a null file name the data goes to the clipboard, which Export appends to the
			// record.
			string strSeen = RunExport("mnuEditCopyData", null, ExportInfo.EFormat.Tab, null);
			Assert.Contains("export;DlgExportData:enabled;dirty=True;", strSeen);
			// Everything after the first newline is the clipboard text.
			AssertAllData(ReadDelimited(strSeen.Substring(strSeen.IndexOf('\n') + 1), '\t'));
		}

		[Fact]
		public void DialogRefusesEmptyFilename()
		{
			// With an empty file name OK stays disabled, so the driver cancels and the trace stays
			// unchanged.
			string strSeen = RunExport("mnuFileExport", "", ExportInfo.EFormat.CSV, null);
			Assert.Contains("export;DlgExportData:disabled;dirty=False;", strSeen);
		}

		[Fact]
		public void ExportRefusedWhenTrialEnded()
		{
			string strFile = TempFile(".csv");
			using (RegistryKey Key = Registry.CurrentUser.OpenSubKey(mc_strComponents, true))
			{
				// The current values are kept so they can be restored afterwards, and later tests
				// see the real trial start again.
				object Sort1 = Key.GetValue("Sort1"), Sort2 = Key.GetValue("Sort2");
				// A start 40 days back is written as the high and low 32 bits of its tick count;
				// the low half may come out negative as an int, which still keeps its bits.
				long lStart = DateTime.Now.AddDays(-40).Ticks;
				Key.SetValue("Sort1", (int)(lStart >> 32));
				Key.SetValue("Sort2", (int)(lStart & 0xffffffff));
				Key.Flush();
				string strSeen;
				try
				{
					strSeen = RunExport("mnuFileExport", strFile, ExportInfo.EFormat.CSV, null);
				}
				finally
				{
					// Restored even if the run throws.
					Key.SetValue("Sort1", Sort1);
					Key.SetValue("Sort2", Sort2);
					Key.Flush();
				}
				// The reminder appears instead of the export dialog, nothing changes and no file
				// is written.
				Assert.Contains("export;frmRemind;dirty=False;", strSeen);
				Assert.False(File.Exists(strFile));
			}
		}
	}
}
