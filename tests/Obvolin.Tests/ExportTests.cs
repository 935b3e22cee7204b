using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using MeldeNex.Editor.Helpers;
using MeldeNex.Form.EditControls;
using Microsoft.Win32;
using Obvolin.Tracing;
using Obvolin.Tracing.Axis;
using Obvolin.Tracing.BezierCurve;
using Obvolin.Tracing.ScatterSeries;
using Xunit;

namespace Obvolin.Tests
{
	/// <summary>
	/// A window with a traced picture of 200x100: X runs 0..1 over pixels 20..180, Y 0..1 over
	/// pixels 90..10. A tent curve (0,0) (0.5,1) (1,0) and two dots (0.25,0.25) (0.75,0.75).
	/// </summary>
	public class ExportTests : IDisposable
	{
		const string mc_strApp = @"Software\Fernwick Labs\Obvolin\2.0";
		private frmApp m_App = new frmApp(new string[0]);
		private ExportInfo m_ExportInfo;

		public ExportTests()
		{
			// The trial starts with the install (the values are written once only)
			Auto_Update.AutoUpdateInstaller Installer = new Auto_Update.AutoUpdateInstaller();
			Installer.Context = new InstallContext();
			Installer.Context.Parameters["CompanyRoot"] = "Fernwick Labs";
			Installer.Context.Parameters["AppRoot"] = "Obvolin";
			Installer.Context.Parameters["Version"] = "2.0";
			Installer.Install(new Hashtable());

			m_App.NewTrace(new Bitmap(200, 100));
			AxisManager Axes = (AxisManager)Field("m_Axes");
			BezierCurveSeries Curve = (BezierCurveSeries)SeriesFactory.Create(SeriesFactory.Bezier, Axes);
			Curve.Name = "Curve";
			foreach (PointF pt in new PointF[] { new PointF(20, 90), new PointF(100, 10), new PointF(180, 90) })
				Curve.LastSegment.DataPoints.Add(new DataPoint(pt, new SymmetricalControlPoint()));
			ScatterSeries Dots = (ScatterSeries)SeriesFactory.Create(SeriesFactory.Scatter, Axes);
			Dots.Name = "Dots";
			Dots.Add(new PointF(60, 70));
			Dots.Add(new PointF(140, 30));
			m_App.GetSeriesManager().Add(Curve);
			m_App.GetSeriesManager().Add(Dots);
			m_ExportInfo = (ExportInfo)Field("m_ExportInfo");
			m_App.SetDirty(false);
		}

		public void Dispose()
		{
			m_App.SetDirty(false);
			m_App.Dispose();
		}

		private object Field(string strName)
		{
			return typeof(frmApp).GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_App);
		}

		/// <summary>
		/// Chooses the menu item as a user would: the reminder is continued, the export dialog
		/// confirmed as it stands when its OK button allows. Returns the dialogs seen.
		/// </summary>
		private string Export(string strMenu)
		{
			// A test host is not Obvolin.exe, so the window reads Mono's key rather than the
			// program's: the trial start comes from where the installer wrote it
			using (RegistryKey rkApp = Registry.CurrentUser.OpenSubKey(mc_strApp))
				frmRemind.while_ = ComponentManager.LoadSortOrder(rkApp);
			StringBuilder Seen = new StringBuilder();
			using (new Dialogs(delegate(Form f)
			{
				Button bttn = (Button)f.Controls.Find(f is frmRemind ? "bttnContinue" : "bttnOK", true)[0];
				Seen.AppendFormat("{0}{1};", f.GetType().Name, bttn.Enabled ? "" : ":disabled");
				if (!bttn.Enabled)
					bttn = (Button)f.Controls.Find("bttnCancel", true)[0];
				bttn.PerformClick();
				return true;
			}))
			{
				((MenuItem)Field(strMenu)).PerformClick();
			}
			return Seen.ToString() + "dirty=" + m_App.IsDirty();
		}

