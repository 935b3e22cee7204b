/*
 * Unit tests of the series model without a window. Series are made through SeriesFactory on a
 * linear X and Y axis, written to XML and read back, and turned into graph values through the
 * axes. The constructor maps pixels to values by dividing X by 10 and taking Y as (100 - pixel y)
 * / 10, and every expected number below follows that mapping. SaveToString and Load form the round
 * trip, and a round trip is judged by saving the loaded series again and comparing the text.
 * Further tests cover subsampling, control-point export, node insertion and removal with undo
 * hints, moving a series, and the point edit dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using Obvolin;
using Obvolin.Exceptions;
using Obvolin.Tracing;
using Obvolin.Tracing.Axis;
using Obvolin.Tracing.BezierCurve;
using Obvolin.Tracing.ScatterSeries;
using Xunit;

namespace Obvolin.Tests
{
	/// <summary>
	/// The series model (issue 3): made through SeriesFactory on an X and a Y axis, saved and read
	/// back, and the graph values read through the axes.
	/// </summary>
	[Collection("Series window")]
	public class SeriesTests
	{
		/// <summary>
		/// Each test gets a new instance and so a fresh manager, which means a test that changes an
		/// axis, such as the log-scale one, cannot affect the others.
		/// </summary>
		private AxisManager m_Axes;

		/// <summary>
		/// X runs 0..10 along the image from (0,100) to (100,100), Y 0..10 from (0,100) up to (0,0).
		/// </summary>
		public SeriesTests()
		{
			m_Axes = new AxisManager(new UIObjectManager());
			Axis X = new Axis(Axis.EAxis.Horizontal, new PointF(0, 100), new PointF(100, 100));
			Axis Y = new Axis(Axis.EAxis.Vertical, new PointF(0, 100), new PointF(0, 0));
			// Both axes run from 0 to 10, set through values that carry their text as well as
			// their number.
			foreach (Axis ax in new Axis[] { X, Y })
			{
				ax.MinValue = new MeldeNex.Form.EditControls.TextDouble("0", 0);
				ax.MaxValue = new MeldeNex.Form.EditControls.TextDouble("10", 10);
				m_Axes.AddAxis(ax);
			}
			m_Axes.CurrentX = X;
			m_Axes.CurrentY = Y;
		}

		/// <summary>
		/// A straight Bezier segment from graph (1,1) to (9,9).
		/// </summary>
		private BezierCurveSeries StraightCurve()
		{
			BezierCurveSeries s = (BezierCurveSeries)SeriesFactory.Create(SeriesFactory.Bezier, m_Axes);
			s.LastSegment.DataPoints.Add(new DataPoint(new PointF(10, 90), new SymmetricalControlPoint()));
			s.LastSegment.DataPoints.Add(new DataPoint(new PointF(90, 10), new SymmetricalControlPoint()));
			return s;
		}

		private static string SaveToString(Series s)
		{
			StringWriter sw = new StringWriter();
			// The writer must be flushed before the text is read, or its tail may still be
			// buffered.
			XmlTextWriter xmlDoc = new XmlTextWriter(sw);
			s.Save(xmlDoc, "saved");
			xmlDoc.Flush();
			return sw.ToString();
		}

		private Series Load(string strXml)
		{
			XmlDocument xd = new XmlDocument();
			xd.LoadXml(strXml);
			// The series type is chosen from the node, and its axes are looked up in m_Axes.
			return SeriesFactory.Create(xd.DocumentElement, m_Axes);
		}

		[Fact]
		public void BezierSeriesSavesAndReadsBackEqual()
		{
			BezierCurveSeries s = StraightCurve();
			s.LastSegment.DataPoints.Add(new DataPoint(new PointF(95, 5), new CuspControlPoint(new SymmetricalControlPoint())));
			// Moves the following handle of the middle node, so the round trip covers a handle off
			// its node, next to a cusp node.
			s.LastSegment.DataPoints[1].SetPoint(DataPoint.EPoint.FollowingControl, new PointF(93.5f, 4.25f));
			// The angle brackets in the name check that it is escaped on saving and read back
			// unchanged.
			s.Name = "Rate <1>";
			s.Colour = Color.FromArgb(255, 17, 34, 51);
			s.Visibility = Series.EVisibility.Transparent;
			s.Export = false;

			string strSaved = SaveToString(s);
			Series Loaded = Load(strSaved);

			Assert.IsType<BezierCurveSeries>(Loaded);
			// Saving the loaded series again must give the same text, which covers every saved
			// field at once.
			Assert.Equal(strSaved, SaveToString(Loaded));
			Assert.Equal("Rate <1>", Loaded.ToString());
			Assert.Equal(s.Colour.ToArgb(), Loaded.Colour.ToArgb());
			// The loaded series refers to the very same Y axis object, found in m_Axes.
			Assert.Same(m_Axes.CurrentY, Loaded.SecondaryAxis);
			Assert.Equal(s.GetGraphData(), Loaded.GetGraphData());
		}

		[Fact]
		public void ScatterSeriesSavesAndReadsBackEqual()
		{
			ScatterSeries s = (ScatterSeries)SeriesFactory.Create(SeriesFactory.Scatter, m_Axes);
			s.Add(new PointF(20, 80));
			s.Add(new PointF(50.5f, 30.25f));
			s.Visibility = Series.EVisibility.Hidden;

			string strSaved = SaveToString(s);
			Series Loaded = Load(strSaved);

			Assert.IsType<ScatterSeries>(Loaded);
			Assert.Equal(strSaved, SaveToString(Loaded));
			// (20,80) becomes (2,2); (50.5,30.25) becomes X 50.5/10 = 5.05 and Y (100-30.25)/10 =
			// 6.975.
			Assert.Equal(new PointF[] { new PointF(2, 2), new PointF(5.05f, 6.975f) }, Loaded.GetGraphData());
		}

		[Fact]
		public void NewSeriesNeedBothAxes()
		{
			AxisManager Axes = new AxisManager(new UIObjectManager());
			// With no axes at all the factory refuses; with only an X axis, the message names the
			// missing y-axis.
			Assert.Throws<ApplicationException>(() => SeriesFactory.Create(SeriesFactory.Bezier, Axes));
			Axes.AddAxis(new Axis(Axis.EAxis.Horizontal, new PointF(0, 100), new PointF(100, 100)));
			ApplicationException ex = Assert.Throws<ApplicationException>(() => SeriesFactory.Create(SeriesFactory.Scatter, Axes));
			Assert.Contains("y-axis", ex.Message);
		}

		[Fact]
		public void DocumentNodeWithoutTypeIdIsABezierCurve()
		{
			// Without its type id, the node is still read by the factory as a Bezier curve with
			// both nodes.
			string strSaved = SaveToString(StraightCurve()).Replace("<type-id>BezierCurve</type-id>", string.Empty);
			Series Loaded = Load(strSaved);
			Assert.IsType<BezierCurveSeries>(Loaded);
			Assert.Equal(2, ((BezierCurveSeries)Loaded).LastSegment.DataPoints.Count);
		}

		[Fact]
		public void DocumentNodeWithWrongTypeIdIsRefused()
		{
			string strSaved = SaveToString(StraightCurve());
			// An unknown type name is refused, but the case of a known one is ignored.
			Assert.Throws<DocumentParseException>(() => Load(strSaved.Replace(">BezierCurve<", ">Spline<")));
			// A type id in other case still loads, and saves under the factory's name
			Series Loaded = Load(strSaved.Replace(">BezierCurve<", ">beziercurve<"));
			Assert.Equal(SeriesFactory.Bezier, Loaded.TypeId);
			// Each series' own constructor checks the type too
			XmlDocument xd = new XmlDocument();
			xd.LoadXml(strSaved.Replace(">BezierCurve<", ">Scatter<"));
			// Constructed directly, a Bezier series refuses a node whose type id says Scatter.
			Assert.Throws<DocumentParseException>(() => new BezierCurveSeries(xd.DocumentElement, m_Axes));
		}

		[Fact]
		public void DocumentNodeWithUnknownAxisIsRefused()
		{
			string strSaved = SaveToString(StraightCurve());
			// The primary axis id is replaced by 999, which no axis in m_Axes has.
			Assert.Throws<DocumentParseException>(() => Load(strSaved.Replace("<primary-axis>" + m_Axes.CurrentX.Id, "<primary-axis>999")));
		}

		[Fact]
		public void StraightSegmentOnLinearAxesGivesValuesOnTheLine()
		{
			PointF[] aptData = StraightCurve().GetGraphData();
			// The ends map exactly: pixel (10,90) to (1,1) and pixel (90,10) to (9,9).
			Assert.Equal(new PointF(1, 1), aptData[0]);
			Assert.Equal(new PointF(9, 9), aptData[aptData.Length - 1]);
			// Between them, every value lies on y = x to three decimals.
			foreach (PointF pt in aptData)
				Assert.Equal(pt.X, pt.Y, 3);
		}

		/// <summary>
		/// Fills in both the step size and the point count, and StepType decides which of them
		/// counts; the text comes from ToString in the current culture.
		/// </summary>
		private static ExportInfo Subsample(double dFrom, double dTo, ExportInfo.EStepType StepType, double dStep, int nPoints)
		{
			ExportInfo ei = new ExportInfo();
			ei.DataToExport = ExportInfo.EDataToExport.Subsample;
			ei.SubsampleFrom = new MeldeNex.Form.EditControls.TextDouble(dFrom.ToString(), dFrom);
			ei.SubsampleTo = new MeldeNex.Form.EditControls.TextDouble(dTo.ToString(), dTo);
			ei.StepType = StepType;
			ei.SubsampleStepSize = new MeldeNex.Form.EditControls.TextDouble(dStep.ToString(), dStep);
			ei.SubsamplePoints = nPoints;
			return ei;
		}

		[Fact]
		public void SubsampleStepsAndPointsBetweenLimitsWithoutExtrapolating()
		{
			BezierCurveSeries s = StraightCurve();
			// Four points from 2 to 8 lie 2 apart: 2, 4, 6, 8. The single list belongs to the one
			// segment.
			List<PointF[]> Points = s.GetGraphData(Subsample(2, 8, ExportInfo.EStepType.Points, 0, 4));
			Assert.Single(Points);
			Assert.Equal(new float[] { 2, 4, 6, 8 }, Array.ConvertAll(Points[0], pt => pt.X));
			foreach (PointF pt in Points[0])
				Assert.Equal(pt.X, pt.Y, 3);

			// 0, 2.5, 5, 7.5, 10: the ends lie beyond the curve's 1..9 and are left out
			PointF[] aptSteps = s.GetGraphData(Subsample(0, 10, ExportInfo.EStepType.Steps, 2.5, 0))[0];
			Assert.Equal(new float[] { 2.5f, 5, 7.5f }, Array.ConvertAll(aptSteps, pt => pt.X));
		}

		[Fact]
		public void SubsampleOnALogAxisTakesTheClosestSample()
		{
			BezierCurveSeries s = StraightCurve();
			s.SecondaryAxis.MinValue = new MeldeNex.Form.EditControls.TextDouble("1", 1);
			s.SecondaryAxis.MaxValue = new MeldeNex.Form.EditControls.TextDouble("100", 100);
			// On a log axis from 1 to 100, the straight pixel line is no longer straight in
			// values.
			s.SecondaryAxis.Scale = AxisProperties.EScale.Log10;
			// The curve's own samples on the log axis, kept for comparison.
			List<float> Samples = new List<float>(Array.ConvertAll(s.GetGraphData(), pt => pt.Y));

			// Five points from 1.5 to 8.5, and each Y must equal one of the curve's own samples
			// exactly, so the subsample takes the nearest sample instead of interpolating.
			PointF[] aptSubsample = s.GetGraphData(Subsample(1.5, 8.5, ExportInfo.EStepType.Points, 0, 5))[0];
			Assert.Equal(5, aptSubsample.Length);
			foreach (PointF pt in aptSubsample)
				Assert.Contains(pt.Y, Samples);
		}

		[Fact]
		public void ControlPointExportGivesEachNodeWithItsHandles()
		{
			BezierCurveSeries s = StraightCurve();
			// Pixel (20,90) is graph (2,1).
			s.LastSegment.DataPoints[0].SetPoint(DataPoint.EPoint.FollowingControl, new PointF(20, 90));
			ExportInfo ei = new ExportInfo();
			ei.DataToExport = ExportInfo.EDataToExport.BezierControlPoints;
			PointF[] aptControls = s.GetGraphData(ei)[0];
			// Each node gives three points: its preceding handle, the node itself and its
			// following handle. Node 0's preceding handle mirrors the moved one to pixel (0,90),
			// graph (0,1), while node 1 has both handles on itself at (9,9).
			Assert.Equal(new PointF[] { new PointF(0, 1), new PointF(1, 1), new PointF(2, 1), new PointF(9, 9), new PointF(9, 9), new PointF(9, 9) }, aptControls);
		}

		[Fact]
		public void InsertRemoveAndRestoreANode()
		{
			BezierCurveSeries s = StraightCurve();
			DataPoint First = s.LastSegment.DataPoints[0];
			NodeUndoHint Hint = null;
			// Pixel (52,48) lies close to the line from (10,90) to (90,10), where x + y = 100.
			DataPoint NewNode = s.InsertNode(new PointF(52, 48), ref Hint);

			// The new node goes between the two ends, at position 1, and lies on the line (X
			// equals 100 minus Y); the first node's following handle is left on the node itself.
			Assert.Equal(1, Hint.Position);
			Assert.Same(NewNode, s.LastSegment.DataPoints[1]);
			Assert.Equal(NewNode.Data.X, 100 - NewNode.Data.Y, 3);
			Assert.Equal(First.Data, First.GetPoint(DataPoint.EPoint.FollowingControl));

			// The hint holds both the node and its position, so restoring puts the same object
			// back at position 1.
			s.RemoveNode(Hint);
			Assert.Equal(2, s.LastSegment.DataPoints.Count);
			s.RestoreNode(Hint);
			Assert.Same(NewNode, s.LastSegment.DataPoints[1]);

			NodeUndoHint RemoveHint = null;
			// Removing the first node records position 0; removing a node that is no longer in the
			// series leaves the hint null.
			s.RemoveNode(First, ref RemoveHint);
			Assert.Equal(0, RemoveHint.Position);
			NodeUndoHint Missing = null;
			s.RemoveNode(First, ref Missing);
			Assert.Null(Missing);
		}

		[Fact]
		public void NothingToInsertIntoWithoutACurve()
		{
			BezierCurveSeries s = (BezierCurveSeries)SeriesFactory.Create(SeriesFactory.Bezier, m_Axes);
			// With no nodes the bounds are empty; one node gives bounds that contain it, but with
			// no curve to split, no node is inserted and no hint is made.
			Assert.True(s.ControlPointBounds.IsEmpty);
			s.LastSegment.DataPoints.Add(new DataPoint(new PointF(10, 90), new SymmetricalControlPoint()));
			Assert.True(s.ControlPointBounds.Contains(new PointF(10, 90)));
			NodeUndoHint Hint = null;
			Assert.Null(s.InsertNode(new PointF(10, 90), ref Hint));
			Assert.Null(Hint);
		}

		[Fact]
		public void OffsetMovesTheWholeSeriesAndItsBounds()
		{
			BezierCurveSeries s = StraightCurve();
			RectangleF rcBefore = s.ControlPointBounds;
			// Node 0 moves from (10,90) to (15,85), and the bounds move by the same amount.
			s.Offset(new SizeF(5, -5));
			Assert.Equal(new PointF(15, 85), s.LastSegment.DataPoints[0].Data);
			Assert.Equal(new PointF(rcBefore.X + 5, rcBefore.Y - 5), s.ControlPointBounds.Location);
		}

		[Fact]
		public void EditPointDialogReturnsThePositionOfTheValuesEntered()
		{
			BezierCurveSeries s = StraightCurve();
			// Opened at pixel (10,90), the dialog shows the value 1 for X.
			using (dlgEditPoint dlg = new dlgEditPoint(s, new PointF(10, 90)))
			{
				string strShownX = null;
				using (new Dialogs(delegate(Form f)
				{
					// The text boxes are taken in control order, the first for X and the second
					// for Y.
					List<TextBox> Boxes = new List<TextBox>();
					foreach (Control c in f.Controls)
						if (c is TextBox)
							Boxes.Add((TextBox)c);
					strShownX = Boxes[0].Text;
					Boxes[0].Text = 2.5.ToString();
					Boxes[1].Text = 7.ToString();
					f.AcceptButton.PerformClick();
					return true;
				}))
					Assert.Equal(DialogResult.OK, dlg.ShowDialog());
				Assert.Equal(1.0, double.Parse(strShownX), 3);
				// The entered X of 2.5 becomes pixel 25, and the entered Y of 7 becomes pixel 100
				// - 70 = 30.
				Assert.Equal(25f, dlg.Position.X, 3);
				Assert.Equal(30f, dlg.Position.Y, 3);
			}
		}
	}
}
