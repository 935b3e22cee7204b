using System;
using System.Windows.Forms;
using System.Drawing;

namespace Obvolin
{
	/// <summary>
	/// Summary description for NodeEditor.
	/// </summary>
	public class NodeEditor : IEditor
	{
		//*********************************************************************
		//
		//								NodeEditor::NodeEditor()
		//
		//*********************************************************************
		public NodeEditor(INode Node, UndoManager Undo)
		{
			m_Node = Node;
			m_UndoManager = Undo;
			// A null node throws here. Every other method uses m_Node without a check.
			if( Node == null ) throw( new ArgumentNullException("Node") );
			m_bEditing = false;
		}
		//*********************************************************************
		//
		//								NodeEditor::MouseDown()
		//
		//*********************************************************************
		public bool MouseDown(MouseEventArgs e, ImageMetrics Metrics, ref Cursor NewCursor, IUIApplication AppUI)
		{
			// Convert screen to image co-ords
			m_Node.SetInitialPosition( Metrics.WindowToImage( e.X, e.Y ) );
			// The initial position is read back from the node after SetInitialPosition, so it is
			// what the node reports rather than the pointer point itself.
			m_ptInitialPosition = m_Node.GetPosition();
			// Final starts equal to initial, so a click with no accepted movement records no undo
			// action.
			m_ptFinalPosition = m_ptInitialPosition;
			m_bEditing = true;
			m_Node.GetCursor(ref NewCursor);
			
			if(m_Node.GetSeries() != null)
			{
			  AppUI.SelectSeries(m_Node.GetSeries());
			}

			return true;
		}


		//*********************************************************************
		//
		//								NodeEditor::MouseUp()
		//
		//*********************************************************************
		public bool MouseUp(MouseEventArgs e, ImageMetrics Metrics)
		{
			// Without an undo manager the move still stands but cannot be undone.
			if( m_UndoManager != null )
			{
				// Only a real change of position is recorded. One action covers the whole drag
				// from start to end, not each mouse move.
				if( ( m_ptInitialPosition.X != m_ptFinalPosition.X ) ||	( m_ptInitialPosition.Y != m_ptFinalPosition.Y ) )
				{
					m_UndoManager.AddUndoableAction( new Actions.Act_MoveNode( m_UndoManager.UpdateManager, m_Node, m_ptInitialPosition, m_ptFinalPosition ) );
				}
			}
			m_bEditing = false;
			return false;
		}


		//*********************************************************************
		//
		//								NodeEditor::MouseMove()
		//
		//*********************************************************************
		public bool MouseMove(MouseEventArgs e, ImageMetrics Metrics)
		{
			if( m_bEditing )
			{
				// Convert screen to image co-ordnates
				PointF ptMove = Metrics.WindowToImage( e.X, e.Y );
				// Bounds are taken before the move so that the old area is repainted as well as
				// the new one.
				RectangleF rcBeforeMove = m_Node.GetParentBoundingRectangle();

				// Validate the new position
				if( m_Node.ValidatePosition( ptMove ) )
				{
					// Set the new position
					m_Node.SetPosition( ptMove );
					// Only accepted positions update this. A rejected position leaves the node and
					// the final position at the last valid point.
					m_ptFinalPosition = ptMove;

					// Work out the area that needs to be updated.
					RectangleF rcAfterMove = m_Node.GetParentBoundingRectangle();
					if( rcAfterMove.IsEmpty || rcBeforeMove.IsEmpty )
					{
						// Instead of unioning to an empty RectangleF, just invalidate the
						// entire picture
						Metrics.Invalidate( true );
					}
					else
					{
						// Work out union of the dirty rectangles and do a partial redraw
						Metrics.Invalidate( RectangleF.Union( rcBeforeMove, rcAfterMove ), true );
					}
				}
			}

			// Always return true
			return true;
		}


		//*********************************************************************
		//
		//								NodeEditor::CancelEdit()
		//
		//*********************************************************************
		public void CancelEdit()
		{
			// If we were editing a node, restore it to its original position
			if( m_bEditing )
			{
				// Cancelling restores the node and records nothing, because actions are only added
				// at mouse-up.
				m_Node.SetPosition( m_ptInitialPosition );
				m_bEditing = false;
			}
		}


		//*********************************************************************
		//
		//								NodeEditor::EnableDone()
		//
		//*********************************************************************
		public bool EnableDone()
		{
			// Assume that node editor is always busy.
			//
			// Don't actually see why anyone would want to turn the Done button
			// on while moving a node around.
			//
			return false;
		}

		//*********************************************************************
		//
		//								NodeEditor::OnDone()
		//
		//*********************************************************************
		public bool OnDone()
		{
			// Return true on done
			return true;
		}


		//*********************************************************************
		//
		//								NodeEditor::AllowNewNodes()
		//
		//*********************************************************************
		public bool AllowNewNodes()
		{
			// Return true to allow new nodes
			return true;
		}


		//*********************************************************************
		//
		//								NodeEditor::AllowDeleteNodes()
		//
		//*********************************************************************
		public bool AllowDeleteNodes()
		{
			// Return true to allow node deletions
			return true;
		}


		public Cursor GetCursor()
		{
			// No cursor of its own. MouseDown supplies the node's cursor through NewCursor
			// instead.
			return null;
		}

		private INode m_Node;
		private PointF m_ptInitialPosition;	// the position of the node when editing began
		private PointF m_ptFinalPosition;		// the position of the node when editing ended
		private bool m_bEditing;
		private UndoManager m_UndoManager;
	}
}
