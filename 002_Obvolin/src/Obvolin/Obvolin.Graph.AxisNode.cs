/*
 * Lets the node-dragging code move one part of an axis: the min point, the max point, or the whole
 * line. For a line drag SetInitialPosition must come first, since it records the start point and
 * both end points that SetPosition offsets from.
 */
namespace Obvolin
{
using System.Drawing;
using System.Windows.Forms;

	using Obvolin;

	public class AxisNode : INode
	{
		public AxisNode(Axis ax, Axis.EParts Part)
		{
			m_Axis = ax;
			m_Part = Part;
		}

		private Axis		m_Axis;
		private Axis.EParts		m_Part = Axis.EParts.Line;

		private PointF			m_ptInitialMove;
		private PointF			m_ptInitialMin;
		private PointF			m_ptInitialMax;
		
		#region INode Members

		/// <summary>
		/// We would love to be able to validate positioning, but could be difficult...
		/// </summary>
		/// <param name="pt"></param>
		/// <returns></returns>
		public bool ValidatePosition(PointF pt)
		{
			return true;
		}

		public void SetInitialPosition(PointF pt)
		{
			m_ptInitialMove = pt;
			m_ptInitialMin = m_Axis.MinPoint;
			m_ptInitialMax = m_Axis.MaxPoint;
		}

		public bool SetPosition(PointF pt)
		{
			switch (m_Part)
			{
				case Axis.EParts.MinKnownPoint:
					m_Axis.MinPoint = pt;
					break;

				case Axis.EParts.MaxKnownPoint:
					m_Axis.MaxPoint = pt;
					break;

				case Axis.EParts.Line:
					// Offsets come from the drag start, not the last position, so calls do not
					// accumulate: start (10, 10), MinPoint (0, 0), move to (15, 12) puts MinPoint
					// at (5, 2).
					SizeF dPoint = new SizeF(pt.X - m_ptInitialMove.X, pt.Y - m_ptInitialMove.Y);
					m_Axis.MinPoint = new PointF(m_ptInitialMin.X + dPoint.Width, m_ptInitialMin.Y + dPoint.Height);
					m_Axis.MaxPoint = new PointF(m_ptInitialMax.X + dPoint.Width, m_ptInitialMax.Y + dPoint.Height);
					break;
				default:
					break;
			}

			return true;
		}

		public PointF GetPosition()
		{
			switch (m_Part)
			{
				case Axis.EParts.MinKnownPoint:
					return m_Axis.MinPoint;

				case Axis.EParts.MaxKnownPoint:
					return m_Axis.MaxPoint;

				case Axis.EParts.Line:
					// A line has no single position, so the drag start is reported.
					return m_ptInitialMove;

				default:
					return new PointF();
			}

		}


		public RectangleF GetParentBoundingRectangle()
		{
			return m_Axis.VisualBoundingRectangle;
		}

		public void GetCursor(ref Cursor NewCursor)
		{
			if (m_Part == Axis.EParts.Line)
				NewCursor = new Cursor(GetType(), "Cursors.Series Move.cur");
		}
		#endregion

		public Series GetSeries()
		{
			return null;
		}
	}
}
