/*
 * Tests the View menu and display handlers of frmApp by reading its private fields through
 * reflection. Each test builds a form, loads a blank picture, then clicks menu items or calls
 * mouse and paint handlers directly. It checks the resulting ImageMetrics, scroll bars and detail
 * view, and counts coloured pixels in a rendered detail view. The last test checks that the Show
 * Extracted Data setting persists from one form to the next.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Obvolin;
using Obvolin.Tracing;
using Obvolin.Tracing.Axis;
using Obvolin.Tracing.BezierCurve;
using Xunit;

namespace Obvolin.Tests
{
	public class ViewTests
	{
		/// <summary>
		/// Fetches a non-public instance field by name and casts it to T. A renamed field fails
		/// with an exception, not an assertion.
		/// </summary>
		private static T Field<T>(frmApp App, string strName)
		{
			return (T)typeof(frmApp).GetField(strName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(App);
		}

		/// <summary>
		/// Passes no command-line arguments and starts a trace on a blank 1200 by 900 bitmap, so
		/// the metrics have a picture to fit and zoom.
		/// </summary>
		private static frmApp OpenPicture()
		{
			frmApp App = new frmApp(new string[0]);
			App.NewTrace(new Bitmap(1200, 900));
			return App;
		}

		private static void Click(frmApp App, string strItem)
		{
			// PerformClick runs the item's Click handler, the same path a user's menu choice
			// takes.
			Field<MenuItem>(App, strItem).PerformClick();
		}

		[Fact]
		public void ZoomInAndOutFromTheMenuHalveAndDoubleTheView()
		{
			frmApp App = OpenPicture();
			ImageMetrics Metrics = Field<ImageMetrics>(App, "m_Metrics");
			float fZoom = Metrics.CurrentZoom;
			Click(App, "mnuViewZoomIn");
			// The final argument compares to three decimal places. Zoom In must double the zoom
			// and Zoom Out must restore it, for example 0.5 to 1 and back.
			Assert.Equal(fZoom * 2, Metrics.CurrentZoom, 3);
			Click(App, "mnuViewZoomOut");
			Assert.Equal(fZoom, Metrics.CurrentZoom, 3);
		}

		[Fact]
		public void WheelZoomsInAboutTheCursor()
		{
			frmApp App = OpenPicture();
			ImageMetrics Metrics = Field<ImageMetrics>(App, "m_Metrics");
			float fZoom = Metrics.CurrentZoom;
			PointF ptUnder = Metrics.WindowToImage(300, 200);
			for (int nTurn = 0; nTurn < 2; nTurn++)
				App.OnDisplayMouseWheel(null, new MouseEventArgs(MouseButtons.None, 0, 300, 200, 120));
			Assert.Equal(fZoom * 4, Metrics.CurrentZoom, 3);
			PointF ptAfter = Metrics.WindowToImage(300, 200);
			// The picture point under the cursor at (300, 200) may drift by at most one picture
			// pixel.
			Assert.InRange(ptAfter.X - ptUnder.X, -1f, 1f);
			Assert.InRange(ptAfter.Y - ptUnder.Y, -1f, 1f);
		}

		[Fact]
		public void ActualSizeShowsOnePicturePixelPerScreenPixel()
		{
			frmApp App = OpenPicture();
			Click(App, "mnuViewActualSize");
			// At actual size, a 100 by 100 picture region spans 100 by 100 window pixels.
			SizeF szWindow = Field<ImageMetrics>(App, "m_Metrics").ImageToWindow(new SizeF(100, 100));
			Assert.Equal(100f, szWindow.Width, 3);
			Assert.Equal(100f, szWindow.Height, 3);
		}

		[Fact]
		public void ZoomAllShowsTheWholePictureAgain()
		{
			frmApp App = OpenPicture();
			ImageMetrics Metrics = Field<ImageMetrics>(App, "m_Metrics");
			// Zooms in first so that Zoom All has something to undo.
			App.OnDisplayMouseWheel(null, new MouseEventArgs(MouseButtons.None, 0, 50, 50, 120));
			Click(App, "mnuViewZoomAll");
			Assert.Equal(Metrics.CalculateLargestView(), Metrics.CurrentView);
		}

		[Fact]
		public void ScrollBarsFollowTheViewAndMoveIt()
		{
			frmApp App = OpenPicture();
			ImageMetrics Metrics = Field<ImageMetrics>(App, "m_Metrics");
			HScrollBar hsb = Field<HScrollBar>(App, "hsbDisplay");
			VScrollBar vsb = Field<VScrollBar>(App, "vsbDisplay");
			Click(App, "mnuViewZoomIn");
			Assert.Equal(Metrics.GetScrollHorzPosition(), hsb.Value);
			Assert.Equal(Metrics.GetScrollHorzPageRange(), hsb.LargeChange);
			Assert.Equal(Metrics.GetScrollVertMin(), vsb.Minimum);

			// Setting Value moves the view. The assertions expect the view's left and top edges to
			// equal the scroll values in picture units.
			hsb.Value = hsb.Minimum + 10;
			vsb.Value = vsb.Minimum + 20;
			Assert.Equal(hsb.Minimum + 10, Metrics.CurrentView.Left, 3);
			Assert.Equal(vsb.Minimum + 20, Metrics.CurrentView.Top, 3);
		}

		[Fact]
		public void DetailViewCentresOnTheCursorAtTheDetailZoom()
		{
			frmApp App = OpenPicture();
			ImageMetrics Metrics = Field<ImageMetrics>(App, "m_Metrics");
			App.OnDetailFollowCursor(null, new MouseEventArgs(MouseButtons.None, 0, 250, 220, 0));
			ImageMetrics Detail = Field<ImageMetrics>(App, "m_DetailMetrics");
			PointF ptCursor = Metrics.WindowToImage(250, 220);
			Assert.Equal(ptCursor.X, Detail.CenterOfView().X, 1);
			Assert.Equal(ptCursor.Y, Detail.CenterOfView().Y, 1);
			// DetailZoom is the number of window pixels per picture pixel, so one picture unit
			// must span DetailZoom pixels.
			Assert.Equal(Field<DisplayOptions>(App, "m_DisplayOptions").DetailZoom, Detail.ImageToWindow(new SizeF(1, 1)).Width, 2);
		}

		[Fact]
		public void ShowExtractedDataDrawsTheSamplesOfATracedCurve()
		{
			frmApp App = OpenPicture();
			DisplayOptions Options = Field<DisplayOptions>(App, "m_DisplayOptions");
			// Starts from off so that the first count must be zero and the click must turn the
			// setting on.
			Options.ShowExtractedData = false;
			BezierCurveSeries Curve = (BezierCurveSeries)SeriesFactory.Create(SeriesFactory.Bezier, Field<AxisManager>(App, "m_Axes"));
			Field<SeriesManager>(App, "m_Series").Add(Curve);
			SymmetricalControlPoint Handles = new SymmetricalControlPoint();
			Handles.Size = new SizeF(40, -60);
			Curve.LastSegment.DataPoints.Add(new DataPoint(new PointF(400, 500), Handles));
			Curve.LastSegment.DataPoints.Add(new DataPoint(new PointF(600, 300), new SymmetricalControlPoint(Handles)));
			// Centres the detail view on (500, 400), the midpoint of the two curve points, so the
			// curve falls inside it.
			Field<ImageMetrics>(App, "m_DetailMetrics").CenterOn(new PointF(500, 400));

			Assert.Equal(0, CountSampleColour(App));
			Click(App, "mnuViewShowExtractedData");
			Assert.True(Options.ShowExtractedData);
			Assert.True(Field<MenuItem>(App, "mnuViewShowExtractedData").Checked);
			Assert.True(CountSampleColour(App) > 0);
		}

		private static int CountSampleColour(frmApp App)
		{
			PictureBox pbDetail = Field<PictureBox>(App, "pbDetail");
			// Paints the detail box into an offscreen bitmap of its client size. It then counts
			// pixels that exactly match CornflowerBlue, which the test treats as the sample
			// colour.
			using (Bitmap bmp = new Bitmap(pbDetail.ClientSize.Width, pbDetail.ClientSize.Height))
			{
				using (Graphics g = Graphics.FromImage(bmp))
					App.OnDetailPaint(pbDetail, new PaintEventArgs(g, pbDetail.ClientRectangle));
				int nCount = 0;
				for (int nX = 0; nX < bmp.Width; nX++)
					for (int nY = 0; nY < bmp.Height; nY++)
						if (bmp.GetPixel(nX, nY).ToArgb() == Color.CornflowerBlue.ToArgb())
							nCount++;
				return nCount;
			}
		}

		[Fact]
		public void ShowExtractedDataSurvivesARestart()
		{
			frmApp App = new frmApp(new string[0]);
			bool bBefore = Field<DisplayOptions>(App, "m_DisplayOptions").ShowExtractedData;
			Click(App, "mnuViewShowExtractedData");
			using (new Dialogs(null))
				App.Show();
			// Shows and then closes the form so that its closing runs before a new form is built
			// to read the toggled setting.
			App.Close();
			frmApp Restarted = new frmApp(new string[0]);
			try
			{
				Assert.Equal(!bBefore, Field<DisplayOptions>(Restarted, "m_DisplayOptions").ShowExtractedData);
			}
			finally
			{
				// Toggles the setting back and closes the same way, so later tests start from the
				// original value.
				Click(Restarted, "mnuViewShowExtractedData");
				using (new Dialogs(null))
					Restarted.Show();
				Restarted.Close();
			}
		}
	}
}
