/*
 * Lets the user drag one node with the mouse and makes the move undoable. MouseDown records the
 * node's starting position and starts the drag. MouseMove checks each new position with the node
 * and moves it there. It repaints only the area around the old and new parent bounds. MouseUp
 * records one undo action if the node ended somewhere else, and CancelEdit puts the node back.
 * MouseDown must come first, because MouseMove and CancelEdit do nothing while m_bEditing is
 * false.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obvolin
{
	public class NodeEditor : IEditor
	{
		INode m_Node;
		PointF m_ptInitialPosition, m_ptFinalPosition;
		bool m_bEditing;
		UndoManager m_UndoManager;

		/// <summary>
		/// Throws ArgumentNullException when Node is null. Undo may be null, and then moves are
		/// applied but never recorded.
		/// </summary>
		public NodeEditor(INode Node, UndoManager Undo)
		{
			m_Node = Node;
			m_UndoManager = Undo;

			if(Node == null)
				throw new ArgumentNullException("Node");

			m_bEditing = false;
		}

		public bool MouseDown(System.Windows.Forms.MouseEventArgs e,
			ImageMetrics Metrics, 
			ref Cursor NewCursor,
			IUIApplication AppUI)
		{
			// The start point is read back from the node after SetInitialPosition, not taken from
			// the raw mouse point, so the undo action restores the node's own position.
			m_Node.SetInitialPosition(Metrics.WindowToImage(e.X, e.Y));
			m_ptInitialPosition = m_Node.GetPosition();
			// Final starts equal to initial, so a click with no movement records no undo action.
			m_ptFinalPosition = m_ptInitialPosition;
			m_bEditing = true;

			m_Node.GetCursor(ref NewCursor);
			
			if(m_Node.GetSeries() != null)
				AppUI.SelectSeries(m_Node.GetSeries());

			return true;
		}

		public bool MouseUp(MouseEventArgs e,
			ImageMetrics Metrics)
		{
			// Fire an undoable action
			if(m_UndoManager != null)
			{
				// Exact float comparison: any accepted move records a single action from start to
				// end, however many MouseMove steps came between.
				if(m_ptInitialPosition.X != m_ptFinalPosition.X
					|| m_ptInitialPosition.Y != m_ptFinalPosition.Y)
				{
					m_UndoManager.AddUndoableAction(new Actions.Act_MoveNode(m_UndoManager.UpdateManager,
                        m_Node, m_ptInitialPosition, m_ptFinalPosition));
				}
			}
			
			m_bEditing = false;

			return false;
		}

		public bool MouseMove(MouseEventArgs e,
			ImageMetrics Metrics)
		{
			if(m_bEditing)
			{
				RectangleF rc;
				PointF ptfNode = Metrics.WindowToImage(e.X, e.Y);

				// Captured before SetPosition, so this rectangle covers where the parent was drawn
				// before the move.
				rc = m_Node.GetParentBoundingRectangle();
				// Account for markers and line width
				rc.Inflate(Metrics.MarkerSizeGraph);

				// Holding Ctrl asks for the move to be locked to the axes. ValidatePosition may
				// adjust ptfNode through ref. When it returns false, the node and
				// m_ptFinalPosition stay as they were.
				bool bLockToAxes = (Control.ModifierKeys & Keys.Control) == Keys.Control;
				if(m_Node.ValidatePosition(ref ptfNode, bLockToAxes))
				{
					m_Node.SetPosition(ptfNode);
					m_ptFinalPosition = ptfNode;

					// Don't redraw whole series, redraw rect conatining both 
					// previous and current rects (with some margin for error).
					RectangleF rc2 = m_Node.GetParentBoundingRectangle();
					// Account for markers and line width
					rc2.Inflate(Metrics.MarkerSizeGraph);

					// An empty rectangle cannot bound the change, so the whole display is
					// repainted instead.
					if(rc2.IsEmpty || rc.IsEmpty)
					{
						Metrics.Invalidate(true);
					}
					else
					{
						Metrics.Invalidate(RectangleF.Union(rc, rc2), true);
					}
				}
			}

			return true;
		}

		public void CancelEdit()
		{
			// Only an active drag is reverted, and no undo action is recorded for it.
			if(m_bEditing)
			{
				m_Node.SetPosition(m_ptInitialPosition);
				m_bEditing = false;

			}
		}

		public bool EnableDone()
		{
			return false;
		}

		public bool OnDone()
		{
			return true;
		}

		public bool AllowNewNodes()
		{
			return true;
		}
		public bool AllowDeleteNodes()
		{
			return true;
		}

		public Cursor GetCursor()
		{
			return null;
		}
	}
}
