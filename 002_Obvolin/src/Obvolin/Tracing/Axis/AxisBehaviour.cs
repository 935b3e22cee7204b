/*
 * Handles the mouse for one axis on the tracing view. Hover hit-tests the axis to pick a cursor,
 * mouse-down wraps the hit part in an AxisNode and starts an EditHelper drag, and mouse-up
 * finishes the drag. If the helper reports a completed move, mouse-up records it as an undoable
 * Act_MoveNode. The m_EditHelper field is the only state kept between events: it is non-null while
 * a drag is in progress, and each handler checks it first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Obvolin.Actions;
using Obvolin.Tracing.GeneralEditor;

namespace Obvolin.Tracing.Axis
{
    public class AxisBehaviour : IBehaviour
    {
        private Axis m_Axis;
        private EditHelper m_EditHelper;

        public AxisBehaviour(Axis ax)
        {
            m_Axis = ax;
        }

        /// <summary>
        /// Tests the endpoints before the line. Each endpoint uses a square box whose half-width is
        /// r, half the marker width, and MinPoint wins where the two boxes overlap. For example,
        /// with width 8, r is 4: a cursor 3 units off in both X and Y hits the point, but 4 units
        /// off misses because the test is strict.
        /// </summary>
        private Axis.EParts HitTest(PointF ptCursor, ImageMetrics Metrics)
        {
            if (Axis.Locked)
                return Axis.EParts.Unknown;

            RectangleF rc;
            PointF ptTest;
            double dTest;

            double r = Metrics.MarkerSizeGraph.Width / 2.0F;

            ptTest = m_Axis.MinPoint;
            if (Math.Abs(ptTest.X - ptCursor.X) < r && Math.Abs(ptTest.Y - ptCursor.Y) < r)
            {
                return Axis.EParts.MinKnownPoint;
            }

            ptTest = m_Axis.MaxPoint;
            if (Math.Abs(ptTest.X - ptCursor.X) < r && Math.Abs(ptTest.Y - ptCursor.Y) < r)
            {
                return Axis.EParts.MaxKnownPoint;
            }

            // A quick reject: the bounding rectangle, grown by r on every side, must contain the
            // cursor before the perpendicular distance is computed.
            rc = m_Axis.BoundingRectangle;
            rc.Inflate((float)r, (float)r);
            if (!rc.Contains(ptCursor))
                return Axis.EParts.Unknown;

            //On the line
            dTest = m_Axis.PerpendicularDistance(ptCursor);
            if (dTest <= r)
                return Axis.EParts.Line;

            return Axis.EParts.Unknown;
        }

        #region IBehaviour Members

        /// <summary>
        /// Returns false without touching edit state when nothing is hit. Otherwise any drag still
        /// open is cancelled before a new helper takes over.
        /// </summary>
        public bool OnMouseDown(MouseEventArgs e, ImageMetrics Metrics, ref Cursor NewCursor, IUIApplication UI)
        {
            Axis.EParts part;
            PointF pt;

            pt = Metrics.WindowToImage(e.X, e.Y);
            part = HitTest(pt, Metrics);

            if (part == Axis.EParts.Unknown)
                return false;

            if (m_EditHelper != null)
            {
                m_EditHelper.CancelEdit();
            }

            // The part cannot be Unknown here, which matters because the AxisNode constructor
            // throws for Unknown.
            INode node = new AxisNode(m_Axis, part);
            m_EditHelper = new EditHelper(node);
            m_EditHelper.MouseDown(e, Metrics, ref NewCursor, UI);

            UI.SetHint("Ctrl to constrain");
            return true;
        }

        public bool OnMouseUp(MouseEventArgs e, ImageMetrics Metrics, ref Cursor NewCursor, IUIApplication UI)
        {
            if (m_EditHelper != null)
            {
                // The undo action is added only when the helper reports a completed move. The
                // helper and the hint are cleared whenever a drag was open.
                if (m_EditHelper.MouseUp(e, Metrics))
                {
                    UI.GetUndoManager().AddUndoableAction(
                        new Act_MoveNode(
                            UI.GetUndoManager().UpdateManager,
                            m_EditHelper.Node,
                            m_EditHelper.InitialPosition,
                            m_EditHelper.FinalPosition)
                    );
                }
                m_EditHelper = null;
                UI.SetHint(string.Empty);
                return true;
            }

            return false;
        }

        /// <summary>
        /// During a drag every move goes to the helper. Otherwise the hover result picks the
        /// cursor: the line and both endpoints each get their own cursor, and the method returns
        /// true only when some cursor was chosen.
        /// </summary>
        public bool OnMouseMove(MouseEventArgs e, ImageMetrics Metrics, ref Cursor NewCursor, IUIApplication UI)
        {
            if (m_EditHelper != null)
            {
                m_EditHelper.MouseMove(e, Metrics, ref NewCursor);
                return true;
            }

            PointF ptCursor;
            Axis.EParts part;

            ptCursor = Metrics.WindowToImage(e.X, e.Y);
            part = HitTest(ptCursor, Metrics);

            switch (part)
            {
                case Axis.EParts.Line:
                    NewCursor = ObvolinCursors.AxisHit;
                    break;

                case Axis.EParts.MaxKnownPoint:
                    NewCursor = ObvolinCursors.AxisNodeHit;
                    break;

                case Axis.EParts.MinKnownPoint:
                    NewCursor = ObvolinCursors.AxisNodeHit;
                    break;

                case Axis.EParts.Unknown:
                    NewCursor = null;
                    break;

                default:
                    NewCursor = null;
                    break;
            }

            return (NewCursor != null);
        }

        #endregion
    }
}
