/*
 * Adapts one part of an axis (an endpoint or the whole line) to the INode drag protocol.
 * SetInitialPosition must run first, because it snapshots the grab point and both endpoints.
 * ValidatePosition and SetPosition then work from those snapshots. Dragging an endpoint moves only
 * that endpoint. Dragging the line shifts both endpoints by the cursor's offset from the grab
 * point.
 */
using System;
using System.Drawing;
using Obvolin.Tracing.GeneralEditor;
using System.Windows.Forms;

namespace Obvolin.Tracing.Axis
{
    public class AxisNode : INode
    {
        private Axis m_Axis;
        private Axis.EParts m_Part;
        private PointF m_ptInitialMove, m_ptInitialMin, m_ptInitialMax;

        /// <summary>
        /// Unknown is refused here, which is why the default branch in ValidatePosition throws
        /// rather than handling it.
        /// </summary>
        public AxisNode(Axis ax, Axis.EParts Part)
        {
            m_Axis = ax;
            m_Part = Part;
            if (Part == Axis.EParts.Unknown)
                throw new ArgumentOutOfRangeException("Part", "Unknown is invalid");
        }

        #region INode Members

        public bool ValidatePosition(ref PointF pt, bool bConstrain)
        {
            // When constrained, an endpoint on a horizontal axis keeps the other endpoint's
            // starting Y, so it slides along that line; vertical axes fix X instead. A dragged
            // line on a horizontal axis keeps its grab X, and on a vertical axis its grab Y. Any
            // other axis type is left unconstrained.
            if (bConstrain)
            {
                switch (m_Part)
                {
                    case Axis.EParts.Line:
                        if (m_Axis.AxisType == Axis.EAxis.Horizontal)
                            pt.X = m_ptInitialMove.X;
                        else if (m_Axis.AxisType == Axis.EAxis.Vertical)
                            pt.Y = m_ptInitialMove.Y;
                        break;
                    case Axis.EParts.MaxKnownPoint:
                        if (m_Axis.AxisType == Axis.EAxis.Horizontal)
                            pt.Y = m_ptInitialMin.Y;
                        else if (m_Axis.AxisType == Axis.EAxis.Vertical)
                            pt.X = m_ptInitialMin.X;
                        break;
                    case Axis.EParts.MinKnownPoint:
                        if (m_Axis.AxisType == Axis.EAxis.Horizontal)
                            pt.Y = m_ptInitialMax.Y;
                        else if (m_Axis.AxisType == Axis.EAxis.Vertical)
                            pt.X = m_ptInitialMax.X;
                        break;
                }
            }

            switch (m_Part)
            {
                case Axis.EParts.Line:
                    return true;

                // An endpoint may not land exactly on the other endpoint. This is an exact float
                // comparison, so a near miss is still accepted.
                case Axis.EParts.MaxKnownPoint:
                    if (pt == m_Axis.MinPoint)
                        return false;
                    return true;

                case Axis.EParts.MinKnownPoint:
                    if (pt == m_Axis.MaxPoint)
                        return false;
                    return true;

                default:
                    throw new ApplicationException("Unexpected case");
            }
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
                    // The offset is measured from the snapshots, not the current endpoints, so
                    // repeated moves do not add up. For example, grab at (10,10), min (0,0) and
                    // max (100,0), with the cursor now at (15,12), gives an offset of (5,2). Min
                    // becomes (5,2) and max (105,2).
                    SizeF movement = new SizeF(pt.X - m_ptInitialMove.X, pt.Y - m_ptInitialMove.Y);

                    m_Axis.MinPoint = new PointF(m_ptInitialMin.X + movement.Width, m_ptInitialMin.Y + movement.Height);
                    m_Axis.MaxPoint = new PointF(m_ptInitialMax.X + movement.Width, m_ptInitialMax.Y + movement.Height);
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
                    // The line part reports the grab point, which SetPosition does not change.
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
            // Only the line part changes the cursor; the endpoints leave the caller's cursor as it
            // is.
            if (m_Part == Axis.EParts.Line)
                NewCursor = ObvolinCursors.AxisHit;
        }

        public Series GetSeries()
        {
            // An axis belongs to no series, so this is always null.
            return null;
        }

        #endregion
    }
}
