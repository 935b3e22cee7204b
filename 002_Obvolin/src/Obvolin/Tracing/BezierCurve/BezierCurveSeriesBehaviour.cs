namespace Obvolin.Tracing.BezierCurve
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Drawing.Drawing2D;


	using Obvolin.Tracing.GeneralEditor;
	using Obvolin.Actions;

	/// <summary>
	/// This class encapsulated the standard behaviour of a BezierCurveSeries
	/// </summary>
	public class BezierCurveSeriesBehaviour : IBehaviour, IDisposable
	{
		public const int c_nHitProximity = 3;

		private BezierCurveSeries	m_Series;
		/// <summary>
		/// Holds the right-clicked node until a menu handler runs. Every handler clears both
		/// fields, so a later menu click cannot act on a stale node.
		/// </summary>
		private BezierHitInfo		m_ContextHit;
		private IUIApplication		m_UI;

		private EditHelper			m_Editor;
		/// <summary>
		/// When true, OnMouseUp records the drag as an Act_MoveNode from the editor's initial
		/// position to its final position.
		/// </summary>
		private bool				m_bCreateMoveActionAfterEditing;

		private CaptureManager		m_Capture;

		private ContextMenu m_mnuNodeContext;
		private MenuItem m_mnuNodeSymmetrical;
		private MenuItem m_mnuNodeSmooth;
		private MenuItem m_mnuNodeCusp;
		private MenuItem m_mnuNodeDelete;
		private MenuItem m_mnuNodeEdit;

		/// <summary>
		/// Create behavoiur for this series
		/// </summary>
		/// <param name="Series">The series to create behavour for</param>
		public BezierCurveSeriesBehaviour(BezierCurveSeries Series)
		{
			m_Series = Series;
			m_ContextHit = null;
			m_UI = null;
			m_Capture = null;
			CreateContextMenu();
		}

		#region Mode stuff

		/// <summary>
		/// Is the mode allowed by this series
		/// </summary>
		/// <param name="Mode">The mode under consideration</param>
		/// <returns>Always true</returns>
		public bool ModeAllowed(EMode Mode)
		{
			return true;
		}

		#endregion

		#region Hit testing
		/// <summary>
		/// Handle a hit test bewteen the mouse clicks position and this curve series
		/// </summary>
		/// <param name="TestSeries">The series under consideration</param>
		/// <param name="ptCursor">The position of the cursor</param>
		/// <param name="Metrics">Image metrics of the current rendering state</param>
		/// <param name="bNodeWinsTie">A node wins over a handle as near as it (one lying on the node)</param>
		/// <returns>The hit information, or null if nothing was hit</returns>
		private BezierHitInfo HitTest(BezierCurveSeries TestSeries, PointF ptCursor, ImageMetrics Metrics, bool bNodeWinsTie)
		{
			float fDistance = 0.0f;
			// Reported hit distances of 100 or more are never selected.
			float fMinDist  = 100.0f;
			float fMinCurveDist = 100.0f;
			DataPoint.EPoint eTarget = DataPoint.EPoint.Data;
			DataPoint Selected = null;
			DataPoint ClosestNode = null;
			PointF ptNodeLoc;
			PointF ptControl1;
			PointF ptControl2;

			// Hidden series are never hit.
			if (TestSeries.Visibility == Series.EVisibility.Hidden)
				return null;

			RectangleF BoundingBox = TestSeries.ControlPointBounds;

			//Check if the mouse is within the points bounding box
			if (BoundingBox.IsEmpty || !BoundingBox.Contains(ptCursor))
				return null;

			BoundingBox = new RectangleF(0, 0, 0, 0);

			SeriesSegmentCollection.SeriesSegmentCollectionEnumerator segIt = null;
			for (segIt = TestSeries.Segments.GetEnumerator(); segIt.MoveNext(); )
			{
				DataPointCollection.DataPointCollectionEnumerator dataIt = null;
				for ( dataIt = segIt.Current.DataPoints.GetEnumerator(); dataIt.MoveNext();)
				{
					ptNodeLoc = dataIt.Current.Data;
					ptControl1 = dataIt.Current.ControlPoint.GetFollowingPoint(ptNodeLoc);
					ptControl2 = dataIt.Current.ControlPoint.GetTrailingPoint(ptNodeLoc);
		
					//Check the node location
					if (ImageMetrics.HitTest(ptNodeLoc, ptCursor, ref fDistance))
					{
						//Distance bias to node location
						if( fDistance < fMinDist)
						{
							fMinDist = fDistance;
							Selected = dataIt.Current;;
						}
					}

					//Check the control 1 location
					if (ImageMetrics.HitTest(ptControl1, ptCursor, ref fDistance))
					{
						if (fDistance < fMinCurveDist)
						{
							fMinCurveDist = fDistance;
							ClosestNode = dataIt.Current;
							eTarget = DataPoint.EPoint.FollowingControl;
						}
					}

					//check the control 2 location
					if (ImageMetrics.HitTest(ptControl2, ptCursor, ref fDistance))
					{
						if (fDistance < fMinCurveDist)
						{
							fMinCurveDist = fDistance;
							ClosestNode = dataIt.Current;
							eTarget = DataPoint.EPoint.TrailingControl;
						}
					}

					//Extend BoundingBox to encompass control points
					if (BoundingBox.IsEmpty)
					{
						BoundingBox = new RectangleF(ptNodeLoc.X, ptNodeLoc.Y, 1, 1);
					}
					else
					{
						Union(ref BoundingBox, ptNodeLoc);
					}

					Union(ref BoundingBox, ptControl1);
					Union(ref BoundingBox, ptControl2);
				}
			}

			//
			// Search the control points
			//
			if (ClosestNode != null && (fMinCurveDist < fMinDist || fMinCurveDist == fMinDist && !bNodeWinsTie))
				return new BezierHitInfo(BezierHitInfo.EHit.ControlPoint, ClosestNode, eTarget);

			//
			// Now search the data points, this is because they will actually be in front of the curve
			//
			if (Selected != null)
				return new BezierHitInfo(BezierHitInfo.EHit.CurvePoint, Selected, DataPoint.EPoint.Data);

			//
			// Search the curve itself
			//
			
			GraphicsPath CurvePath = TestSeries.GetPath();

			RectangleF rcCurveBounds = CurvePath.GetBounds();
			// The bounds take in the hit tolerance below, so a level or upright curve can be hit.
			rcCurveBounds.Inflate(c_nHitProximity / 2.0f, c_nHitProximity / 2.0f);
			if (rcCurveBounds.Contains(ptCursor))
			{
				// The curve counts as hit within a pen 3 units wide in image coordinates, about
				// 1.5 units either side of the outline.
				using (Pen penHit = new Pen(Color.Black, c_nHitProximity))
				if (CurvePath.IsOutlineVisible(ptCursor, penHit))
					return new BezierHitInfo(BezierHitInfo.EHit.Curve);
			}
	
			return null;
		}

		#endregion
		#region IBehaviour Members

		/// <summary>
		/// Handle the mouse down event
		/// </summary>
		/// <param name="e">The mouse event arguments</param>
		/// <param name="Metrics">Image metrics</param>
		/// <param name="NewCursor">Requsted cursor (out)</param>
		/// <param name="UI">User context</param>
		/// <returns>True if the event was handled</returns>
		public bool OnMouseDown(MouseEventArgs e, ImageMetrics Metrics, ref System.Windows.Forms.Cursor NewCursor, IUIApplication UI) 
		{
			// Add and Delete act only on the selected series. Edit acts on any visible series.
			if (UI.QueryMode() == EMode.Add || UI.QueryMode() == EMode.Delete)
			{
				if (m_Series.Selection != Series.ESelection.Selected)
					return false;
			}
			
			BezierHitInfo HitTestResult;
			PointF ptCursor = Metrics.WindowToImage(e.X, e.Y);

			if (e.Button == MouseButtons.Right)
			{
				HitTestResult = HitTest(m_Series, ptCursor, Metrics, true);
				// Any hit consumes the right click, but only a node hit opens the menu.
				if (HitTestResult != null)
				{
					if (HitTestResult.Hit == BezierHitInfo.EHit.CurvePoint)
					{
						m_ContextHit = HitTestResult;
						m_UI = UI;
						UI.ShowContextMenu(m_mnuNodeContext, new Point(e.X, e.Y)); //popup
					}
					return true;
				}
				else
				{
					return false;
				}
			}
			
			//only consider left just to be neat

			if (e.Button == MouseButtons.Left)
			{
				if (m_Editor != null) //this might happen if mouse goes down twice without first going up, unlikley but possible
				{
					m_Editor.CancelEdit();
					m_Editor = null;
				}

				// Reset before the mode switch. Each mode decides whether the drag becomes a move
				// action.
				m_bCreateMoveActionAfterEditing = false;

				HitTestResult = HitTest(m_Series, ptCursor, Metrics, UI.QueryMode() == EMode.Delete);

				switch (UI.QueryMode())
				{
					case EMode.Edit:
						//Look for hit of any type, create edit node
						if (HitTestResult != null)
						{
							if (HitTestResult.Hit == BezierHitInfo.EHit.Curve)
							{
								m_Editor = new EditHelper(new BezierNode(m_Series));
							}
							else
							{
								m_Editor = new EditHelper(new BezierDataNode(m_Series, HitTestResult.Data, HitTestResult.Target));
							}
							
						}
						// Every Edit drag is recorded for undo on mouse up.
						m_bCreateMoveActionAfterEditing = m_Editor != null;

						break;
					case EMode.Delete:
						//What was the hit?
						if (HitTestResult != null)
						{
							if (HitTestResult.Hit == BezierHitInfo.EHit.CurvePoint)
							{
								// Removal is recorded at once, and no editor is created, so mouse
								// up does nothing.
								UI.GetUndoManager().AddUndoableAction(new Act_RemoveBezierNode(UI.GetUndoManager().UpdateManager, m_Series, HitTestResult.Data));
								UI.RefreshGraph();
							}
							else if (HitTestResult.Hit == BezierHitInfo.EHit.Curve)
							{
								//this is just a singular point, so delete will work just like editting
								m_Editor = new EditHelper(new BezierNode(m_Series));
								//ignore action
							}
							else if (HitTestResult.Hit == BezierHitInfo.EHit.ControlPoint)
							{
								//delete moves the control points to the data node
								m_Editor = new EditHelper(new BezierDataNode(m_Series, HitTestResult.Data, HitTestResult.Target));
								//ignore action
							}
						}
						m_bCreateMoveActionAfterEditing = m_Editor != null;
						break;
					case EMode.Add:
						if (HitTestResult != null)
						{
							DataPoint NewNode;

							if (HitTestResult.Hit == BezierHitInfo.EHit.Curve)
							{
								//insert a new point
								Act_AddNode AddActn = new Act_AddNode(UI.GetUndoManager().UpdateManager, 
									m_Series);
								// Do returns null when no node was inserted. In that case nothing
								// is registered and nothing is dragged.
								NewNode = AddActn.Do(ptCursor);
								if (NewNode != null)
								{
									UI.GetUndoManager().AddUndoableAction(AddActn);
								}
								
								if (NewNode != null)
								{
									// Dragging the new node's following handle shapes it as part
									// of the insertion. The move flag stays false, so no separate
									// move action is recorded.
									m_Editor = new EditHelper(new BezierDataNode(m_Series, NewNode, DataPoint.EPoint.FollowingControl));
								}
								

							}
							else if (HitTestResult.Hit == BezierHitInfo.EHit.ControlPoint || 
								HitTestResult.Hit == BezierHitInfo.EHit.CurvePoint)
							{
								m_Editor = new EditHelper(new BezierDataNode(m_Series, HitTestResult.Data, HitTestResult.Target));
								// Dragging an existing node or handle in Add mode is recorded as a
								// move.
								m_bCreateMoveActionAfterEditing = true;
							}
						}
						else
						{
							// A click on empty space appends a symmetrical node to the last
							// segment. The drag then shapes its following handle without recording
							// a separate move.
							DataPoint DefaultData = new DataPoint(ptCursor, new SymmetricalControlPoint());

							//Append the new point to the last segment

							Act_AppendBezierNode Appender = new Act_AppendBezierNode(UI.GetUndoManager().UpdateManager,
								m_Series.LastSegment, DefaultData);
							
							UI.GetUndoManager().AddUndoableAction(Appender);

							m_Editor = new EditHelper(new BezierDataNode(m_Series, DefaultData, DataPoint.EPoint.FollowingControl));
						}
						break;
				}

				//PERFORM Main mouse down code after mode specific actions
				if (m_Editor != null)
				{
					// Runs after the mode switch, so the editor receives the press only once it is
					// configured.
					m_Editor.MouseDown(e, Metrics, ref NewCursor, UI);
				}

				return true;
			}
			return false;
		}//OnMouseDown

		/// <summary>
		/// Handle the mouse up event
		/// </summary>
		/// <param name="e">The mouse event arguments</param>
		/// <param name="Metrics">Image metrics</param>
		/// <param name="NewCursor">Requsted cursor (out)</param>
		/// <param name="UI">User context</param>
		/// <returns>True if the event was handled</returns>
		public bool OnMouseUp(MouseEventArgs e, ImageMetrics Metrics, ref System.Windows.Forms.Cursor NewCursor, IUIApplication UI)
		{
			if (m_Editor != null)
			{
				m_Editor.MouseUp(e, Metrics);				

				if (m_bCreateMoveActionAfterEditing)
				{
					UI.GetUndoManager().AddUndoableAction(
						new Act_MoveNode(UI, m_Editor.Node, m_Editor.InitialPosition, m_Editor.FinalPosition));
				}
				// The editor is cleared after every release, whether or not a move was recorded.
				m_Editor = null;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Handle the MouseMove event
		/// </summary>
		/// <param name="e">The mouse event arguments</param>
		/// <param name="Metrics">Image metrics</param>
		/// <param name="NewCursor">Requsted cursor (out)</param>
		/// <param name="UI">User context</param>
		/// <returns>True if the event was handled</returns>
		public bool OnMouseMove(MouseEventArgs e, ImageMetrics Metrics, ref System.Windows.Forms.Cursor NewCursor, IUIApplication UI)
		{
			if (m_Editor != null)
			{
				// While dragging, the editor handles every move and no hit test is done.
				return m_Editor.MouseMove(e, Metrics, ref NewCursor);
			}

			if (UI.QueryMode() == EMode.Add || UI.QueryMode() == EMode.Delete)
			{
				if (m_Series.Selection != Series.ESelection.Selected)
					return false;
			}

			BezierHitInfo HitTestResult;
			PointF ptCursor = Metrics.WindowToImage(e.X, e.Y);

			HitTestResult = HitTest(m_Series, ptCursor, Metrics, UI.QueryMode() == EMode.Delete);
			
			if (HitTestResult != null)
			{
				NewCursor = HitTestResult.GetCursor(UI.QueryMode());
			}
			
			// In Add mode GetCursor never returns null. NewCursor is still null here only when
			// nothing was hit and the caller passed none, so the append cursor shows over empty
			// space.
			if (NewCursor == null && UI.QueryMode() == EMode.Add && m_Series.Selection == Series.ESelection.Selected)
			{
				NewCursor = ObvolinCursors.BezierAppendPoint;
				return true;
			}
			
			return (HitTestResult != null);
		}

		#endregion

		#region Private Helper Function
		/// <summary>
		/// Calculate smallest rectangle that will bound a rectangle and point
		/// </summary>
		/// <param name="rc">The rectangle to enlarge</param>
		/// <param name="pt">The point that should be bound by the rectangle</param>
		private void Union(ref RectangleF rc, PointF pt)
		{
			// Grows rc to include pt. The width is widened before X moves so the right edge stays
			// fixed. For example, (2,2,4,4) with (0,3) gives X 0 and width 6.
			if (pt.X < rc.Left)
			{
				rc.Width = rc.Right - pt.X;
				rc.X = pt.X;
			}
			else if (pt.X > rc.Right)
			{
				rc.Width = pt.X - rc.Left;
			}

			if (pt.Y < rc.Top)
			{
				rc.Height = rc.Bottom - pt.Y;
				rc.Y = pt.Y;
			}
			else if (pt.Y > rc.Bottom)
			{
				rc.Height = pt.Y - rc.Top;
			}
		}
		#endregion

		#region Context menu stuffs
		private void CreateContextMenu() 
		{		
			m_mnuNodeContext = new ContextMenu();
			m_mnuNodeSymmetrical = new MenuItem();
			m_mnuNodeSmooth = new MenuItem();
			m_mnuNodeCusp = new MenuItem();
			m_mnuNodeDelete = new MenuItem("Delete Node", new EventHandler(OnPopupNodeDelete));
			m_mnuNodeEdit = new MenuItem("Edit Node", new EventHandler(OnPopupNodeEdit));

			m_mnuNodeContext.MenuItems.AddRange(new MenuItem[] {m_mnuNodeSymmetrical, m_mnuNodeSmooth, m_mnuNodeCusp, new MenuItem("-"), m_mnuNodeDelete, m_mnuNodeEdit});
			m_mnuNodeContext.Popup += new EventHandler(OnPopupNodeContextMenu);
			
			// The three node-type items act as radio items. Their checks are set in
			// OnPopupNodeContextMenu from the node's current type.
			m_mnuNodeSymmetrical.Index = 0;
			m_mnuNodeSymmetrical.RadioCheck = true;
			m_mnuNodeSymmetrical.Text = "Symmetrical";
			m_mnuNodeSymmetrical.Click += new EventHandler(OnNodeSymmetrical);
			
			m_mnuNodeSmooth.Index = 1;
			m_mnuNodeSmooth.RadioCheck = true;
			m_mnuNodeSmooth.Text = "Smooth";
			m_mnuNodeSmooth.Click += new EventHandler(OnNodeSmooth);
			
			m_mnuNodeCusp.Index = 2;
			m_mnuNodeCusp.RadioCheck = true;
			m_mnuNodeCusp.Text = "Cusp";
			m_mnuNodeCusp.Click += new EventHandler(OnNodeCusp);
		}

		private void OnPopupNodeEdit(object sender, System.EventArgs e) 
		{
			if (m_ContextHit != null && m_UI != null)
			{
				dlgEditPoint EditDialog = new dlgEditPoint(m_Series, m_ContextHit.Data.Data);

				if (EditDialog.ShowDialog(m_UI.MainWindow) == DialogResult.OK)
				{
					PointF ptNewLocation = EditDialog.Position;
					// The undo action is built while Data still holds the old position. PointF is
					// a value type, so that value is captured before the assignment below.
					m_UI.GetUndoManager().AddUndoableAction(new Act_MoveNode(m_UI, 
						new BezierDataNode(m_Series, m_ContextHit.Data, DataPoint.EPoint.Data), m_ContextHit.Data.Data, ptNewLocation));
					m_ContextHit.Data.Data = ptNewLocation;
				}
				EditDialog.Dispose();
				
				// The graph is refreshed and the context cleared even when the dialog is
				// cancelled.
				m_UI.RefreshGraph();

				m_ContextHit = null;
				m_UI = null;
			}
		}

		private void OnPopupNodeDelete(object sender, System.EventArgs e) 
		{
			if (m_ContextHit != null && m_UI != null)
			{

				m_UI.GetUndoManager().AddUndoableAction(new Act_RemoveBezierNode(m_UI.GetUndoManager().UpdateManager, 
					m_Series, m_ContextHit.Data));
				m_UI.RefreshGraph();
				m_ContextHit = null;
				m_UI = null;
			}
		}

		private void OnPopupNodeContextMenu(object sender, System.EventArgs e) 
		{
			if (m_ContextHit != null)
			{
				ControlPointBase.EType NodeType = m_ContextHit.Data.ControlPoint.GetControlPointType();

				m_mnuNodeSymmetrical.Checked = NodeType == ControlPointBase.EType.Symmetrical;
				m_mnuNodeSmooth.Checked = NodeType == ControlPointBase.EType.Smooth;
				m_mnuNodeCusp.Checked = NodeType == ControlPointBase.EType.Cusp;
			}
		}

		private void OnNodeSymmetrical(object sender, System.EventArgs e) 
		{
			if (m_ContextHit != null && m_UI != null)
			{
				// The new control point is built from the current one, and the type change is
				// recorded as an undoable action.
				m_UI.GetUndoManager().AddUndoableAction(new Act_ChangeNodeType(m_UI.GetUndoManager().UpdateManager,
					m_ContextHit.Data, new SymmetricalControlPoint(m_ContextHit.Data.ControlPoint)));
				m_UI.RefreshGraph();
				m_ContextHit = null;
				m_UI = null;
			}
		}

		private void OnNodeSmooth(object sender, System.EventArgs e) 
		{
			if (m_ContextHit != null && m_UI != null)
			{
				m_UI.GetUndoManager().AddUndoableAction(new Act_ChangeNodeType(m_UI.GetUndoManager().UpdateManager,
					m_ContextHit.Data, new SmoothControlPoint(m_ContextHit.Data.ControlPoint)));
				m_UI.RefreshGraph();
				m_ContextHit = null;
				m_UI = null;
			}
		}

		private void OnNodeCusp(object sender, System.EventArgs e) 
		{
			if (m_ContextHit != null && m_UI != null)
			{
				m_UI.GetUndoManager().AddUndoableAction(new Act_ChangeNodeType(m_UI.GetUndoManager().UpdateManager,
					m_ContextHit.Data, new CuspControlPoint(m_ContextHit.Data.ControlPoint)));
				m_UI.RefreshGraph();
				m_ContextHit = null;
				m_UI = null;
			}
		}
		#endregion

		public void Dispose()
		{
			m_mnuNodeCusp.Dispose();
			m_mnuNodeSmooth.Dispose();
			m_mnuNodeSymmetrical.Dispose();
			m_mnuNodeContext.Dispose();
			// m_Capture is never assigned in the code here and can be null.
			if (m_Capture != null)
				m_Capture.Dispose();
		}
	}
}
