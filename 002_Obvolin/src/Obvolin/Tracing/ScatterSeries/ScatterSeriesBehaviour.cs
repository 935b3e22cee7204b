/*
 * Turns mouse events on a graph window into changes to the points of one scatter series. Each
 * handler converts the cursor to image coordinates through ImageMetrics and finds the nearest
 * point with HitTest, then acts according to the UI mode: Edit hands the point to an EditHelper,
 * while Delete and Add record undoable actions. A left press creates the editor, later moves are
 * forwarded to it, and the release records an Act_MoveNode and drops it, so the handlers rely on
 * down, move, up arriving in that order. A right click on a point stores the point index and UI
 * for the context menu handlers, which use them once and reset them.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

// Actions
using Obvolin.Actions;
using Obvolin.Tracing.GeneralEditor;

namespace Obvolin.Tracing.ScatterSeries
{
    class ScatterSeriesBehaviour : IBehaviour
    {        
        private ScatterSeries m_Series;
        private IUIApplication m_UI;
        /// <summary>
        /// Index of the point under the last right click, read by the context menu handlers, which
        /// set it back to -1 once used.
        /// </summary>
        private int m_nPointHit;

		private EditHelper m_Editor;
		/// <summary>
		/// Set only when a left press in Edit mode hit a point; tells OnMouseUp to record the
		/// finished drag as an Act_MoveNode.
		/// </summary>
		private bool m_bCreateMoveActionAfterEditing;
		/// <summary>
		/// Built once in the constructor and shown for every right click on a point of this series.
		/// </summary>
		private ContextMenu m_mnuNodeContext;		


        public ScatterSeriesBehaviour(ScatterSeries Series)
        {
            m_Series = Series;	
			m_Editor = null;
			CreateContextMenu();
        }

        // ------------------------------------------
        // Host Implementation
        // ------------------------------------------

        private int HitTest(PointF ptCursor, ImageMetrics Metrics)
        {
            // If the series is hidden it can't be clicked on.
            if (m_Series.Visibility == Series.EVisibility.Hidden) return -1;

            // Compare bounding rects to see if we are comparing 
            // against the objects we think we are.
            // If we don't do this, we could be comparing against a 
            // series that we think we overlap in space with, but actually don't.
			RectangleF rcParentBounds = m_Series.GetParentBoundingRectangle();			
			// Inflate grows each side by the marker size in image units, so a point on the edge of
			// the bounds can still be hit by a cursor just outside it.
			rcParentBounds.Inflate(Metrics.MarkerSizeGraph);
			// Quick rejection before scanning every point; an empty bounding rectangle also
			// returns -1.
			if (rcParentBounds.IsEmpty || !rcParentBounds.Contains(ptCursor) ) return -1;

			float fMetricHit;
            // Starts at MaxValue so the first point always becomes the candidate; with no points
            // nCurrentHit stays -1 and the threshold test below fails.
            float fMetric = Single.MaxValue;
			int nPoint = 0;
			int nCurrentHit = -1;
			foreach (PointF pt in m_Series.Points)
			{
				// Convert to distance squared.
				fMetricHit = ( pt.X - ptCursor.X ) * ( pt.X - ptCursor.X ) +
							 ( pt.Y - ptCursor.Y ) * ( pt.Y - ptCursor.Y ) ;				
				// Strict less-than, so on equal distances the earlier index wins.
				if (fMetricHit < fMetric)
                {
                    fMetric = fMetricHit;
					nCurrentHit = nPoint;
                }
				nPoint++;
			}

            // Calculate the metric that defines an overlap.
    		SizeF szMetric = new SizeF(5.0f, 5.0f);
            // A 5 by 5 pixel box in image units; the squared distance is compared with its area,
            // e.g. 10 by 10 image units gives 100, a hit radius of 10.
            szMetric = Metrics.WindowToImage(szMetric);
			if (fMetric < szMetric.Width * szMetric.Height) return nCurrentHit;			
			return -1;
        }

        public bool OnMouseDown(MouseEventArgs e, ImageMetrics Metrics, ref System.Windows.Forms.Cursor NewCursor, IUIApplication UI)
        {
            // Add and Delete act only on the selected series.
            if ( (UI.QueryMode() == EMode.Add || UI.QueryMode() == EMode.Delete) &&
                m_Series.Selection != Series.ESelection.Selected) return false;

			PointF ptCursorLocation = Metrics.WindowToImage(e.X, e.Y);
            
			// A right press on a point keeps the index and UI for the menu handlers; a miss
			// returns false.
			if (e.Button == MouseButtons.Right)
			{
                int nPoint = HitTest(ptCursorLocation, Metrics);
                if (nPoint != -1)
                {
                    m_nPointHit = nPoint;
                    m_UI = UI;
                    UI.ShowContextMenu(m_mnuNodeContext, new Point(e.X, e.Y));	
                    return true;            
                }
                return false;
            }

            if (e.Button == MouseButtons.Left)
            {
				// An editor left over from an earlier press is cancelled before anything else, so
				// only one drag is live at a time.
				if (m_Editor != null)
				{
					m_Editor.CancelEdit();
					m_Editor = null;
				}
                // Cleared on every left press so only an Edit-mode hit below can set it.
                m_bCreateMoveActionAfterEditing = false;

                int nPoint = HitTest(ptCursorLocation, Metrics);

				switch (UI.QueryMode())
				{
				case EMode.Edit:
					if (nPoint != -1)
					{
						m_Editor = new EditHelper(new ScatterDataNode(m_Series, nPoint));
						m_bCreateMoveActionAfterEditing = true;
					}
					break;
 
				case EMode.Delete:
                    if (nPoint != -1)
                    {
                        // Remove it
                        IAction DeleteAction = new Act_RemoveScatterNode(UI.GetUndoManager().UpdateManager, m_Series, nPoint);
                        // Recording the action also clears the redo history; the graph is redrawn
                        // afterwards.
                        UI.GetUndoManager().AddUndoableAction(DeleteAction);
                        UI.RefreshGraph();
                    }
					break;

				// Add needs no hit: the new point goes at the cursor position already converted to
				// image coordinates.
				case EMode.Add:
					{
						// Add a new point to the end.
						Act_AppendScatterNode Action = new Act_AppendScatterNode(UI.GetUndoManager().UpdateManager, m_Series, ptCursorLocation);
                        UI.GetUndoManager().AddUndoableAction(Action);
						UI.RefreshGraph();
					}
					break;
				}

                // The new editor gets this same press so its drag starts from the cursor position.
                if ( m_Editor != null )
                {
                    m_Editor.MouseDown(e, Metrics, ref NewCursor, UI);
                }

				// A left press that passed the mode check is reported handled even when no point
				// was hit.
				return true;
            }
            return false;
        }

        public bool OnMouseUp(MouseEventArgs e, ImageMetrics Metrics, ref System.Windows.Forms.Cursor NewCursor, IUIApplication UI)
        {
            if (m_Editor != null)
            {
                // The editor sees the release before its initial and final positions are read for
                // the move action.
                m_Editor.MouseUp(e, Metrics);
				if (m_bCreateMoveActionAfterEditing)
				{
					Act_MoveNode Action = new Act_MoveNode(UI, m_Editor.Node, m_Editor.InitialPosition, m_Editor.FinalPosition);
					UI.GetUndoManager().AddUndoableAction(Action);
				}
                // Dropping the editor returns later moves to hit testing.
                m_Editor = null;
                return true;
            }
            return false;
        }

        public bool OnMouseMove(MouseEventArgs e, ImageMetrics Metrics, ref System.Windows.Forms.Cursor NewCursor, IUIApplication UI)
        {
			// While dragging, every move goes to the editor, skipping the mode check and hit test.
			if (m_Editor != null)
			{
				return m_Editor.MouseMove(e, Metrics, ref NewCursor);
			}
            
            // Add and Delete act only on the selected series.
            if ( (UI.QueryMode() == EMode.Add || UI.QueryMode() == EMode.Delete) &&
                m_Series.Selection != Series.ESelection.Selected) return false;

			PointF ptCursorLocation = Metrics.WindowToImage(e.X, e.Y);
            int nPoint = HitTest(ptCursorLocation, Metrics);

            if (nPoint != -1)
            {
                // Show the cursor depending on the mode.
                if (UI.QueryMode() != EMode.Delete)
                    NewCursor = ObvolinCursors.ScatterNodeHit;                    
                else
                    NewCursor = ObvolinCursors.ScatterRemoveModeHit;
            }
            
            // Applies only when neither the hit above nor the caller has set a cursor yet.
            if (NewCursor == null && UI.QueryMode() == EMode.Add && m_Series.Selection == Series.ESelection.Selected)
            {
                // Show the cursor indicating we're in add mode
                NewCursor = ObvolinCursors.ScatterAddMode;
                return true;
            }
            
            return (nPoint != -1);
        }

        /// <summary>
        /// Create mouse popup menu when right-clicking on a node.
        /// </summary>
        private void CreateContextMenu()
        {
            // Create the general context menu.
            m_mnuNodeContext = new ContextMenu();				
            m_mnuNodeContext.MenuItems.AddRange( new MenuItem[] {
                new MenuItem("Delete Node", new EventHandler(OnPopupNodeDelete) ),
                new MenuItem("Edit Node", new EventHandler(OnEditNodePosition) ) } );
        }

        /// <summary>
        /// Popup menu delete node event.
        /// </summary>
        private void OnPopupNodeDelete(object sender, EventArgs e)
        {
            // Both are set only by a right click that hit a point, and are reset after each use.
            if (m_nPointHit != -1 && m_UI != null)
            {
                // Remove it
                IAction DeleteAction = new Act_RemoveScatterNode(m_UI.GetUndoManager().UpdateManager, m_Series, m_nPointHit);
                m_UI.GetUndoManager().AddUndoableAction(DeleteAction);
                m_UI.RefreshGraph();

                m_nPointHit = -1;
                m_UI = null;
            }	
        }

        /// <summary>
        /// Popup menu edit node event.
        /// </summary>
        private void OnEditNodePosition(object sender, EventArgs e)
        {
            if (m_nPointHit != -1 && m_UI != null)
            {
                dlgEditPoint dlg = new dlgEditPoint(m_Series, m_Series.Points[m_nPointHit]);
                if (dlg.ShowDialog(m_UI.MainWindow) == DialogResult.OK)
                {
                    // The undo action must be built before Update, because it reads the old
                    // position from m_Series.Points[m_nPointHit].
                    PointF ptNewPosition = dlg.Position;

                    // Create undo action
                    m_UI.GetUndoManager().AddUndoableAction(new Act_MoveNode(m_UI, new ScatterDataNode(m_Series, m_nPointHit), 
                                                                m_Series.Points[m_nPointHit], ptNewPosition ) );

                    // Execute the move.
                    m_Series.Update(m_nPointHit, ptNewPosition);
                }
                // Runs whether the dialog was accepted or cancelled; the refresh and reset below
                // also run in both cases.
                dlg.Dispose();

                m_UI.RefreshGraph();

                m_nPointHit = -1;
                m_UI = null;
            }	
        }  
    }
}
