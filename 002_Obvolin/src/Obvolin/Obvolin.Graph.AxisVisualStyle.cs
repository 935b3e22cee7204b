/*
 * Draws an axis as its scaffold line in the axis colour with a short tick across each end, after
 * mapping the current view onto the target window.
 */
namespace Obvolin
{
    using System.Drawing;
    using System.Drawing.Drawing2D;
	using System.Windows.Forms;

	public class AxisVisualStyle : IVisualStyle
	{
		#region Ctors and Dtors
		
		public AxisVisualStyle()
        { }

		#endregion


		#region IVisualStyle Members

		public void Draw(Graphics dc, object oAxis, ImageMetrics Metrics, DisplayOptions Options)
		{
			Axis ax = (Axis) oAxis;

			Pen axisPen = new Pen(ax.Color, 1.5f);
			using (Matrix mx = new Matrix(Metrics.CurrentView, Metrics.GetTargetWindow()))
				dc.Transform = mx;
			
			dc.DrawLine (axisPen, ax.Scaffold.ControlPoint1, ax.Scaffold.ControlPoint2);

			Line scaffPerpendicular;

			scaffPerpendicular = ax.Scaffold.CreatePerpendicular(ax.Scaffold.ControlPoint1);
			// The perpendicular through the first point is resized to c_fTickLength and centred
			// there, 2.5 units each side; that tick is then re-centred on the second point.
			scaffPerpendicular = scaffPerpendicular.CreateParallel(ax.Scaffold.ControlPoint1, Axis.c_fTickLength);
			dc.DrawLine (axisPen, scaffPerpendicular.ControlPoint1, scaffPerpendicular.ControlPoint2);

			scaffPerpendicular = scaffPerpendicular.CreateParallel(ax.Scaffold.ControlPoint2, Axis.c_fTickLength);
			dc.DrawLine (axisPen, scaffPerpendicular.ControlPoint1, scaffPerpendicular.ControlPoint2);
			axisPen.Dispose();
		}
		#endregion
	}
}