		/// <summary>Series name to its rows of numbers.</summary>
		static Dictionary<string, List<PointF>> ReadDelimited(string strText, char cSeparator)
		{
			Dictionary<string, List<PointF>> Series = new Dictionary<string, List<PointF>>();
			List<PointF> Rows = null;
			foreach (string strLine in strText.Replace("\r", "").Split('\n'))
			{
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
			Assert.InRange(pt.X, fX - 1e-4f, fX + 1e-4f);
			Assert.InRange(pt.Y, fY - 1e-4f, fY + 1e-4f);
		}

		static void AssertAllData(Dictionary<string, List<PointF>> Series)
		{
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
			m_ExportInfo.Filename = TempFile(".csv");
			m_ExportInfo.Format = ExportInfo.EFormat.CSV;
			Assert.Equal("DlgExportData;dirty=True", Export("mnuFileExport"));
			AssertAllData(ReadDelimited(File.ReadAllText(m_ExportInfo.Filename), ','));
			File.Delete(m_ExportInfo.Filename);
		}

		[Fact]
		public void ExportsTabFileOfFiveSubsampledPointsBetweenLimits()
		{
			m_ExportInfo.Filename = TempFile(".txt");
			m_ExportInfo.Format = ExportInfo.EFormat.Tab;
			m_ExportInfo.DataToExport = ExportInfo.EDataToExport.Subsample;
			m_ExportInfo.StepType = ExportInfo.EStepType.Points;
			m_ExportInfo.SubsampleFrom = new TextDouble("0.2", 0.2);
			m_ExportInfo.SubsampleTo = new TextDouble("0.8", 0.8);
			m_ExportInfo.SubsamplePoints = 5;
			Assert.Equal("DlgExportData;dirty=True", Export("mnuFileExport"));
			Dictionary<string, List<PointF>> Series = ReadDelimited(File.ReadAllText(m_ExportInfo.Filename), '\t');
			File.Delete(m_ExportInfo.Filename);
			// The tent rises from (0,0) to (0.5,1) and falls to (1,0)
			float[] afY = { 0.4f, 0.7f, 1f, 0.7f, 0.4f };
			Assert.Equal(5, Series["Curve"].Count);
			for (int n = 0; n < 5; n++)
				AssertPoint(0.2f + n * 0.15f, afY[n], Series["Curve"][n]);
			Assert.Equal(2, Series["Dots"].Count);
		}

		[Fact]
		public void ExportsXmlFile()
		{
			// The dialog offers no XML choice: it keeps the document's setting
			m_ExportInfo.Filename = TempFile(".xml");
			m_ExportInfo.Format = ExportInfo.EFormat.XML;
			Assert.Equal("DlgExportData;dirty=True", Export("mnuFileExport"));
			XmlDocument Document = new XmlDocument();
			Document.Load(m_ExportInfo.Filename);
			File.Delete(m_ExportInfo.Filename);
			Dictionary<string, List<PointF>> Series = new Dictionary<string, List<PointF>>();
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
			Clipboard.SetText("before");
			Assert.Equal("DlgExportData;dirty=True", Export("mnuEditCopyData"));
			AssertAllData(ReadDelimited(Clipboard.GetText(), '\t'));
		}

		[Fact]
		public void DialogRefusesEmptyFilename()
		{
			m_ExportInfo.Filename = "";
			Assert.Equal("DlgExportData:disabled;dirty=False", Export("mnuFileExport"));
		}

		[Fact]
		public void ExportRefusedWhenTrialEnded()
		{
			m_ExportInfo.Filename = TempFile(".csv");
			using (RegistryKey rkComponents = Registry.CurrentUser.OpenSubKey(mc_strApp + @"\Components", true))
			{
				object Sort1 = rkComponents.GetValue("Sort1"), Sort2 = rkComponents.GetValue("Sort2");
				long lStart = DateTime.Now.AddDays(-40).Ticks;
				rkComponents.SetValue("Sort1", (int)(lStart >> 32));
				rkComponents.SetValue("Sort2", (int)(lStart & 0xffffffff));
				try
				{
					Assert.Equal("frmRemind;dirty=False", Export("mnuFileExport"));
				}
				finally
				{
					rkComponents.SetValue("Sort1", Sort1);
					rkComponents.SetValue("Sort2", Sort2);
				}
			}
			Assert.False(File.Exists(m_ExportInfo.Filename));
		}
	}
}
