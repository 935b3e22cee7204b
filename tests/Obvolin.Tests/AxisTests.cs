/*
 * Drives the window's axis commands end to end with xUnit, which builds a fresh instance for each
 * test. The constructor draws a 400 by 300 white picture with a blue diagonal in a unique
 * temporary folder and starts a trace of it, giving one X and one Y axis inset by 10%. Helpers
 * reach private menu items and controls by name, raise their Popup or mouse handlers directly and
 * answer the modal axis editor through Dialogs. Most tests run a command, check the axes, then
 * undo and redo it through the Edit menu. Dispose resets shared state and deletes the folder.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MeldeNex.Form.EditControls;
using Obvolin.Tracing;
using Obvolin.Tracing.Axis;
using Xunit;

namespace Obvolin.Tests
{
	public class AxisTests : IDisposable
	{
		private string m_strFolder = Path.Combine(Path.GetTempPath(), "obvolin-axis-" + Guid.NewGuid().ToString("N"));
		private frmApp m_App;

		public AxisTests()
		{
			Directory.CreateDirectory(m_strFolder);
			string strPicture = Path.Combine(m_strFolder, "graph.png");
			using (Bitmap bmp = new Bitmap(400, 300))
			{
				using (Graphics g = Graphics.FromImage(bmp))
				{
					g.Clear(Color.White);
					// The line joins the corners of the 10% inset, (40, 270) and (360, 30), which
					// are the ends of the default axes.
					g.DrawLine(Pens.Blue, 40, 270, 360, 30);
				}
				bmp.Save(strPicture, ImageFormat.Png);
			}
			m_App = new frmApp(new string[0]);
			m_App.NewTrace(strPicture);
		}

		public void Dispose()
		{
			// Axis.Locked is static, so a test that fails while the axes are locked would
			// otherwise leave them locked for the tests after it.
			Axis.Locked = false;
			m_App.SetDirty(false);
			m_App.Dispose();
			Directory.Delete(m_strFolder, true);
		}

		private T Field<T>(string strName)
		{
			return ModalHelper.Field<T>(m_App, strName);
		}

		/// <summary>Opens the menu (its Popup fills the axis lists) and clicks the item under it.</summary>
		private void Click(string strMenu, params string[] Path)
		{
			MenuItem mnuItem = Field<MenuItem>(strMenu);
			ModalHelper.Call(Field<MenuItem>("mnuAxis"), "OnPopup", EventArgs.Empty);
			foreach (string strText in Path)
				mnuItem = mnuItem.MenuItems.Cast<MenuItem>().First(m => m.Text.StartsWith(strText));
			mnuItem.PerformClick();
		}

		private void Undo()
		{
			ModalHelper.Call(Field<MenuItem>("mnuEdit"), "OnPopup", EventArgs.Empty);
			// The item must be enabled, so a command that left no undo entry fails here instead of
			// silently doing nothing.
			Assert.True(Field<MenuItem>("mnuEditUndo").Enabled);
			Field<MenuItem>("mnuEditUndo").PerformClick();
		}

		private void Redo()
		{
			ModalHelper.Call(Field<MenuItem>("mnuEdit"), "OnPopup", EventArgs.Empty);
			Assert.True(Field<MenuItem>("mnuEditRedo").Enabled);
			Field<MenuItem>("mnuEditRedo").PerformClick();
		}

		private Axis AddXAxis()
		{
			// The axis is added without the editor. The label Time is what the menu paths use to
			// find it.
			Axis ax = m_App.CreateAxis(Axis.EAxis.Horizontal);
			ax.Label = "Time";
			m_App.AddNewAxis(ax);
			return ax;
		}

		/// <summary>Fills in and closes the axis editor; other tests' dialogs are left alone.</summary>
		private static Dialogs AnswerEditor(Action<Form> Answer)
		{
			return new Dialogs(f => { if (f is frmAxisEditor) { Answer(f); Press(f, "OK"); } return true; });
		}

		private static void Press(Form f, string strButton)
		{
			f.Controls.OfType<Button>().First(b => b.Text == strButton).PerformClick();
		}

		private static void Type(Form f, string strControl, string strText)
		{
			f.Controls.Find(strControl, true)[0].Text = strText;
		}

		private void Mouse(string strEvent, PointF ptImage)
		{
			// Points are given in picture pixels and mapped through the window's metrics, so they
			// hit the same place whatever the view. The cast truncates to whole window pixels.
			PointF pt = m_App.m_Metrics.ImageToWindow(ptImage);
			ModalHelper.Call(Field<PictureBox>("pbDisplay"), strEvent, new MouseEventArgs(MouseButtons.Left, 1, (int)pt.X, (int)pt.Y, 0));
		}

		[Fact]
		public void NewXAxisTakesTheEditorsLimitsOnThePictureAndUndoes()
		{
			// Undo starts disabled because ShowDocument cleared the history when the trace began.
			ModalHelper.Call(Field<MenuItem>("mnuEdit"), "OnPopup", EventArgs.Empty);
			Assert.False(Field<MenuItem>("mnuEditUndo").Enabled);
			using (AnswerEditor(f => Type(f, "dtxtMaximum", "10")))
				Click("mnuAxisNewX");

			// Index 0 holds the X axis the trace began with, so the new one is at 1. The minimum
			// of 0 is the editor's default.
			Axis ax = m_App.m_Axes.PrimaryAxes[1];
			Assert.Equal(0d, ax.MinValue.Value);
			Assert.Equal(10d, ax.MaxValue.Value);
			Assert.True(new RectangleF(0, 0, 400, 300).Contains(ax.MinPoint) && new RectangleF(0, 0, 400, 300).Contains(ax.MaxPoint));
			Undo();
			Assert.False(m_App.m_Axes.PrimaryAxes.Contains(ax));
			Redo();
			Assert.True(m_App.m_Axes.PrimaryAxes.Contains(ax));
		}

		[Fact]
		public void NewYAxisIsVertical()
		{
			using (AnswerEditor(f => { }))
				Click("mnuAxisNewY");

			Axis ax = m_App.m_Axes.SecondaryAxes[1];
			Assert.Equal(ax.MinPoint.X, ax.MaxPoint.X);
			Undo();
			Assert.Single(m_App.m_Axes.SecondaryAxes);
		}

		[Fact]
		public void DraggingAnAxisEndOnTheDisplayMovesItShowsTheHintAndUndoes()
		{
			Axis X = m_App.m_Axes.CurrentX;
			PointF ptStart = X.MaxPoint;
			Mouse("OnMouseDown", ptStart);
			Mouse("OnMouseMove", new PointF(ptStart.X - 50, ptStart.Y - 40));
			Assert.Equal("Ctrl to constrain", Field<StatusBarPanel>("sbpHint").Text);
			Mouse("OnMouseUp", new PointF(ptStart.X - 50, ptStart.Y - 40));

			// The check allows two pixels either way because window coordinates were truncated to
			// integers and mapped back to the picture.
			Assert.InRange(X.MaxPoint.X, ptStart.X - 52, ptStart.X - 48);
			Assert.Equal("", Field<StatusBarPanel>("sbpHint").Text);
			Undo();
			Assert.Equal(ptStart, X.MaxPoint);
			Redo();
			Assert.NotEqual(ptStart, X.MaxPoint);
		}

		[Fact]
		public void EditingAnAxisToALogScaleUndoes()
		{
			Axis X = m_App.m_Axes.CurrentX;
			// The minimum is raised from the default 0 to 1 along with the switch, because a
			// base-10 log has no value at 0.
			using (AnswerEditor(f => { Type(f, "dtxtMinimum", "1"); ((RadioButton)f.Controls.Find("radLog10", true)[0]).Checked = true; }))
				Click("mnuAxisProperties", "New axis (abscissa");

			Assert.Equal(AxisProperties.EScale.Log10, X.Scale);
			Assert.Equal(1d, X.MinValue.Value);
			Undo();
			Assert.Equal(AxisProperties.EScale.Linear, X.Scale);
			Assert.Equal(0d, X.MinValue.Value);
			Redo();
			Assert.Equal(AxisProperties.EScale.Log10, X.Scale);
		}

		[Fact]
		public void RecolouringAnAxisUndoes()
		{
			Axis X = m_App.m_Axes.CurrentX;
			Color Old = X.Color;
			m_App.ChangeAxisColour(X, Color.Green);
			Assert.Equal(Color.Green, X.Color);
			Undo();
			Assert.Equal(Old, X.Color);
			Redo();
			Assert.Equal(Color.Green, X.Color);
		}

		[Fact]
		public void CopyingSettingsKeepsTheLabelAndUndoes()
		{
			Axis axSource = AddXAxis();
			axSource.MaxValue = new TextDouble("10", 10);
			// Time's maximum of 10 is copied onto the first X axis. Undo restores that axis's
			// default maximum of 1, and its label stays New axis.
			Click("mnuAxisCopy", "Time", "New axis (abscissa");

			Axis X = m_App.m_Axes.CurrentX;
			Assert.Equal(10d, X.MaxValue.Value);
			Assert.Equal("New axis", X.Label);
			Undo();
			Assert.Equal(1d, X.MaxValue.Value);
			Redo();
			Assert.Equal(10d, X.MaxValue.Value);
		}

		[Fact]
		public void ChosenCurrentXServesNewSeriesAndFallsBackWhenItsAxisIsUndone()
		{
			Axis X = m_App.m_Axes.CurrentX;
			Axis ax = AddXAxis();
			// SeriesFactory.Create takes CurrentX as the new series' primary axis. After one undo,
			// the first X axis is current again.
			Click("mnuAxisCurrentX", "Time");

			Assert.Same(ax, m_App.m_Axes.CurrentX);
			Assert.Same(ax, SeriesFactory.Create(SeriesFactory.Scatter, m_App.m_Axes).PrimaryAxis);
			Undo();
			Assert.Same(X, m_App.m_Axes.CurrentX);
		}

		[Fact]
		public void LockedAxesCannotBeDragged()
		{
			Axis X = m_App.m_Axes.CurrentX;
			PointF ptStart = X.MaxPoint;
			Click("mnuAxisLock");
			Assert.True(Axis.Locked);
			Mouse("OnMouseDown", ptStart);
			Mouse("OnMouseMove", new PointF(ptStart.X - 50, ptStart.Y - 40));
			Mouse("OnMouseUp", new PointF(ptStart.X - 50, ptStart.Y - 40));
			Assert.Equal(ptStart, X.MaxPoint);

			Click("mnuAxisLock");
			Assert.False(Axis.Locked);
		}

		[Fact]
		public void DeletingAnAxisUndoes()
		{
			Axis ax = AddXAxis();
			Click("mnuAxisDelete", "Time");
			Assert.False(m_App.m_Axes.PrimaryAxes.Contains(ax));
			Undo();
			Assert.True(m_App.m_Axes.PrimaryAxes.Contains(ax));
			Redo();
			Assert.False(m_App.m_Axes.PrimaryAxes.Contains(ax));
		}

		[Fact]
		public void TheCurrentAxisAndOneASeriesUsesAreNotDeleted()
		{
			Axis X = m_App.m_Axes.CurrentX;
			Axis ax = AddXAxis();
			// Time is current only while the series is created, so the series uses it. Then X is
			// current again, which gives each axis its own reason to stay.
			m_App.SetCurrentX(ax);
			m_App.GetSeriesManager().Add(SeriesFactory.Create(SeriesFactory.Scatter, m_App.m_Axes));
			m_App.SetCurrentX(X);

			// A Dialogs with no answer collects the text of each message box shown: one refuses
			// the current X axis and one refuses the axis in use.
			using (Dialogs d = new Dialogs(null))
			{
				Click("mnuAxisDelete", "New axis (abscissa");
				Click("mnuAxisDelete", "Time");
				Assert.Contains(d.Texts, t => t != null && t.Contains("is the current X axis"));
				Assert.Contains(d.Texts, t => t != null && t.Contains("is used by the series"));
			}
			Assert.True(m_App.m_Axes.PrimaryAxes.Contains(X));
			Assert.True(m_App.m_Axes.PrimaryAxes.Contains(ax));
		}

		[Theory]
		[InlineData("ten")]
		[InlineData("NaN")]		// parses as a double, but the box's style allows no NaN
		public void TheEditorRefusesAMaximumThatIsNotANumber(string strMaximum)
		{
			// A fresh AxisProperties has a maximum of 1, and that value must survive the refused
			// input.
			AxisProperties ap = new AxisProperties();
			using (frmAxisEditor dlg = new frmAxisEditor(ap, "abscissa (x) axis", true))
			{
				// The dialog is shown modelessly, so the box can be edited and the OK button read
				// while it stays open.
				dlg.Show();
				DoubleBox dtxtMaximum = (DoubleBox)dlg.Controls.Find("dtxtMaximum", true)[0];
				dtxtMaximum.Text = strMaximum;
				Assert.False(dlg.Controls.OfType<Button>().First(b => b.Text == "OK").Enabled);
				CancelEventArgs e = new CancelEventArgs();
				// OnValidating is raised directly. Cancel set to true means focus cannot leave the
				// box.
				ModalHelper.Call(dtxtMaximum, "OnValidating", e);
				Assert.True(e.Cancel);
			}
			Assert.Equal(1d, ap.MaxValue.Value);
		}
	}
}
