using System;
using System.Windows.Forms;
using System.Drawing;

namespace Obvolin
{
	/// <summary>
	/// Summary description for NodeAdder.
	/// </summary>
	public class NodeAdder : IEditor
	{
        public NodeAdder( UIObjectManager UIObjects, UndoManager Undo )
        {
			m_UIObjects = UIObjects;
			m_UndoManager = Undo;
			m_AddCursor = new Cursor( this.GetType(), "Cursors.Node Adder.cur" );
			m_AddHitCursor = new Cursor( this.GetType(), "Cursors.Node Adder Hit.cur" );
			m_CurrentCursor = m_AddCursor;
			m_bTrackingControlPoint = false;
		}

		public bool MouseDown(MouseEventArgs e, ImageMetrics Metrics, ref Cursor NewCursor, IUIApplication AppUI)
		{
			// Convert the screen co-ords to image co-ords
			PointF ptTest = Metrics.WindowToImage( e.X, e.Y );

			// Go through all the objects, looking for ones that we might be able to
			// add nodes to. We want the nodes to appear in visual order, so iterate
			// from 0 to n.
			UIObjectCollection.UIObjectCollectionEnumerator UIEnum = m_UIObjects.GetEnumerator();
			HitResult TopmostResult = null;
			HitResult Where = null;
			while( UIEnum.MoveNext() )
			{
				if( UIEnum.Current.Behaviour.HitTest( UIEnum.Current.Object, ptTest, ref( Where ) ) )
				{
					// The test is strictly greater, so among equal priorities the first object in
					// enumeration order keeps the hit.
					if( ( TopmostResult == null ) || ( Where.Priority > TopmostResult.Priority ) )
					{
						TopmostResult = Where;
					}
				}
			}
			
			// If nothing was hit, don't worry about it. If something was, determine if
			// we can add a node there.
			if( TopmostResult != null && TopmostResult.Priority == HitResult.nPr_Series )
			{
				// Only a topmost hit of priority 400 adds a node. A higher-priority hit on top
				// blocks adding, even when a 400 hit lies beneath it.
				Series ActiveSeries = (Series)TopmostResult.HitObject;
				SeriesHitInfo HitInfo = (SeriesHitInfo)TopmostResult.HitObjectInfo;
				AppUI.SelectSeries(ActiveSeries);
				
				DataPoint pt;
				Actions.Act_AddNode act = new Actions.Act_AddNode( m_UndoManager.UpdateManager, ActiveSeries );
				pt = act.Do( ptTest );
				// The action is recorded only when Do returned a node. A null result leaves
				// nothing to undo and starts no drag.
				if( pt != null ) m_UndoManager.AddUndoableAction( act );
				if( pt != null )
				{
					// Keep the new node and its control point so that dragging before mouse-up
					// shapes the node just added.
					m_bTrackingControlPoint = true;
					m_ptNode = pt.Data;
					m_ControlPoint = pt.ControlPoint;
				}

				Metrics.Invalidate();
			}
			// Returns true whether or not a node was added.
			return true;
		}

		public bool MouseUp(MouseEventArgs e, ImageMetrics Metrics)
		{
			m_bTrackingControlPoint = false;
			return true;
		}

		public bool MouseMove(MouseEventArgs e, ImageMetrics Metrics)
		{
			if( m_bTrackingControlPoint )
			{
				PointF ptMove = Metrics.WindowToImage( e.X, e.Y );
				m_ControlPoint.SetTrailingPoint( m_ptNode, ptMove );
				Metrics.Invalidate( true );
			}
			else
			{
				// Determine if the cursor is over one of the 'add here' areas
				PointF ptTest = new PointF( 0, 0 );

				IBehaviour Behaviour = null;
				HitResult Result = m_UIObjects.HitTest( e.X, e.Y, ref ptTest, ref Behaviour, Metrics );
				// Mirrors the priority-400 test in MouseDown, but goes through the manager's hit
				// test from window coordinates.
				if (Result != null && Result.Priority == HitResult.nPr_Series)
				{
				m_CurrentCursor = m_AddHitCursor;
				}
				else
				{
				m_CurrentCursor = m_AddCursor;
				}
				
			}
			return true;
		}

		public bool EnableDone()
		{
			return true;
		}

		public bool OnDone()
		{
			return true;
		}

		public void CancelEdit()
		{
		}

		public Cursor GetCursor()
		{
			return m_CurrentCursor;
		}

		public bool AllowNewNodes()
		{
			return true;
		}

		public bool AllowDeleteNodes()
		{
			return true;
		}

		#region Member variables
		private UIObjectManager m_UIObjects;
		private UndoManager m_UndoManager;
		private Cursor m_CurrentCursor;
		private Cursor m_AddCursor;
		private Cursor m_AddHitCursor;
		private bool m_bTrackingControlPoint;
		private PointF m_ptNode;
		private IControlPoint m_ControlPoint;
		#endregion
	}
}
