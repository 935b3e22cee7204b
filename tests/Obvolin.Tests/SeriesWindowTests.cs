/*
 * Drives the main window's series and node editing through the same private handlers and menu
 * items a user would reach, then checks each change and its undo and redo. Every test gets a new
 * window with a blank 400x300 trace. The mouse helpers map image points to window points through
 * the window's metrics and call the private OnDisplay handlers by reflection, so no real input is
 * needed. Context-menu picks are scheduled on a background thread before the right-click that
 * opens the menu, and Dialogs scopes catch or answer message boxes. Undo and Redo refresh the
 * graph and the property controls so that assertions on those controls see the restored state.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using Obvolin;
using Obvolin.Tracing;
using Obvolin.Tracing.Axis;
using Obvolin.Tracing.BezierCurve;
using Obvolin.Tracing.ScatterSeries;
using Xunit;

namespace Obvolin.Tests
{
	/// <summary>
	/// Reaches into the window and its behaviours, and picks from a context menu while it shows
	/// (Mono's menu loop runs no timers, so Dialogs cannot answer it).
	/// </summary>
	internal static class ModalHelper
	{
		/// <summary>
		/// Once the calling thread pumps messages in the menu's loop, closes the menu and clicks
		/// the item, as a user's pick does.
		/// </summary>
		internal static void PickWhenShown(ContextMenu Menu, MenuItem Item)
		{
			// The control is created on the calling thread and its Handle is forced into
			// existence, because Invoke from the picker thread needs a created handle to marshal
			// back to this thread.
			Control Marshal = new Control();
			IntPtr hWnd = Marshal.Handle;
			Thread Picker = new Thread(delegate()
			{
				// The caller must call this before the step that shows the menu, since showing
				// blocks in the menu loop; the 100 ms pause lets that loop start.
				Thread.Sleep(100);
				Marshal.Invoke((MethodInvoker)delegate
				{
					// Hide is private and is reached by reflection; the menu is closed before the
					// click, as with a user's pick.
					Call(Menu, "Hide");
					Item.PerformClick();
				});
			});
			// As a background thread, a picker that is still waiting when the test ends does not
			// keep the process alive.
			Picker.IsBackground = true;
			Picker.Start();
		}

		/// <summary>
		/// GetField returns null when the runtime type declares no such private instance field
		/// (fields private to a base class are not found), and the call then throws
		/// NullReferenceException.
		/// </summary>
		internal static T Field<T>(object o, string strName)
		{
			return (T)o.GetType().GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		/// <summary>
		/// Throws NullReferenceException for a missing method and AmbiguousMatchException for
		/// overloads; exceptions thrown by the method arrive wrapped in TargetInvocationException.
		/// </summary>
		internal static object Call(object o, string strName, params object[] aArgs)
		{
			return o.GetType().GetMethod(strName, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, aArgs);
		}
	}

	/// <summary>
	/// The series and node jobs of the main window (issue 6), on a new trace of a 400x300 picture
	/// with an X axis 0..1 from image (40,270) to (360,270) and a Y axis 0..1 up to (40,30).
	/// </summary>
	/// <summary>
	/// The series tests show forms and run modal loops, so they run alone.
	/// </summary>
	[CollectionDefinition("Series window", DisableParallelization = true)]
	public class SeriesWindowCollection
	{
	}

	/// <summary>
	/// Because the collection disables parallelization, these tests never run at the same time as
	/// other tests.
	/// </summary>
	[Collection("Series window")]
	public class SeriesWindowTests : IDisposable
	{
		/// <summary>
		/// Four nodes from left to right, rising as image Y falls; each one is dragged by
		/// s_szHandle, so its handle ends up 10 to the right and 6 up.
		/// </summary>
		private static readonly PointF[] s_aptNodes = new PointF[] { new PointF(60, 240), new PointF(140, 180), new PointF(220, 150), new PointF(300, 90) };
		private static readonly SizeF s_szHandle = new SizeF(10, -6);

		private frmApp m_App;

		public SeriesWindowTests()
		{
			m_App = new frmApp(new string[0]);
			using (new Dialogs(null))
				m_App.Show();
			m_App.NewTrace(new Bitmap(400, 300));
			// Pending messages are pumped so the window is laid out before the first step.
			Application.DoEvents();
		}

		public void Dispose()
		{
			// The trace is marked clean before Close, so closing does not stop on unsaved changes.
			m_App.SetDirty(false);
			m_App.Close();
			m_App.Dispose();
		}

		private T Field<T>(string strName)
		{
			return ModalHelper.Field<T>(m_App, strName);
		}

		private SeriesManager SeriesList
		{
			get { return m_App.GetSeriesManager(); }
		}

		/// <summary>
		/// Clicks the menu item held in the named private field, which runs its Click handler as a
		/// pick from the menu bar would.
		/// </summary>
		private void Menu(string strItem)
		{
			Field<MenuItem>(strItem).PerformClick();
		}

		private void Undo()
		{
			// Undoes one step only; the refresh calls that follow are what bring the list, name
			// box and combo boxes in line with the restored state.
			m_App.GetUndoManager().Undo(1);
			m_App.RefreshGraph();
			m_App.UpdateSeriesProperties();
		}

		private void Redo()
		{
			m_App.GetUndoManager().Redo(1);
			m_App.RefreshGraph();
			m_App.UpdateSeriesProperties();
		}

		private void Mouse(string strHandler, MouseButtons Button, PointF ptImage)
		{
			// Maps the image point to window pixels and rounds it, since MouseEventArgs takes
			// integers; the handler receives a null sender.
			PointF ptWindow = Field<ImageMetrics>("m_Metrics").ImageToWindow(ptImage);
			ModalHelper.Call(m_App, strHandler, null, new MouseEventArgs(Button, 1, (int)Math.Round(ptWindow.X), (int)Math.Round(ptWindow.Y), 0));
		}

		/// <summary>
		/// Press, one move and release: the handlers see only the end point, and a drag to the same
		/// point serves as a plain click.
		/// </summary>
		private void Drag(PointF ptFrom, PointF ptTo)
		{
			Mouse("OnDisplayMouseDown", MouseButtons.Left, ptFrom);
			Mouse("OnDisplayMouseMove", MouseButtons.Left, ptTo);
			Mouse("OnDisplayMouseUp", MouseButtons.Left, ptTo);
		}

		private static void AssertNear(PointF ptExpected, PointF ptActual)
		{
			// Compares to three decimal places, since moved positions come out of floating-point
			// arithmetic.
			Assert.Equal(ptExpected.X, ptActual.X, 3);
			Assert.Equal(ptExpected.Y, ptActual.Y, 3);
		}

		private void Click(PointF pt)
		{
			Drag(pt, pt);
		}

		private void RightClick(PointF pt)
		{
			Mouse("OnDisplayMouseDown", MouseButtons.Right, pt);
			Mouse("OnDisplayMouseUp", MouseButtons.Right, pt);
		}

		/// <summary>
		/// A new Bezier curve of four nodes, each appended with its handle drawn out.
		/// </summary>
		private BezierCurveSeries TraceCurve()
		{
			// The window stays in Add mode, so each drag appends a node at the press point and
			// pulls its following handle to the release point.
			Menu("mnuSeriesNewBezier");
			foreach (PointF pt in s_aptNodes)
				Drag(pt, pt + s_szHandle);
			// A new series is selected on creation, so the list's selection is the series just
			// traced.
			return (BezierCurveSeries)Field<ListBox>("lstSeries").SelectedItem;
		}

		private ScatterSeries AddScatter(params PointF[] aptPoints)
		{
			Menu("mnuSeriesNewScatter");
			foreach (PointF pt in aptPoints)
				Click(pt);
			return (ScatterSeries)Field<ListBox>("lstSeries").SelectedItem;
		}

		[Fact]
		public void NewBezierCurveIsSelectedInAddModeAndUndoes()
		{
			Menu("mnuSeriesNewBezier");
			Series s = Field<ListBox>("lstSeries").SelectedItem as BezierCurveSeries;
			Assert.NotNull(s);
			Assert.Equal(Series.ESelection.Selected, s.Selection);
			Assert.Equal(EMode.Add, m_App.QueryMode());
			Assert.True(Field<MenuItem>("mnuEditModeAdd").Checked);
			// Undoing the creation removes the series and also returns the window to Edit mode.
			Undo();
			Assert.Equal(0, SeriesList.Count);
			Assert.Equal(EMode.Edit, m_App.QueryMode());
			Redo();
			// Redo puts back the same instance, not a copy.
			Assert.Same(s, Field<ListBox>("lstSeries").SelectedItem);
		}

		[Fact]
		public void NewSeriesWithoutAYAxisTellsTheUser()
		{
			AxisManager Axes = Field<AxisManager>("m_Axes");
			// With no Y axis left, New Series refuses to create a series and shows a message
			// instead.
			Axes.RemoveAxis(Axes.CurrentY);
			using (Dialogs Answers = new Dialogs(null))
			{
				Menu("mnuSeriesNewScatter");
				Assert.Equal(new string[] { "New Series" }, Answers.Shown);
				Assert.Contains("No Y axis available. Please create a y-axis", Answers.Texts);
			}
			Assert.Equal(0, SeriesList.Count);
		}

		[Fact]
		public void TraceABezierCurveNodeByNode()
		{
			BezierCurveSeries s = TraceCurve();
			Assert.Equal(4, s.LastSegment.DataPoints.Count);
			// The last handle is (300,90) + (10,-6) = (310,84).
			Assert.Equal(s_aptNodes[3] + s_szHandle, s.LastSegment.DataPoints[3].GetPoint(DataPoint.EPoint.FollowingControl));
			Undo();
			// Each appended node is its own undo step, so one Undo drops only the fourth node.
			Assert.Equal(3, s.LastSegment.DataPoints.Count);
			Redo();
			Assert.Equal(s_aptNodes[3], s.LastSegment.DataPoints[3].Data);
		}

		[Fact]
		public void InsertANodeOnTheCurve()
		{
			BezierCurveSeries s = TraceCurve();
			// The middle of the piece between the second and third nodes, with their handles
			PointF ptMiddle = new PointF(180, 165);
			// Still in Add mode after TraceCurve, a click on the curve inserts a node, at index 2,
			// rather than appending one.
			Click(ptMiddle);
			Assert.Equal(5, s.LastSegment.DataPoints.Count);
			DataPoint Inserted = s.LastSegment.DataPoints[2];
			// Only X is checked, within 2 pixels of the click.
			Assert.InRange(Inserted.Data.X, ptMiddle.X - 2, ptMiddle.X + 2);
			Undo();
			Assert.Equal(4, s.LastSegment.DataPoints.Count);
			Redo();
			Assert.Same(Inserted, s.LastSegment.DataPoints[2]);
		}

		[Fact]
		public void DragANodeInEditMode()
		{
			BezierCurveSeries s = TraceCurve();
			Menu("mnuEditModeEdit");
			// Node (220,150) is dragged straight up by 30.
			Drag(s_aptNodes[2], new PointF(220, 120));
			Assert.Equal(new PointF(220, 120), s.LastSegment.DataPoints[2].Data);
			Undo();
			Assert.Equal(s_aptNodes[2], s.LastSegment.DataPoints[2].Data);
			Redo();
			Assert.Equal(new PointF(220, 120), s.LastSegment.DataPoints[2].Data);
		}

		[Fact]
		public void MoveTheWholeSeriesByItsCurve()
		{
			BezierCurveSeries s = TraceCurve();
			Menu("mnuEditModeEdit");
			DataPoint First = s.LastSegment.DataPoints[0];
			// The middle of the piece between the first and second nodes, away from nodes and handles
			PointF ptHalf = new PointF(100, 210);
			// Grabbing the curve away from nodes and handles moves every node by (20,10): node 0
			// goes from (60,240) to (80,250), and node 3 from (300,90) to (320,100).
			Drag(ptHalf, ptHalf + new SizeF(20, 10));
			AssertNear(s_aptNodes[0] + new SizeF(20, 10), First.Data);
			Undo();
			AssertNear(s_aptNodes[0], First.Data);
			Redo();
			AssertNear(s_aptNodes[3] + new SizeF(20, 10), s.LastSegment.DataPoints[3].Data);
		}

		[Fact]
		public void MoveALevelSeriesByItsLineOrJustBesideIt()
		{
			Menu("mnuSeriesNewBezier");
			// Two nodes at y 150 whose handles point along X, so the curve is a flat line at y
			// 150.
			Drag(new PointF(60, 150), new PointF(70, 150));
			Drag(new PointF(300, 150), new PointF(310, 150));
			BezierCurveSeries s = (BezierCurveSeries)Field<ListBox>("lstSeries").SelectedItem;
			Menu("mnuEditModeEdit");
			// The line is grabbed at (180,150) and moved down 20, so node 0 goes to (60,170); the
			// next press at (180,171) is one pixel below the new line and still grabs it.
			Drag(new PointF(180, 150), new PointF(180, 170));
			AssertNear(new PointF(60, 170), s.LastSegment.DataPoints[0].Data);
			Drag(new PointF(180, 171), new PointF(180, 191));
			AssertNear(new PointF(60, 190), s.LastSegment.DataPoints[0].Data);
		}

		[Fact]
		public void ChangeANodeToCuspFromItsMenu()
		{
			BezierCurveSeries s = TraceCurve();
			Menu("mnuEditModeEdit");
			object Behaviour = s.GetBehaviour();
			// The pick is scheduled first because RightClick blocks in the menu loop until the
			// picker closes the menu.
			ModalHelper.PickWhenShown(ModalHelper.Field<ContextMenu>(Behaviour, "m_mnuNodeContext"), ModalHelper.Field<MenuItem>(Behaviour, "m_mnuNodeCusp"));
			RightClick(s_aptNodes[1]);
			DataPoint Node = s.LastSegment.DataPoints[1];
			Assert.Equal(ControlPointBase.EType.Cusp, Node.ControlPoint.GetControlPointType());
			Undo();
			// Undo restores Symmetrical, the type the node had after it was traced with its handle
			// drawn out.
			Assert.Equal(ControlPointBase.EType.Symmetrical, Node.ControlPoint.GetControlPointType());
			Redo();
			Assert.Equal(ControlPointBase.EType.Cusp, Node.ControlPoint.GetControlPointType());
		}

		[Fact]
		public void DeleteANodeInDeleteMode()
		{
			BezierCurveSeries s = TraceCurve();
			DataPoint Third = s.LastSegment.DataPoints[2];
			Menu("mnuEditModeDelete");
			Click(s_aptNodes[2]);
			Assert.False(s.LastSegment.DataPoints.Contains(Third));
			Undo();
			// Undo puts the same instance back at its old index.
			Assert.Same(Third, s.LastSegment.DataPoints[2]);
			Redo();
			Assert.Equal(3, s.LastSegment.DataPoints.Count);
		}

		[Fact]
		public void NodePlacedByAPlainClickGetsItsMenuAndIsDeleted()
		{
			// Its handles lie on the node: in Edit mode a drag there pulls a handle out, while the
			// node menu and Delete mode take the node
			Menu("mnuSeriesNewBezier");
			foreach (PointF pt in s_aptNodes)
				Click(pt);
			BezierCurveSeries s = (BezierCurveSeries)Field<ListBox>("lstSeries").SelectedItem;
			DataPoint Second = s.LastSegment.DataPoints[1], Third = s.LastSegment.DataPoints[2];
			Menu("mnuEditModeEdit");
			// Dragging from the node pulls its handle out while the node stays where it is.
			Drag(s_aptNodes[1], s_aptNodes[1] + s_szHandle);
			Assert.Equal(s_aptNodes[1], Second.Data);
			Assert.Equal(s_aptNodes[1] + s_szHandle, Second.GetPoint(DataPoint.EPoint.FollowingControl));

			object Behaviour = s.GetBehaviour();
			ModalHelper.PickWhenShown(ModalHelper.Field<ContextMenu>(Behaviour, "m_mnuNodeContext"), ModalHelper.Field<MenuItem>(Behaviour, "m_mnuNodeCusp"));
			RightClick(s_aptNodes[2]);
			Assert.Equal(ControlPointBase.EType.Cusp, Third.ControlPoint.GetControlPointType());

			Menu("mnuEditModeDelete");
			Click(s_aptNodes[2]);
			Assert.False(s.LastSegment.DataPoints.Contains(Third));
		}

		[Fact]
		public void AddAndDeleteScatterPointsOnTheSelectedSeriesOnly()
		{
			// The empty series is created first; the second one is then the selected series, so
			// clicks add points only to it.
			ScatterSeries Other = AddScatter();
			ScatterSeries s = AddScatter(new PointF(100, 200), new PointF(200, 120), new PointF(300, 80));
			Assert.Equal(3, s.Count);
			Assert.Equal(0, Other.Count);
			Menu("mnuEditModeDelete");
			Click(new PointF(200, 120));
			// Deleting the middle point keeps the other two in order.
			Assert.Equal(new PointF[] { new PointF(100, 200), new PointF(300, 80) }, s.Points.ToArray());
			Undo();
			Assert.Equal(new PointF(200, 120), s.Points[1]);
			Redo();
			Assert.Equal(2, s.Count);
		}

		[Fact]
		public void EditAScatterPointThroughItsDialog()
		{
			ScatterSeries s = AddScatter(new PointF(100, 200), new PointF(200, 120), new PointF(300, 80));
			Menu("mnuEditModeEdit");
			ContextMenu NodeMenu = ModalHelper.Field<ContextMenu>(s.GetBehaviour(), "m_mnuNodeContext");
			// Picks the node menu's second item, which opens the point's dialog.
			ModalHelper.PickWhenShown(NodeMenu, NodeMenu.MenuItems[1]);
			using (new Dialogs(delegate(Form dlg)
			{
				// Every text box gets 0.5 written in the current culture, so parsing it back reads
				// 0.5 again; the dialog is then accepted.
				foreach (Control c in dlg.Controls)
					if (c is TextBox)
						c.Text = 0.5.ToString();
				dlg.AcceptButton.PerformClick();
				return true;
			}))
				RightClick(new PointF(200, 120));
			// With X 0..1 over image x 40..360 and Y 0..1 over image y 270..30, the value 0.5 maps
			// to (40 + 160, 270 - 120) = (200,150).
			Assert.Equal(new PointF(200, 150), s.Points[1]);
			Undo();
			Assert.Equal(new PointF(200, 120), s.Points[1]);
			Redo();
			Assert.Equal(new PointF(200, 150), s.Points[1]);
		}

		[Fact]
		public void SelectingANodeInTheDrawingSelectsItsSeries()
		{
			BezierCurveSeries Curve = TraceCurve();
			AddScatter();
			Menu("mnuEditModeEdit");
			// The scatter series is selected at this point, so selecting the curve's node has to
			// switch the selection.
			Click(s_aptNodes[0]);
			Assert.Same(Curve, Field<ListBox>("lstSeries").SelectedItem);
			Assert.Equal(Series.ESelection.Selected, Curve.Selection);
		}

		[Fact]
		public void RenameThroughTheNameBox()
		{
			BezierCurveSeries s = TraceCurve();
			string strOld = s.Name;
			TextBox txtName = Field<TextBox>("txtSeriesName");
			txtName.Text = "Flow";
			// The new name is committed by passing Enter to the private KeyDown handler.
			ModalHelper.Call(m_App, "OnSeriesNameKeyDown", txtName, new KeyEventArgs(Keys.Enter));
			ListBox lstSeries = Field<ListBox>("lstSeries");
			Assert.Equal("Flow", lstSeries.GetItemText(lstSeries.Items[0]));
			Undo();
			Assert.Equal(strOld, s.Name);
			Assert.Equal(strOld, txtName.Text);
			Redo();
			Assert.Equal("Flow", txtName.Text);
			Assert.True(lstSeries.GetSelected(0));
		}

		[Fact]
		public void RecolourTheSelectedSeries()
		{
			BezierCurveSeries s = TraceCurve();
			Color clrOld = s.Colour;
			// Calls the private colour change directly with green; the colour button's back colour
			// must follow.
			ModalHelper.Call(m_App, "ChangeSeriesColour", s, Color.Green);
			Assert.Equal(Color.Green, Field<Button>("bttnSeriesColour").BackColor);
			Undo();
			Assert.Equal(clrOld, s.Colour);
			Assert.Equal(clrOld, Field<Button>("bttnSeriesColour").BackColor);
			Redo();
			Assert.Equal(Color.Green, s.Colour);
		}

		[Fact]
		public void HideAndShowTheSelectedSeries()
		{
			BezierCurveSeries s = TraceCurve();
			ComboBox cboVisibility = Field<ComboBox>("cboSeriesVisibility");
			// Setting the combo's selection changes the visibility through its change handler.
			cboVisibility.SelectedItem = Series.EVisibility.Hidden;
			Assert.Equal(Series.EVisibility.Hidden, s.Visibility);
			// The menu item makes the series visible again; Undo below reverts only this step.
			Menu("mnuSeriesVisible");
			Assert.Equal(Series.EVisibility.Visible, s.Visibility);
			Undo();
			Assert.Equal(Series.EVisibility.Hidden, cboVisibility.SelectedItem);
			Redo();
			Assert.Equal(Series.EVisibility.Visible, s.Visibility);
			Assert.Equal(Series.EVisibility.Visible, cboVisibility.SelectedItem);
		}

		[Fact]
		public void MoveTheSelectedSeriesDown()
		{
			BezierCurveSeries Curve = TraceCurve();
			AddScatter();
			ListBox lstSeries = Field<ListBox>("lstSeries");
			// The scatter series, added last, is selected, so the curve at index 0 is selected
			// again first.
			m_App.SelectSeries(Curve);
			Field<Button>("bttnSeriesDown").PerformClick();
			Assert.Same(Curve, lstSeries.Items[1]);
			Assert.Same(Curve, lstSeries.SelectedItem);
			Undo();
			Assert.Same(Curve, lstSeries.Items[0]);
			Redo();
			// After Redo the order is also checked in the series manager itself, not only in the
			// list box.
			Assert.Same(Curve, new System.Collections.Generic.List<Series>(SeriesList)[1]);
		}

		[Fact]
		public void GiveTheSeriesAnotherYAxis()
		{
			BezierCurveSeries s = TraceCurve();
			Axis OldY = s.SecondaryAxis;
			// A second vertical axis at x 360 that spans the same image heights as the first Y
			// axis.
			Axis NewY = new Axis(Axis.EAxis.Vertical, new PointF(360, 270), new PointF(360, 30));
			Field<AxisManager>("m_Axes").AddAxis(NewY);
			ComboBox cboY = Field<ComboBox>("cboSeriesYAxis");
			cboY.SelectedItem = NewY;
			Assert.Same(NewY, s.SecondaryAxis);
			Undo();
			Assert.Same(OldY, s.SecondaryAxis);
			Assert.Same(OldY, cboY.SelectedItem);
			Redo();
			Assert.Same(NewY, cboY.SelectedItem);
		}

		[Fact]
		public void DeleteTheSelectedSeries()
		{
			BezierCurveSeries s = TraceCurve();
			Field<Button>("bttnSeriesDelete").PerformClick();
			Assert.Equal(0, SeriesList.Count);
			// With no series left there is no selection, so the name box is disabled.
			Assert.False(Field<TextBox>("txtSeriesName").Enabled);
			Undo();
			Assert.Same(s, Field<ListBox>("lstSeries").SelectedItem);
			Redo();
			Assert.Empty(Field<ListBox>("lstSeries").Items);
		}
	}
}
