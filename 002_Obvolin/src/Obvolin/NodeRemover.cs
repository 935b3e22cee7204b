using System;
using System.Windows.Forms;
using System.Drawing;

namespace Obvolin
{
	/// <summary>
	/// Summary description for NodeRemover.
	/// </summary>
	public class NodeRemover : IEditor
	{
        public NodeRemover( UIObjectManager UIObjects, UndoManager Undo )
        {
			m_UIObjects = UIObjects;
			m_UndoManager = Undo;
			m_NormalCursor = new Cursor( this.GetType(), "Cursors.Node Remover.cur" );
			m_HitCursor = new Cursor( this.GetType(), "Cursors.Node Remover Hit.cur" );
			m_CurrentCursor = m_NormalCursor;
		}
		

		// Performs a hit test. If a node is hit, true is returned.
		private bool HitTest( PointF ptTest, ref Series HitSeries, ref SeriesHitInfo HitInfo )
		{
			// Search through all the objects, looking for nodes that we might be able to
			// remove. Iterate from 0 to n so the topmost hit wins.
			UIObjectCollection.UIObjectCollectionEnumerator UIEnum = m_UIObjects.GetEnumerator();
			HitResult TopmostResult = null;
			HitResult Where = null;
			while( UIEnum.MoveNext() )
			{
				if( UIEnum.Current.Behaviour.HitTest( UIEnum.Current.Object, ptTest, ref( Where ) ) )
				{
					// The test is strictly greater, so on equal priority the earlier object in
					// enumeration order wins.
					if( ( TopmostResult == null ) || ( Where.Priority > TopmostResult.Priority ) )
					{
						TopmostResult = Where;
					}
				}
			}
			
			// Only priority 505 or 506 counts as removable. A topmost hit of any other priority
			// blocks removal, even when a removable node lies beneath it.
			if( ( TopmostResult != null ) && ( TopmostResult.Priority == HitResult.nPr_SeriesPoint || TopmostResult.Priority == HitResult.nPr_SeriesControlPoint ) )
			{
				HitSeries = (Series)TopmostResult.HitObject;
				HitInfo = (SeriesHitInfo)TopmostResult.HitObjectInfo;
				return true;
			}
			else
			{
				return false;
			}
		}
		
		public bool MouseDown(MouseEventArgs e, ImageMetrics Metrics, ref Cursor NewCursor, IUIApplication AppUI)
		{
			Series HitSeries = null;
			SeriesHitInfo HitInfo = null;
			// Hit testing works in image coordinates, so the window point is converted first.
			if( HitTest( Metrics.WindowToImage( e.X, e.Y ), ref HitSeries, ref HitInfo ) )
			{
				AppUI.SelectSeries(HitSeries);
				// No Do call is made here, unlike NodeAdder. The action is only handed to the undo
				// manager.
				m_UndoManager.AddUndoableAction(new Actions.Act_RemoveNode( m_UndoManager.UpdateManager, HitSeries, HitInfo.m_Data ) );
				Metrics.Invalidate();
			}	

			return true;
		}

		public bool MouseUp(MouseEventArgs e, ImageMetrics Metrics)
		{
			return true;
		}

		// MouseMove.
		// Checks for hit tests on each node and sets the mouse cursor as necessary.
		public bool MouseMove(MouseEventArgs e, ImageMetrics Metrics)
		{
			Series HitSeries = null;
			SeriesHitInfo HitInfo = null;
			// Uses the same hit test as MouseDown, so the hit cursor shows exactly where a click
			// would remove a node.
			if( HitTest( Metrics.WindowToImage( e.X, e.Y ), ref HitSeries, ref HitInfo ) )
			{
				m_CurrentCursor = m_HitCursor;
			}
			else
			{
				m_CurrentCursor = m_NormalCursor;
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

		UIObjectManager m_UIObjects;
		UndoManager		m_UndoManager;
		Cursor			m_CurrentCursor;
		Cursor			m_NormalCursor;
		Cursor			m_HitCursor;
	}
}
