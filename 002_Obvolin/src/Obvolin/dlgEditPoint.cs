/*
 * Shows the axis values of an image point in two text boxes and, on OK, turns the typed values
 * back into an image point. PointOnAxis places each value on its own axis line. The result is
 * where two lines cross: one through the X-axis point running parallel to the Y axis, the other
 * through the Y-axis point running parallel to the X axis. The dialog closes only when both values
 * parse and that crossing exists; otherwise Position stays at the point passed in.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using Obvolin.Tracing;

namespace Obvolin
{
	/// <summary>
	/// Edits the position of a node as values on the series' X and Y axes. Position gives the
	/// image point those values stand for.
	/// </summary>
	public class dlgEditPoint : System.Windows.Forms.Form
	{
		private Label lblX;
		private TextBox txtX;
		private Label lblY;
		private TextBox txtY;
		private Button bttnOK;
		private Button bttnCancel;
		private Series m_Series;
		private PointF m_ptPosition;

		public dlgEditPoint(Series s, PointF ptImage)
		{
			m_Series = s;
			m_ptPosition = ptImage;

			lblX = new Label();
			txtX = new TextBox();
			lblY = new Label();
			txtY = new TextBox();
			bttnOK = new Button();
			bttnCancel = new Button();

			lblX.Location = new Point(12, 15);
			lblX.Size = new Size(100, 16);
			lblX.Text = s.PrimaryAxis.Label + ":";
			txtX.Location = new Point(118, 12);
			txtX.Size = new Size(120, 20);
			// The value is written in the current culture, which is the same culture OnOK uses to
			// parse it back.
			txtX.Text = s.PrimaryAxis.ProjectImageValue(s.SecondaryAxis, ptImage).ToString(CultureInfo.CurrentCulture);

			lblY.Location = new Point(12, 43);
			lblY.Size = new Size(100, 16);
			lblY.Text = s.SecondaryAxis.Label + ":";
			txtY.Location = new Point(118, 40);
			txtY.Size = new Size(120, 20);
			txtY.Text = s.SecondaryAxis.ProjectImageValue(s.PrimaryAxis, ptImage).ToString(CultureInfo.CurrentCulture);

			bttnOK.Location = new Point(82, 74);
			bttnOK.Size = new Size(75, 23);
			bttnOK.Text = "OK";
			bttnOK.Click += new EventHandler(OnOK);

			bttnCancel.Location = new Point(163, 74);
			bttnCancel.Size = new Size(75, 23);
			bttnCancel.Text = "Cancel";
			bttnCancel.DialogResult = DialogResult.Cancel;

			this.Text = "Edit Node";
			this.ClientSize = new Size(250, 109);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.AcceptButton = bttnOK;
			this.CancelButton = bttnCancel;
			this.Controls.AddRange(new Control[] { lblX, txtX, lblY, txtY, bttnOK, bttnCancel });
		}

		/// <summary>
		/// The image point of the values entered.
		/// </summary>
		public PointF Position
		{
			get { return m_ptPosition; }
		}

		private void OnOK(object sender, EventArgs e)
		{
			double dX, dY;
			// Both texts must parse; NumberStyles.Float accepts a sign, a decimal point and an
			// exponent, but not thousands separators.
			if (!double.TryParse(txtX.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out dX) ||
				!double.TryParse(txtY.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out dY))
			{
				MessageBox.Show(this, "Please enter two numbers.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			PointF ptOnX = PointOnAxis(m_Series.PrimaryAxis, dX);
			PointF ptOnY = PointOnAxis(m_Series.SecondaryAxis, dY);
			SizeF szX = AxisDirection(m_Series.PrimaryAxis);
			SizeF szY = AxisDirection(m_Series.SecondaryAxis);
			// The point lies on the line through ptOnX along the Y axis and on the line through
			// ptOnY along the X axis.
			double dDeterminant = szX.Width * szY.Height - szY.Width * szX.Height;
			// Take an X axis from (0, 100) to (100, 100) and a Y axis from (0, 100) to (0, 0): szX
			// is (100, 0), szY is (0, -100) and the determinant is -10000. With ptOnX (50, 100)
			// and ptOnY (0, 30), dS is -7000 / -10000 = 0.7, which gives (50, 100 - 70) = (50,
			// 30).
			double dS = (szX.Width * (ptOnY.Y - ptOnX.Y) - (ptOnY.X - ptOnX.X) * szX.Height) / dDeterminant;
			PointF ptNew = new PointF((float)(ptOnX.X + dS * szY.Width), (float)(ptOnX.Y + dS * szY.Height));
			// Parallel axes make the determinant zero, and double division then yields infinity or
			// NaN instead of throwing. Checking after the division therefore catches that case as
			// well as a degenerate axis scale.
			if (dDeterminant == 0 || float.IsNaN(ptNew.X) || float.IsNaN(ptNew.Y) || float.IsInfinity(ptNew.X) || float.IsInfinity(ptNew.Y))
			{
				MessageBox.Show(this, "These values have no place on the picture.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			m_ptPosition = ptNew;
			this.DialogResult = DialogResult.OK;
		}

		private static SizeF AxisDirection(Tracing.Axis.Axis ax)
		{
			// The vector from the axis's MinPoint to its MaxPoint, in image coordinates.
			return new SizeF(ax.MaxPoint.X - ax.MinPoint.X, ax.MaxPoint.Y - ax.MinPoint.Y);
		}

		/// <summary>
		/// The point of the axis line that stands for dValue, in its scale.
		/// </summary>
		private static PointF PointOnAxis(Tracing.Axis.Axis ax, double dValue)
		{
			double dMin = ax.Transform(ax.MinValue.Value);
			// For example, a transformed min, max and value of 0, 10 and 5 give a fraction of 0.5,
			// the midpoint of the axis segment. Values outside the range give fractions below 0 or
			// above 1, which extend the line past its end points.
			double dFraction = (ax.Transform(dValue) - dMin) / (ax.Transform(ax.MaxValue.Value) - dMin);
			SizeF sz = AxisDirection(ax);
			return new PointF((float)(ax.MinPoint.X + dFraction * sz.Width), (float)(ax.MinPoint.Y + dFraction * sz.Height));
		}
	}
}
