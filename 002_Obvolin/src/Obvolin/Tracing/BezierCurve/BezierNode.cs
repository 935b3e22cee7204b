/*
 * Drags a whole Bezier curve series as one INode by turning each new absolute position into a
 * relative offset of the series.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Obvolin.Tracing.BezierCurve
{
	internal	class BezierNode : INode
	{
		private BezierCurveSeries			m_Series;
		private PointF				m_ptOrigin;
		private PointF				m_ptLast;

		public BezierNode(BezierCurveSeries EditSeries)
		{
			m_Series	=	EditSeries;
		}

		#region INode Members

		public bool ValidatePosition(ref PointF pt,bool	bConstrain)
		{
			return true;
		}

		public bool SetPosition(PointF pt)
		{
			// Movement is measured from the last position, so SetInitialPosition must come first.
			// For example, last (10,10) and pt (13,8) offset the series by (3,-2).
			SizeF	szMovement	=	new SizeF(pt.X - m_ptLast.X,pt.Y - m_ptLast.Y);
			m_Series.Offset(szMovement);

			m_ptLast	=	pt;

			return true;
		}

		public PointF GetPosition()
		{
			return m_ptLast;
		}

		public void SetInitialPosition(PointF pt)
		{
			// Both are set to the press point so the first move is measured from it.
			m_ptOrigin		=	pt;
			m_ptLast		=	pt;
		}

		public void GetCursor(ref Cursor NewCursor)
		{
			NewCursor	=	ObvolinCursors.BezierSeriesHit;
		}

		public RectangleF GetParentBoundingRectangle()
		{
			// The limits are the series' control point bounds.
			return m_Series.ControlPointBounds;
		}

		public Series GetSeries()
		{
			return m_Series;
		}

		#endregion
	}
}
