using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Obvolin
{
	/// Class		:	SeriesVisualStyle
	/// Description :	Graphical presentation of series object.
	///
	public class SeriesVisualStyle : IVisualStyle
	{
		static	IVisualStyle		m_Standard = null;
		
		/// <summary>
		/// The style has no instance fields, so one lazily created instance is shared by every
		/// series.
		/// </summary>
		public static	IVisualStyle Standard()
		{
			if (m_Standard == null)
				m_Standard = new SeriesVisualStyle();
			return m_Standard;
		}	

		/// <summary>
		/// Implementation of IVisualStyle interface
		/// </summary>
		/// <param name="dc">Device context to draw on</param>
		/// <param name="oObject">Series object to draw</param>
		/// <param name="Metrics">Physical dimensions and magnification of display surface</param>
		/// <param name="Options">Display options for object</param>
		///
		
		public void Draw(Graphics dc, object oObject, ImageMetrics Metrics, DisplayOptions Options)
		{
			Series 					sSeries = (Series) oObject;
			Pen						penSeries = new Pen (sSeries.Colour, 1.0F);
			GraphicsPath			gp = sSeries.GetPath();
			
			// Maps the current view onto the target window so everything below is drawn in image
			// coordinates.
			using (Matrix mx = new Matrix(Metrics.CurrentView, Metrics.GetTargetWindow()))
				dc.Transform = mx;
			
			if (sSeries.Opaque == false)
			{
				// An alpha of 120 out of 255 draws a non-opaque series at a little under half
				// strength.
				penSeries.Color = Color.FromArgb (120, penSeries.Color);
			}
			
			// Draw the interpolated path

			dc.DrawPath(penSeries, gp);
			penSeries.Dispose();
			
			// Draw the end points.
			
			SeriesSegmentCollection.SeriesSegmentCollectionEnumerator segment;
			DataPointCollection.DataPointCollectionEnumerator point;
			PointF					ptData;
			PointF					ptForward;
			PointF					ptTrailing;
			SizeF					szMarker;

			szMarker = Metrics.WindowToImage (new SizeF (6.0F, 4.0F));
			szMarker.Width = Math.Abs (szMarker.Width);
			szMarker.Height = Math.Abs (szMarker.Height);

			// A pen width of zero draws one device pixel wide whatever scale the transform
			// applies.
			Pen penControl = new Pen (Color.Black, 0.0F);
			Pen penConnect = new Pen (Color.Blue);
			penConnect.DashStyle = DashStyle.Dash;
			Brush	bshDataPoint = new SolidBrush (Color.Black);

			for (segment = sSeries.Segments.GetEnumerator(); segment.MoveNext(); )
			{
				for (point = segment.Current.DataPoints.GetEnumerator(); point.MoveNext(); )
				{
					ptData = point.Current.Data;
					ptTrailing = point.Current.ControlPoint.GetTrailingPoint (ptData);
					ptForward = point.Current.ControlPoint.GetFollowingPoint (ptData);

						dc.DrawLine (penConnect, ptData, ptTrailing);
						dc.DrawLine (penConnect, ptData, ptForward);

						// Draw markers.
						
						NodeMarker.DrawSquareMarker(dc, ptData, szMarker.Width, penControl,  bshDataPoint);
						// Handles use the smaller marker and no brush, so they show hollow beside
						// the filled data point.
						NodeMarker.DrawSquareMarker(dc, ptTrailing, szMarker.Height, penControl, null);
						NodeMarker.DrawSquareMarker(dc, ptForward, szMarker.Height, penControl, null);
				}
			}
			penControl.Dispose(); penConnect.Dispose(); bshDataPoint.Dispose();
			
			if (Options.ShowExtractedData == true)
			{
				// Now draw the extracted data, which is implicit in the shape, but is dependent upon the axis
				// scaling.

				Pen penData = new Pen (Color.CornflowerBlue);
				Pen penBad = new Pen (Color.Pink);
				Brush bshData = new SolidBrush(Color.CornflowerBlue);
				Brush bshBad = new SolidBrush(Color.Pink);
				
				// Sample markers are sized from one window unit. Abs keeps the width positive
				// whatever sign the mapping produces.
				szMarker = Metrics.WindowToImage (new SizeF (1.0F, 1.0F));
				szMarker.Width = Math.Abs (szMarker.Width);

				PointF				ptCurrent = new PointF (0.0F, 0.0F);
				GraphicsPath		gpSampled = sSeries.GetImageSampledPath();

				// The guard keeps PathPoints from being read on an empty path.
				if (gpSampled.PointCount != 0)
				{
					// The first sample has no predecessor, so it is never marked. Each later
					// sample is compared with the one just before it. Example: X values 1, 3, 2
					// mark only the sample at 2.
					bool bFirst = true;

					foreach (PointF pt in gpSampled.PathPoints)
					{
						// Draw filled square marker for all the image points in
						// the path, highlighting those that run backwards.

						if (bFirst == false && pt.X < ptCurrent.X)
							NodeMarker.DrawSquareMarker(dc, pt, szMarker.Width, penBad,  bshBad);
						else
							NodeMarker.DrawSquareMarker(dc, pt, szMarker.Width, penData,  bshData);

						bFirst = false;
						ptCurrent = pt;
					}
				}
				penData.Dispose(); penBad.Dispose(); bshData.Dispose(); bshBad.Dispose();
			}
			
			return;
		}
	}

	/// Class		:	SeriesHitInfo
	/// Description :	Hit information identifying which data point of a series
	///                 and which part of it was hit-tested.
	///
	public class SeriesHitInfo
	{
		///
		/// Constructor
		///
		public SeriesHitInfo (DataPoint Data, DataPoint.EPoint Target)
		{
			m_Data = Data;
			m_Target = Target;
		}
		
		public DataPoint			m_Data;
		public DataPoint.EPoint		m_Target;
	}


	/// Class		:	SeriesBehaviour
	/// Description :	Behavioural properties of series.
	///
	public class SeriesBehaviour : IBehaviour
	{
		/// <summary>
		/// Pen width, in path units, used to widen the outline for hit testing. The cursor counts
		/// if it is within half of it, 1.5 units, of the line.
		/// </summary>
		public const int	c_nHitProximity = 3;

		private static SeriesBehaviour	m_StandardBehaviour ;

		public static SeriesBehaviour Standard()
		{
			if (m_StandardBehaviour == null)
				m_StandardBehaviour = new SeriesBehaviour();
			return m_StandardBehaviour;
		}

		/// <summary>
		/// Hit test of series and its data and control points
		/// </summary>
		/// returns true if the series or one of its points contains the cursor.
		///
		public bool HitTest(object oTestObject, PointF ptCursor, ref HitResult Result)
		{
			// Once bounds have been cached, a cursor outside them is reported as no hit without
			// walking the points.
			Series				s = (Series) oTestObject;
			
			
			// First test if cursor is even within the control node bounds. If it's not
			// then there is no need to test deeper

			if (s.ControlPointBounds.IsEmpty == false)
			{
				if (s.ControlPointBounds.Contains (ptCursor) == false)
					return false;
			}
			
			PointF				ptData;
			PointF				ptForward;
			PointF				ptTrailing;
			GraphicsPath		gp = s.GetPath();
			RectangleF			rcNodes = new RectangleF(0.0F, 0.0F, 0.0F, 0.0F);
			
			SeriesSegmentCollection.SeriesSegmentCollectionEnumerator segment;
			DataPointCollection.DataPointCollectionEnumerator point;
			DataPoint.EPoint	Target;
			DataPoint			DataTargetNode = null;
			DataPoint			DataControlNode = null;
			// Both searches start at 100, so a point counts only if its hit distance is below
			// that.
			float				fMinDist = 100.0F;
			float				fMinControlDist = 100.0F;
			float				fDistance = 0.0F;

			// Target only matters together with DataControlNode. It follows whichever handle last
			// set the closest distance.
			Target = DataPoint.EPoint.Data;
			rcNodes = new RectangleF(0.0F, 0.0F, 0.0F, 0.0F);

			// Find the closest control points.
			
			for (segment = s.Segments.GetEnumerator(); segment.MoveNext(); )
			{
				for (point = segment.Current.DataPoints.GetEnumerator(); point.MoveNext(); )
				{
					ptData = point.Current.Data;
					ptForward = point.Current.ControlPoint.GetFollowingPoint (ptData);
					ptTrailing = point.Current.ControlPoint.GetTrailingPoint (ptData);

					// Run the hit test. A smaller value of HitTest indicates a closer fit.

					if (ImageMetrics.HitTest(ptData, ptCursor, ref fDistance))
					{
						if (fDistance < fMinDist)
						{
							// The data point is closer than any other so far, save the hit 
							// info so a hit can be returned if no closer control points are found.
							
							fMinDist = fDistance;
							DataTargetNode = point.Current;
						}
					}
					
					// Following and trailing handles share one running minimum. With the strict
					// comparison, the handle tested first keeps the hit when two are equally
					// close.
					if (ImageMetrics.HitTest(ptForward, ptCursor, ref fDistance))
					{
						// If this is closer than any other control point so far, then make
						// this the hit node.

						if (fDistance < fMinControlDist)
						{
							fMinControlDist = fDistance;
							DataControlNode = point.Current;
							Target = DataPoint.EPoint.FollowingControl;
						}
					}
					
					if (ImageMetrics.HitTest(ptTrailing, ptCursor, ref fDistance))
					{
						if (fDistance < fMinControlDist)
						{
							fMinControlDist = fDistance;
							DataControlNode = point.Current;
							Target = DataPoint.EPoint.TrailingControl;
						}
					}

					// Now recompute the rectangle which bounds all the nodes. This is used to determine 
					// whether to test for this object by the UI.			

					if (rcNodes.IsEmpty == true)
						rcNodes = new RectangleF(ptData.X, ptData.Y, 1, 1);
					else
					 	Union(ref rcNodes, ptData);
					
					// The first data point seeds a 1-by-1 rectangle, since an empty RectangleF has
					// no size to grow from. Handles are added too, because they can lie outside
					// the span of the data points.
					Union(ref rcNodes, ptForward);
					Union(ref rcNodes, ptTrailing);
				}
			}
			
			// If the closest node was a control node and the hit distance was less than
			// any of the other nodes.

			if (DataControlNode != null && fMinControlDist <= fMinDist)
			{
				// A handle beats its data point on a tie (<=). A handle with a zero offset sits
				// exactly on its point and could otherwise never be picked.
				Result = new HitResult (oTestObject, InteractivityCodes.HitControlNode, 
				new SeriesHitInfo(DataControlNode, Target), "Cursors.Control Node.cur");

				return true;
			}

			// If the nearest node was the data point, then hit test as true.

			if (DataTargetNode != null)
			{
				// Reached only when no handle was in range, so the data point is the hit.
				Result = new HitResult(oTestObject, InteractivityCodes.HitNode,
				new SeriesHitInfo(DataTargetNode, DataPoint.EPoint.Data), "Cursors.Node.cur");

				return true;
			}

			// Update the control node region for determining whether to pass 
			// along hit tests.

			if (s.ControlPointBounds.IsEmpty == true)
				s.ControlPointBounds = rcNodes;

			
			// The series itself needs to be hit tested, as none of the control nodes
			// produced results.

			// Work out if the point is within the interpolated path.

			if (RectangleF.Inflate(gp.GetBounds(), c_nHitProximity / 2.0F, c_nHitProximity / 2.0F).Contains (ptCursor) == false)
				return false;
		
			// Check to see if the point is close enough to the outline for it to be considered to
			// be a hit by the pointer.
		
			using (Pen pen = new Pen (Color.Black, (float)c_nHitProximity))
			
			// The pen widens the outline to c_nHitProximity, so a near miss of the curve still
			// selects the series.
			if (gp.IsOutlineVisible (ptCursor, pen) == true)
			{
				// Yes, the outline is visible from the point of view of the cursor, so the
				// series is considered to be hit.

				Result = new HitResult (oTestObject, InteractivityCodes.HitSeries, null, 
				"Cursors.Series Move.cur");
				return true;
			}

			return false;
		}

		/// <summary>
		/// Method: GetEditor() 
		/// Description: Return IEditor interface to specific object depending upon
		///              the hit information. 
		/// </summary>
		public IEditor GetEditor(HitResult Hit, UndoManager UndoEngine)
		{
			// A null HitObjectInfo comes from the outline hit, so the whole series is moved.
			// Otherwise the editor works on the one point and part that was hit.
			Series				Owner = (Series)Hit.HitObject;

			if (Hit.HitObjectInfo == null)
				return new NodeEditor (new SeriesNode(Owner), UndoEngine); 

			SeriesHitInfo hiData = (SeriesHitInfo)Hit.HitObjectInfo;
			
			return new NodeEditor(new SeriesDataNode(Owner, hiData.m_Data, hiData.m_Target), 
				UndoEngine);
		}

		///
		/// Method : Union (rc, pt) void
		///
		/// Grow the rectangle so that it includes the specified point.
		///
		private void	Union(ref RectangleF rc, PointF pt)
		{
			// Grows the rectangle to take in pt and never shrinks it. Example: (0,0,1,1) with
			// point (-2,5) becomes (-2,0,3,5).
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
	}

	///
	/// Class: SeriesBuilder
	///
	/// Overview: Interactive tool for creating Series objects
	///
	public class SeriesBuilder : IEditor
	{
		/// <summary>
		/// Each press adds one node to the series being built, and dragging before release shapes
		/// that node's handles.
		/// </summary>
		SeriesManager			m_SeriesManager;
		Series					m_NewSeries;
		AxisManager				m_AxisManager;
		UndoManager				m_UndoManager;

		bool					m_bTrackingControlPoint;
		PointF					m_ptNode;
		SymmetricalControlPoint	m_ControlPoint;
		
		///
		/// Constructor
		///
		public SeriesBuilder (SeriesManager SeriesManager, AxisManager AxisInfo,
			UndoManager Undo)
		{
			m_SeriesManager = SeriesManager;
			m_AxisManager = AxisInfo;
			m_UndoManager = Undo;
			m_NewSeries = null;
			
			m_bTrackingControlPoint = false;
		}


		/// <summary>
		/// Create the new series which will be appended to.
		/// </summary>
		///
		
		private	Series CreateSeries()
		{
			Series				sNew;

			sNew = new Series(m_AxisManager.CurrentX, m_AxisManager.CurrentY);
			sNew.AddSegment();
			
			return sNew;
		}
		
		/// <summary>
		/// Callback function when an action has been undone.
		/// </summary>
		/// <param name="SeriesRemoved"></param>
		///
		
		public	void	CreationUndone(Series SeriesRemoved)
		{
			// Reference comparison: only undoing this builder's own series makes it forget that
			// series, so the next click starts a new one.
			if ((object)SeriesRemoved == (object)m_NewSeries)
			{
				m_bTrackingControlPoint = false;
				m_NewSeries = null;
			}
		}
		
		/// <summary>
		/// Callback function when an action has been redone.
		/// </summary>
		/// <param name="SeriesRestored"></param>
		///
		public	void	CreationRedone(Series	SeriesRestored)
		{
			// After redo, further clicks append to the restored series again.
			m_NewSeries = SeriesRestored;
			m_bTrackingControlPoint = false;
		}
		
		///
		/// Method: MouseDown 
		///
		///
		public bool					MouseDown(MouseEventArgs e, ImageMetrics Metrics, 
									ref Cursor NewCursor, IUIApplication AppUI)
		{
			SeriesSegment			sNewSegment;
			PointF					ptFrom;
			DataPoint				DataPoint;
			SymmetricalControlPoint	CP;

			ptFrom = Metrics.WindowToImage (e.X, e.Y);

			// Every new node starts with a symmetrical control point, whose size is then set by
			// dragging.
			CP = new SymmetricalControlPoint();
			DataPoint = new DataPoint (ptFrom, CP);

			if (m_NewSeries == null)
			{
				// If this is the first node to set on the series, then
				// create the new series and add it to the collection.
				
				Series s = CreateSeries();

				sNewSegment = s.LastSegment;	
				// The first point goes into the segment before the undo action is registered.
				// Later points are handed to Act_AppendNode instead of being added here.
				sNewSegment.DataPoints.Add (DataPoint);

				m_UndoManager.AddUndoableAction(new Obvolin.Actions.Act_InitNewSeries
					(m_UndoManager.UpdateManager, this, m_SeriesManager, s, 
					 SeriesBehaviour.Standard(), SeriesVisualStyle.Standard()));
				
				m_NewSeries = s;

				AppUI.SelectSeries (m_NewSeries);
			}
			else
			{
				// Add the new data point to the last published segment, this
				// way we have a consistant intereface for adding points, and 
				// adding segments.
				
				sNewSegment = m_NewSeries.LastSegment;
				m_UndoManager.AddUndoableAction(new Obvolin.Actions.Act_AppendNode
					(m_UndoManager.UpdateManager, sNewSegment, DataPoint));
			}

			m_bTrackingControlPoint = true;
			// The node position and control point are kept so MouseMove can size the handles until
			// MouseUp.
			m_ptNode = ptFrom;
			m_ControlPoint = CP;
			
			Metrics.Invalidate();
			return true;
		}

		/// <summary>
		/// Method: MouseUp
		///
		/// Stop tracking the control point of the new node.
		///
		/// 
		public bool					MouseUp(MouseEventArgs e, ImageMetrics Metrics)
		{
			m_bTrackingControlPoint = false;
			return true;
		}

		/// <summary>
		/// Method: MouseMove
		///
		/// Size the control point of the new node while it is being tracked.
		///
		/// 
		public bool					MouseMove(MouseEventArgs e, ImageMetrics Metrics)
		{
			PointF			pt;
			SizeF			sz;
			
			if (m_bTrackingControlPoint)
			{
				pt = Metrics.WindowToImage (e.X, e.Y);

				// The offset from node to cursor becomes the following handle, and its negation
				// the trailing one. Example: node (10,10) and cursor (14,7) give size (4,-3), with
				// handles at (14,7) and (6,13).
				sz = new SizeF (pt.X - m_ptNode.X, pt.Y - m_ptNode.Y);
				m_ControlPoint.Size = sz;

				Metrics.Invalidate (true);
			}

			return true;
		}

		public bool					EnableDone()
		{
			return true;
		}

		/// <summary>
		/// Ends tracking but keeps m_NewSeries, so a later click still appends to the same series.
		/// </summary>
		public bool					OnDone()
		{
			// Insertion of new series done.
			
			m_bTrackingControlPoint = false;
			return true;
		}

		/// <summary>
		/// Cancels out the "Done" button
		/// </summary>
		public void CancelEdit()
		{
			m_bTrackingControlPoint = false;
		}

		/// <summary>
		/// No new nodes
		/// </summary>
		public bool AllowNewNodes()
		{
			// New nodes not to be inserted into series.
			
			return false;
		}

		/// <summary>
		/// No Delete nodes
		/// </summary>
		public bool AllowDeleteNodes()
		{
			// Old nodes not to be removed from series.
			
			return false;
		}

		/// <summary>
		/// No cursor is supplied by the builder.
		/// </summary>
		public Cursor GetCursor()
		{
			return null;
		}
	}	

	///
	/// Class: SeriesDataNode
	///
	/// Encapsulates a data or control node of a series object.
	///
	class	SeriesDataNode : INode
	{
		Series					m_Series;
		DataPoint				m_Data;
		DataPoint.EPoint		m_Target;

		public	SeriesDataNode(Series EditSeries, DataPoint Data, DataPoint.EPoint Target) : base()
		{
			m_Series = EditSeries;
			m_Data = Data;
			m_Target = Target;
		}

		/// <summary>
		/// Method:	ValidatePosition()
		///
		/// Used to validate the position of the node. May be used to check
		/// whether the proposed position is valid as determined by the presence of
		/// other objects, or some semantic.
		/// Return
		/// true if new position is acceptable
		/// 
		/// </summary>
		/// <param name="pt"></param>
		/// <returns></returns>
		public	bool ValidatePosition(PointF pt)
		{
			// Point is valid wherever control point is.
			
			return true;
		}

		/// <summary>
		/// Method: SetPosition()
		/// Sets position of data point or control point within series depending upon
		/// state of editor.
		/// </summary>
		/// <param name="pt"></param>
		public	bool SetPosition(PointF pt)
		{
			// pt is an absolute position. m_Target decides whether it moves the data point or one
			// of its handles.
			m_Data.SetPoint (m_Target, pt);
			return true;
		}

		/// <summary>
		/// Method: GetPosition()
		/// Return the target data or control point.
		/// </summary>
		/// <returns></returns>
		public	PointF GetPosition()
		{
			return m_Data.GetPoint (m_Target);
		}

		public	void SetInitialPosition(PointF pt)
		{
			// No state associated with this class, when the initial position
			// is set, it's the non-editable point.
		}

		/// <summary>
		/// Return the cursor appropriate to the node.
		/// </summary>
		/// <param name="NewCursor"></param>
		public	void GetCursor (ref Cursor NewCursor)
		{
			// Default cursors used.
		}

		/// <summary>
		/// Method: GetParentBoundingRectangle
		///
		/// Return the bounding rectangle of the all control objects. The UI will
		/// use this to determine whether the mouse movement cannot bind to the 
		/// object.
		/// </summary>
		/// <returns></returns>
		public RectangleF   GetParentBoundingRectangle()
		{
			// Return the bounding rectangle of the control points.
			
			return m_Series.ControlPointBounds;
		}

		/// <summary>
		/// Method GetSeries(), returns the target series that has been
		/// adjusted.
		/// </summary>
		/// <returns></returns>
		public Series GetSeries()
		{
			// Return series pertaining to data node
			
			return m_Series;
		}
	}


	///
	/// Class: SeriesNode
	///
	/// Encapsulates a whole series as a node which may be moved graphically.
	///
	class SeriesNode : INode
	{
		Series				m_Series;
		PointF				m_ptOrigin;
		PointF				m_ptLast;

		public	SeriesNode(Series EditSeries) : base()
		{
			m_Series = EditSeries;
		}

		/// <summary>
		/// Method:	ValidatePosition()
		///
		/// Used to validate the position of the node. May be used to check
		/// whether the proposed position is valid as determined by the presence of
		/// other objects, or some semantic.
		/// Return
		/// true if new position is acceptable
		/// 
		/// </summary>
		/// <param name="pt"></param>
		/// <returns></returns>
		public	bool ValidatePosition(PointF pt)
		{
			// Return position is always valid.
			
			return true;
		}

		/// <summary>
		/// Method: SetPosition()
		/// Sets position of Series object.
		/// </summary>
		/// <param name="pt"></param>
		public	bool SetPosition(PointF pt)
		{
			SizeF			szMovement;
			
			// Moves by the change since the previous call, not since the origin, so successive
			// calls add up. Example: start (5,5), then (7,5) offsets by (2,0), then (8,6) by
			// (1,1).
			szMovement = new SizeF(pt.X - m_ptLast.X, pt.Y - m_ptLast.Y);

			// Need to translate the series accordingly.
			
			m_Series.Offset (szMovement);


			m_ptLast = pt;

			return true;
		}

		/// <summary>
		/// Method: GetPosition()
		/// Return the last position of the node.
		/// </summary>
		/// <returns></returns>
		public	PointF GetPosition()
		{
			return m_ptLast;
		}

		public	void SetInitialPosition(PointF pt)
		{
			// Take note of the current position of the node. This is
			// the reference for all translations of the series.

			m_ptOrigin = pt;
			// Must be called before the first SetPosition, or the first move is measured from
			// (0,0).
			m_ptLast = pt;
		}

		/// <summary>
		/// Return the cursor appropriate to the node.
		/// </summary>
		/// <param name="NewCursor"></param>
		public	void GetCursor (ref Cursor NewCursor)
		{
			// Default cursors used.
		}

		/// <summary>
		/// Method: GetParentBoundingRectangle
		///
		/// Return the bounding rectangle of the all control objects. The UI will
		/// use this to determine whether the mouse movement cannot bind to the 
		/// object.
		/// </summary>
		/// <returns></returns>
		public RectangleF   GetParentBoundingRectangle()
		{
			// Return the bounding rectangle of the control points.
			
			return m_Series.ControlPointBounds;
		}

		/// <summary>
		/// Method GetSeries(), returns the target series that has been
		/// adjusted.
		/// </summary>
		/// <returns></returns>
		public Series GetSeries()
		{
			// Return series pertaining to this node.
			
			return m_Series;
		}
	}


	///
	/// Overview:	SeriesCollection is a strongly-typed collection that 
	///				stores Series objects.
	/// 
	public class SeriesCollection : System.Collections.CollectionBase
	{
		public Series this[int index] 
		{
			get { return (Series) this.List[index]; }
			set { this.List[index] = value; }
		}

		public int Add(Series value) 
		{
			return List.Add(value);
		}

		public bool Contains(Series value) 
		{
			return List.Contains(value);
		}

		public int IndexOf(Series value) 
		{
			return List.IndexOf(value);
		}

		public void Remove(Series value) 
		{
			List.Remove(value);
		}

		public SeriesCollectionEnumerator GetEnumerator()
		{
			return new SeriesCollectionEnumerator(this);
		}

		public void Insert(int index, Series value) 
		{
			List.Insert(index, value);
		}

		///
		/// Class: SeriesCollectionEnumerator
		///
		/// Description:Implements the read-only element iterator interface.
		/// 
		public class SeriesCollectionEnumerator : System.Collections.IEnumerator
		{
			private int _index;
			private Series _currentElement;
			private SeriesCollection _collection;

			internal SeriesCollectionEnumerator(SeriesCollection collection) 
			{
				_index = -1;
				_collection = collection;
			}

			public Series Current 
			{
				get 
				{
					// Current throws before the first MoveNext and after the end, when _index is
					// -1 or Count.
					if ((_index == -1) || (_index >= _collection.Count)) 
					{
						throw new IndexOutOfRangeException(
							"Enumerator not started.");
					}
					return _currentElement;
				}
			}
			
			object System.Collections.IEnumerator.Current 
			{
				get 
				{
					if ((_index == -1) || (_index >= _collection.Count)) 
					{
						throw new IndexOutOfRangeException(
							"Enumerator not started.");
					}
					return _currentElement;
				}
			}

			public void Reset()
			{
				_index = -1;
				// Reset clears the element, so Current cannot be read until MoveNext succeeds.
				_currentElement = null;
			}

			public bool MoveNext() 
			{
				if (_index < _collection.Count - 1) 
				{
					_index++;
					_currentElement = _collection[_index];
					return true;
				}
				// Parking the index at Count marks the end, so Current throws after the last
				// element.
				_index = _collection.Count;
				
				return false;
			}
		}
	}


	///
	/// Overview: Wrapper for series which includes the action taken to create
	///           or define the series as well.

	public class	SeriesInfo
	{
		Series				m_Series;
		object				m_Info;

		public	SeriesInfo(Series s, object Info)
		{
			m_Series = s;
			m_Info = Info;
		}

		///
		/// Property Series (R/O) Series
		///

		public	Series		Series
		{
			get
			{
				return m_Series;
			}
		}

		///
		/// Property Info (R/W) object
		///


		public	object Info
		{
			get
			{
				return m_Info;
			}
			set
			{
				m_Info = value;
			}
		}
	}
}
