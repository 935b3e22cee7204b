/*
 * Drives a mouse drag of one node. MouseDown records where the node starts, starts editing and
 * selects the node's series. Each MouseMove then moves the node to the cursor position in image
 * coordinates, if the node accepts it. MouseUp ends the drag and reports whether the node ended
 * somewhere else, while CancelEdit puts it back where it started. Each step repaints only the
 * node's parent frame, widened by the marker size, and repaints everything when that frame is
 * empty.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Obvolin.Tracing.GeneralEditor
{
    internal class EditHelper
    {
        private INode m_Node;

        /// <summary>
        /// Read back from the node after SetInitialPosition; CancelEdit returns the node here.
        /// </summary>
        private PointF m_ptInitialPosition;
        /// <summary>
        /// Last position the node accepted; it equals the initial position until a move is
        /// accepted.
        /// </summary>
        private PointF m_ptFinalPosition;
        /// <summary>
        /// True from MouseDown until MouseUp or CancelEdit; while false, MouseMove does nothing.
        /// </summary>
        private bool m_bEditing;
        private bool m_bMoved;

        #region constructor 

        public EditHelper(INode Node)
        {
            this.m_Node = Node;

            if (Node == null)
            {
                // The node is required, because every mouse handler calls into it.
                throw new System.ArgumentNullException("Node");
            }

            this.m_bEditing = false;
            this.m_bMoved = false;
        }

        #endregion

        public void MouseDown(MouseEventArgs e, ImageMetrics Metrics, ref Cursor NewCursor, IUIApplication AppUI)
        {
            this.m_Node.SetInitialPosition(Metrics.WindowToImage(e.X, e.Y));
            this.m_ptInitialPosition = m_Node.GetPosition();
            this.m_ptFinalPosition = this.m_ptInitialPosition;

            this.m_bEditing = true;

            m_Node.GetCursor(ref NewCursor);

            if (m_Node.GetSeries() != null)
                AppUI.SelectSeries(m_Node.GetSeries());

            // optimize the redraw 
            RectangleF	rFrame = this.m_Node.GetParentBoundingRectangle();
            // Widened by the marker size so markers drawn on the frame edge are repainted too.
            rFrame.Inflate(Metrics.MarkerSizeGraph);


             
            if (rFrame.IsEmpty)
            {
                // we force a redraw of the entire thing .
                Metrics.Invalidate(true);
            }
            else
            {
                Metrics.Invalidate(rFrame, true);
            }
           
        }

        public bool MouseUp(MouseEventArgs e, ImageMetrics Metrics)
        {
            this.m_bEditing = false;

            // figure out if we've moved or not.
            this.m_bMoved = (this.m_ptInitialPosition.X != this.m_ptFinalPosition.X)
                        || (this.m_ptInitialPosition.Y != this.m_ptFinalPosition.Y);

            // optimize the redraw 
            RectangleF	rFrame = this.m_Node.GetParentBoundingRectangle();
            rFrame.Inflate(Metrics.MarkerSizeGraph);

            if (rFrame.IsEmpty)
            {
                Metrics.Invalidate(true);
            }
            else
            {
                Metrics.Invalidate(rFrame, true);
            }

            // The positions are compared exactly, so any change at all, however small, counts as a
            // move.
            return this.Moved;
        }

        public bool MouseMove(MouseEventArgs e, ImageMetrics Metrics, ref Cursor NewCursor)
        {
            if (this.m_bEditing == true)
            {
                PointF ptPosition =  Metrics.WindowToImage(e.X, e.Y);

                RectangleF	rFrame = this.m_Node.GetParentBoundingRectangle();
                rFrame.Inflate(Metrics.MarkerSizeGraph);

                // Holding Ctrl asks the node to snap the position.
                bool bSnap =(Control.ModifierKeys & Keys.Control) == Keys.Control;

                // ValidatePosition may adjust ptPosition through ref; if it refuses the move, the
                // node and the final position stay unchanged, but the cursor is still updated.
                if( m_Node.ValidatePosition(ref ptPosition, bSnap) == true )
                {
                    m_Node.SetPosition(ptPosition);
                    this.m_ptFinalPosition = ptPosition;
                
                    // optimize the redraw now that we have moved 
                    RectangleF	rFrame2 = this.m_Node.GetParentBoundingRectangle();
                    rFrame2.Inflate(Metrics.MarkerSizeGraph);

                    if (rFrame2.IsEmpty || rFrame.IsEmpty)
                    {
                        Metrics.Invalidate(true);
                    }
                    else
                    {
                        // The union covers both the old and the new place: old (0,0,10,10) and new
                        // (5,5,10,10) give (0,0,15,15).
                        Metrics.Invalidate(RectangleF.Union(rFrame, rFrame2), true);
                    }
                }
                this.m_Node.GetCursor(ref NewCursor);
            }

            // Tells the caller whether this move belonged to a drag.
            return this.m_bEditing;
        }

        public void CancelEdit()
        {
            // Only acts during a drag; it does not repaint, so that is left to the caller.
            if (this.m_bEditing == true)
            {
                this.m_Node.SetPosition(this.m_ptInitialPosition);
                this.m_bEditing = false;
                this.m_bMoved = false;
            }
        }

        /// <summary>
        /// Set by MouseUp and cleared by CancelEdit; it keeps its last value until one of them runs
        /// again.
        /// </summary>
        public bool Moved
        {
            get { return this.m_bMoved;}
        }

        public PointF InitialPosition
        {
            get { return this.m_ptInitialPosition; }
        }

        public PointF FinalPosition
        {
            get { return this.m_ptFinalPosition; }
        }

        public INode Node
        {
            get { return this.m_Node;}
        }


    }
}
