/*
 * Lets one point of a Bezier data point be dragged as an INode: either the data point itself or
 * one of its two handles. Reads and writes go through DataPoint using the chosen EPoint, and no
 * position is ever rejected.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Obvolin.Tracing.BezierCurve
{
	internal	class BezierDataNode : INode
	{
		private Series			m_Series;
		private DataPoint		m_Data;
		private DataPoint.EPoint	m_Target;

		public BezierDataNode(Series EditSeries,DataPoint Data,DataPoint.EPoint Target)
		{
			m_Series	=	EditSeries;
			m_Data		=	Data;
			m_Target	=	Target;
		}

		#region INode Members

		public bool ValidatePosition(ref PointF pt,bool	bConstrain)
		{
			return true;
		}

		public bool SetPosition(PointF pt)
		{
			m_Data.SetPoint(m_Target,pt);
			return true;
		}

		public PointF GetPosition()
		{
			return m_Data.GetPoint(m_Target);
		}

		/// <summary>
		/// Nothing to record, because SetPosition writes absolute positions straight through.
		/// </summary>
		public void SetInitialPosition(PointF pt)
		{
		}

		public void GetCursor(ref Cursor NewCursor)
		{
			// The data point gets its own cursor, and both handle kinds share the control cursor.
			if (m_Target == DataPoint.EPoint.Data)
			{
				NewCursor	=	ObvolinCursors.BezierNodeHit;
			}
			else
			{
				NewCursor	=	ObvolinCursors.BezerControlHit;
			}
		}

		/// <summary>
		/// Drag limits come from the owning series, not from this point.
		/// </summary>
		public RectangleF GetParentBoundingRectangle()
		{
			return m_Series.GetParentBoundingRectangle();
		}

		public Series GetSeries()
		{
			return m_Series;
		}

		#endregion
	}
}
