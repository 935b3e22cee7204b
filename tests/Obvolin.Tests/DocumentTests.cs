/*
 * Drives the main window in process through the whole life of a document: importing a picture,
 * saving a trace and reopening it from the recent-files list, failing to open damaged files, and
 * closing with unsaved changes. The constructor gives each test a fresh window and a fresh
 * temporary folder, and Dispose undoes both. Pictures come from MakePicture and are written to
 * disk by WritePicture. SaveDamagedTrace saves a real trace and then edits its text. Dialogs
 * scopes catch the message boxes a step raises: the assertions read what appeared from Shown and
 * Texts, and a scope given a callback answers the dialog through it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Obvolin.Tracing;
using Obvolin.Tracing.ScatterSeries;
using Xunit;

namespace Obvolin.Tests
{
	public class DocumentTests : IDisposable
	{
		/// <summary>
		/// One folder per test instance, named by a new GUID, so tests running side by side never
		/// share picture or document files.
		/// </summary>
		private string m_strFolder = Path.Combine(Path.GetTempPath(), "obvolin-doc-" + Guid.NewGuid().ToString("N"));
		private frmApp m_App;

		public DocumentTests()
		{
			Directory.CreateDirectory(m_strFolder);
			// Showing the window inside a Dialogs scope means any dialog raised while it first
			// appears is caught there instead of blocking the test.
			m_App = new frmApp(new string[0]);
			using (new Dialogs(null))
				m_App.Show();
		}

		public void Dispose()
		{
			// Closing a changed trace asks whether to save it (see
			// ChangesAreAskedAboutBeforeClosing), so the flag is cleared before the window is
			// disposed.
			m_App.SetDirty(false);
			m_App.Dispose();
			// The recursive delete removes the picture and every saved document along with the
			// folder.
			Directory.Delete(m_strFolder, true);
		}

		/// <summary>
		/// A 200x100 white picture crossed by a red line from pixel (20,90) to (180,10), the pixel
		/// range that the axes in ExportTests span.
		/// </summary>
		internal static Bitmap MakePicture()
		{
			Bitmap bmp = new Bitmap(200, 100);
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.Clear(Color.White);
				g.DrawLine(Pens.Red, 20, 90, 180, 10);
			}
			// Pixel (7,3) gets ARGB (255,1,2,3), a colour that neither the white fill nor the red
			// line contains, so finding it again after a save and reopen shows the picture came
			// back pixel for pixel.
			bmp.SetPixel(7, 3, Color.FromArgb(255, 1, 2, 3));
			return bmp;
		}

		private string WritePicture()
		{
			// The name is always the same inside this test's folder, so a second call overwrites
			// the first picture.
			string strFile = Path.Combine(m_strFolder, "graph.png");
			// PNG is lossless, and the marker pixel check in
			// SavedTraceReopensFromRecentFilesTheSame depends on that.
			using (Bitmap bmp = MakePicture())
				bmp.Save(strFile, ImageFormat.Png);
			return strFile;
		}

		private static Button FindButton(Form f, string strText)
		{
			// Ampersands are stripped so a mnemonic caption such as "&No" matches "No"; only
			// direct child buttons are searched, and First throws InvalidOperationException when
			// none has that caption.
			return f.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == strText);
		}

		/// <summary>
		/// A fresh import is an open document whose picture keeps its 200x100 size, whose axes
		/// already allow a scatter series (SeriesFactory refuses one without both axes), and whose
		/// undo history is empty.
		/// </summary>
		[Fact]
		public void ImportShowsThePictureWithAnXAndYAxis()
		{
			m_App.NewTrace(WritePicture());

			Assert.True(m_App.IsDocumentOpen);
			Assert.Equal(new Size(200, 100), m_App.m_Image.Size);
			Assert.NotNull(m_App.m_Metrics);
			Assert.NotNull(SeriesFactory.Create(SeriesFactory.Scatter, m_App.m_Axes));
			Assert.False(m_App.GetUndoManager().CanUndo());
		}

		[Fact]
		public void NewFromClipboardWithoutAPictureSaysSo()
		{
			// Mono's clipboard carries no pictures, so only this branch can run here
			Clipboard.SetText("no picture");

			// The report is matched by its text, and afterwards the window must still have no
			// document.
			using (Dialogs d = new Dialogs(null))
			{
				m_App.OnFileNewClipboard(null, EventArgs.Empty);
				Assert.Contains("The clipboard holds no picture.", d.Texts);
			}
			Assert.False(m_App.IsDocumentOpen);
		}

		[Fact]
		public void SavedTraceReopensFromRecentFilesTheSame()
		{
			m_App.NewTrace(WritePicture());
			// Points are given in picture pixels; the X axis's MaxPoint is moved as well, so the
			// round trip covers axis edits and not only series.
			ScatterSeries s = (ScatterSeries)SeriesFactory.Create(SeriesFactory.Scatter, m_App.m_Axes);
			s.Add(new PointF(50, 40));
			s.Add(new PointF(120, 60));
			m_App.GetSeriesManager().Add(s);
			m_App.m_Axes.CurrentX.MaxPoint = new PointF(170, 90);
			string strDocument = Path.Combine(m_strFolder, "trace.obv");
			// Saving clears the changed flag, which is also why the menu close that follows asks
			// nothing.
			m_App.SaveDocument(strDocument);
			Assert.False(m_App.IsDirty());

			m_App.mnuFileClose.PerformClick();
			Assert.False(m_App.IsDocumentOpen);
			// The newest recent entry is the document just saved.
			m_App.m_RecentFiles.OpenFile(m_App.m_RecentFiles.Cast<string>().First());

			Assert.True(m_App.IsDocumentOpen);
			// Compared as ARGB integers, pixel (7,3) must still hold the marker colour set in
			// MakePicture.
			Assert.Equal(Color.FromArgb(255, 1, 2, 3).ToArgb(), ((Bitmap)m_App.m_Image).GetPixel(7, 3).ToArgb());
			Assert.Equal(new PointF(170, 90), m_App.m_Axes.CurrentX.MaxPoint);
			Series Loaded = m_App.GetSeriesManager().Single();
			Assert.Equal(s.Name, Loaded.Name);
			Assert.Equal(new[] { new PointF(50, 40), new PointF(120, 60) }, ((ScatterSeries)Loaded).Points);
			// Reopening leaves the document at the head of the recent list.
			Assert.Equal(strDocument, m_App.m_RecentFiles.Cast<string>().First());
		}

		/// <summary>
		/// The file is well-formed XML, but its only axis has nothing beyond an id; opening must
		/// fail with one dialog, recorded as Open, and must not add the file to the recent list.
		/// </summary>
		[Fact]
		public void DamagedDocumentIsReportedAndLeavesTheStartPage()
		{
			string strDocument = Path.Combine(m_strFolder, "damaged.obv");
			File.WriteAllText(strDocument, "<obvolin-document><axes><axis type=\"Horizontal\"><id>x</id></axis></axes></obvolin-document>");

			using (Dialogs d = new Dialogs(null))
			{
				Assert.False(m_App.OpenDocument(strDocument));
				Assert.Equal(new[] { "Open" }, d.Shown);
			}
			Assert.False(m_App.IsDocumentOpen);
			Assert.DoesNotContain(strDocument, m_App.m_RecentFiles.Cast<string>());
		}

		/// <summary>A saved trace with one scatter point at (50, 40), its text changed by Damage.</summary>
		private string SaveDamagedTrace(Func<string, string> Damage)
		{
			m_App.NewTrace(WritePicture());
			ScatterSeries s = (ScatterSeries)SeriesFactory.Create(SeriesFactory.Scatter, m_App.m_Axes);
			s.Add(new PointF(50, 40));
			m_App.GetSeriesManager().Add(s);
			string strDocument = Path.Combine(m_strFolder, "damaged.obv");
			m_App.SaveDocument(strDocument);
			// The damage is a plain text replacement on the saved file, so it needs the exact
			// substring to be present; when it is absent the file stays intact and the test fails
			// on the opening instead.
			File.WriteAllText(strDocument, Damage(File.ReadAllText(strDocument)));
			return strDocument;
		}

		[Fact]
		public void NumberOutOfRangeIsReportedAndTheStartPageWorks()
		{
			// x="1e99" reads as a number but lies far beyond the largest float, about 3.4e38, so
			// the point's coordinate is out of range.
			string strDocument = SaveDamagedTrace(s => s.Replace("x=\"50\"", "x=\"1e99\""));

			using (Dialogs d = new Dialogs(null))
			{
				Assert.False(m_App.OpenDocument(strDocument));
				Assert.Equal(new[] { "Open" }, d.Shown);
			}
			Assert.False(m_App.IsDocumentOpen);
			AssertStartPageWorks();
		}

		[Fact]
		public void UnexpectedErrorGoesOnToTheHandlerAndLeavesAWorkingStartPage()
		{
			// A format name that is not known ends the opening with an ArgumentException that
			// reaches the caller instead of a report dialog, and the window must still drop back
			// to a working start page.
			string strDocument = SaveDamagedTrace(s => s.Replace("<format>Tab</format>", "<format>Foo</format>"));

			Assert.Throws<ArgumentException>(() => m_App.OpenDocument(strDocument));
			Assert.False(m_App.IsDocumentOpen);
			AssertStartPageWorks();
		}

		/// <summary>The start page is drawn, and its "From a file" link opens the import dialog.</summary>
		private void AssertStartPageWorks()
		{
			// Drawing the display runs the start page's painting, which must not fail after the
			// failed open.
			PictureBox pbDisplay = ModalHelper.Field<PictureBox>(m_App, "pbDisplay");
			using (Bitmap bmp = new Bitmap(pbDisplay.Width, pbDisplay.Height))
				pbDisplay.DrawToBitmap(bmp, pbDisplay.ClientRectangle);
			StartupPanel Panel = ModalHelper.Field<StartupPanel>(m_App, "m_StartupPanel");
			// Single throws unless exactly one link reads "From a file"; the click point is the
			// centre of its rectangle, truncated to whole pixels.
			RectangleF rcLink = ModalHelper.Field<ArrayList>(Panel, "m_alLinks").Cast<object>().Where(l => ModalHelper.Field<string>(l, "m_strText") == "From a file").Select(l => ModalHelper.Field<RectangleF>(l, "m_rcPosition")).Single();
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, (int)(rcLink.X + rcLink.Width / 2), (int)(rcLink.Y + rcLink.Height / 2), 0);
			using (Dialogs d = new Dialogs(null))
			{
				// The mouse-up goes straight to the window's handler with a null sender; a working
				// start page answers it with the import dialog.
				ModalHelper.Call(m_App, "OnDisplayMouseUp", null, e);
				Assert.Equal(new[] { "Import Graph Image" }, d.Shown);
			}
		}

		[Fact]
		public void ChangesAreAskedAboutBeforeClosing()
		{
			m_App.NewTrace(WritePicture());
			// A trace counts as changed from the moment it is imported, and the title shows this
			// with an asterisk before the program name.
			Assert.True(m_App.IsDirty());
			Assert.EndsWith("* - Obvolin", m_App.Text);

			// Cancel on the save question keeps the document open.
			using (Dialogs d = new Dialogs(f => { FindButton(f, "Cancel").PerformClick(); return true; }))
				m_App.mnuFileClose.PerformClick();
			Assert.True(m_App.IsDocumentOpen);

			// No discards the changes: the document closes and the title returns to the bare
			// program name.
			using (Dialogs d = new Dialogs(f => { FindButton(f, "No").PerformClick(); return true; }))
			{
				m_App.mnuFileClose.PerformClick();
				Assert.Contains("Save the changes to the current trace?", d.Texts);
			}
			Assert.False(m_App.IsDocumentOpen);
			Assert.Equal("Obvolin", m_App.Text);
		}
	}
}
