using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;

using Obvolin.Exceptions;
using Obvolin.Tracing.Axis;

namespace Obvolin.Tracing.BezierCurve
{
	/// <summary>
	/// A series traced as Bezier curves: segments of data points, each point with the control
	/// point that shapes the curve on either side of it. The curve is sampled to give the data.
	/// </summary>
	public class BezierCurveSeries : Series, IChangeNotify
	{
		/// <summary>
		/// Nodes and handles are hit within this many image units, so the bounds are grown by it.
		/// </summary>
		private const float mc_fHitRadius = 4.0f;
		/// <summary>
		/// Largest distance, in image units, between the flattened path and the true curve.
		/// </summary>
		private const float mc_fFlatness = 0.25f;
		private const int mc_nInsertSearchSteps = 64;

		private SeriesSegmentCollection m_Segments;
		private BezierCurveSeriesBehaviour m_Behaviour;
		private RectangleF m_rcControlPointBounds;

		public BezierCurveSeries(Axis.Axis X, Axis.Axis Y)
			: base(SeriesFactory.Bezier, X, Y)
		{
			m_Segments = new SeriesSegmentCollection(this);
			m_Segments.Add(new SeriesSegment(this));
			m_Behaviour = new BezierCurveSeriesBehaviour(this);
		}

		/// <summary>
		/// Load document node
		/// </summary>
		public BezierCurveSeries(XmlNode xnSeries, Axis.AxisManager Axes)
			: base(xnSeries, Axes)
		{
			if (!SeriesFactory.CheckType(this, SeriesFactory.Bezier))
			{
				throw new DocumentParseException("Series type missmatch");
			}
			m_Segments = new SeriesSegmentCollection(this);
			foreach (XmlNode xnSegment in xnSeries.SelectNodes("segment"))
			{
				try
				{
					m_Segments.Add(new SeriesSegment(xnSegment, this));
				}
				catch (NullReferenceException)
				{
					throw new DocumentParseException("Series", "a data point is incomplete");
				}
			}
			if (m_Segments.Count == 0)
			{
				m_Segments.Add(new SeriesSegment(this));
			}
			m_Behaviour = new BezierCurveSeriesBehaviour(this);
			MarkDirty();
		}

		protected override void SaveCustomData(XmlTextWriter xmlDoc)
		{
			SeriesSegmentCollection.SeriesSegmentCollectionEnumerator segIt = m_Segments.GetEnumerator();
			while (segIt.MoveNext())
			{
				segIt.Current.Save(xmlDoc);
			}
		}

		protected override string ConstructNewName(int nUniqueId)
		{
			return string.Format("Curve {0}", nUniqueId);
		}

		public void OnValueChanged()
		{
			MarkDirty();
		}

		public override IBehaviour GetBehaviour()
		{
			return m_Behaviour;
		}

		public SeriesSegmentCollection Segments
		{
			get { return m_Segments; }
		}

		/// <summary>
		/// The segment new nodes are appended to.
		/// </summary>
		public SeriesSegment LastSegment
		{
			get { return m_Segments[m_Segments.Count - 1]; }
		}

		/// <summary>
		/// Bounds of every node and handle, grown by the hit radius; empty while there is no node.
		/// </summary>
		public RectangleF ControlPointBounds
		{
			get
			{
				if (m_bDirty)
				{
					m_rcControlPointBounds = RectangleF.Empty;
					bool bFirst = true;
					foreach (DataPoint Node in AllNodes())
					{
						foreach (DataPoint.EPoint Which in new DataPoint.EPoint[] { DataPoint.EPoint.Data, DataPoint.EPoint.TrailingControl, DataPoint.EPoint.FollowingControl })
						{
							PointF pt = Node.GetPoint(Which);
							RectangleF rcPoint = new RectangleF(pt.X - mc_fHitRadius, pt.Y - mc_fHitRadius, 2 * mc_fHitRadius, 2 * mc_fHitRadius);
							m_rcControlPointBounds = bFirst ? rcPoint : RectangleF.Union(m_rcControlPointBounds, rcPoint);
							bFirst = false;
						}
					}
					m_bDirty = false;
				}
				return m_rcControlPointBounds;
			}
		}

		public override RectangleF GetParentBoundingRectangle()
		{
			return ControlPointBounds;
		}

		private IEnumerable<DataPoint> AllNodes()
		{
			SeriesSegmentCollection.SeriesSegmentCollectionEnumerator segIt = m_Segments.GetEnumerator();
			while (segIt.MoveNext())
			{
				DataPointCollection.DataPointCollectionEnumerator dataIt = segIt.Current.DataPoints.GetEnumerator();
				while (dataIt.MoveNext())
				{
					yield return dataIt.Current;
				}
			}
		}

		/// <summary>
		/// The curve in image coordinates, one figure for each segment.
		/// </summary>
		public GraphicsPath GetPath()
		{
			GraphicsPath gp = new GraphicsPath();
			SeriesSegmentCollection.SeriesSegmentCollectionEnumerator segIt = m_Segments.GetEnumerator();
			while (segIt.MoveNext())
			{
				gp.StartFigure();
				AddSegment(gp, segIt.Current);
			}
			return gp;
		}

		private static void AddSegment(GraphicsPath gp, SeriesSegment Segment)
		{
			DataPointCollection Points = Segment.DataPoints;
			for (int nPoint = 0; nPoint + 1 < Points.Count; nPoint++)
			{
				gp.AddBezier(Points[nPoint].Data, Points[nPoint].GetPoint(DataPoint.EPoint.FollowingControl),
					Points[nPoint + 1].GetPoint(DataPoint.EPoint.TrailingControl), Points[nPoint + 1].Data);
			}
		}

		/// <summary>
		/// The curve flattened into the image points the data is read from.
		/// </summary>
		public GraphicsPath GetImageSampledPath()
		{
			GraphicsPath gp = GetPath();
			gp.Flatten(new Matrix(), mc_fFlatness);
			return gp;
		}

		/// <summary>
		/// The sampled image points of each segment; a segment of one node gives that node.
		/// </summary>
		private List<PointF[]> GetSegmentSamples()
		{
			List<PointF[]> Samples = new List<PointF[]>();
			SeriesSegmentCollection.SeriesSegmentCollectionEnumerator segIt = m_Segments.GetEnumerator();
			while (segIt.MoveNext())
			{
				DataPointCollection Points = segIt.Current.DataPoints;
				if (Points.Count == 1)
				{
					Samples.Add(new PointF[] { Points[0].Data });
				}
				else if (Points.Count > 1)
				{
					using (GraphicsPath gp = new GraphicsPath())
					{
						AddSegment(gp, segIt.Current);
						gp.Flatten(new Matrix(), mc_fFlatness);
						Samples.Add(gp.PathPoints);
					}
				}
			}
			return Samples;
		}

		private PointF[] Project(PointF[] aptImage)
		{
			PointF[] aptGraph = new PointF[aptImage.Length];
			for (int nPoint = 0; nPoint < aptImage.Length; nPoint++)
			{
				aptGraph[nPoint].X = PrimaryAxis.ProjectImageValue(SecondaryAxis, aptImage[nPoint]);
				aptGraph[nPoint].Y = SecondaryAxis.ProjectImageValue(PrimaryAxis, aptImage[nPoint]);
			}
			return aptGraph;
		}

		public override PointF[] GetGraphData()
		{
			List<PointF> Data = new List<PointF>();
			foreach (PointF[] aptSegment in GetSegmentSamples())
			{
				Data.AddRange(Project(aptSegment));
			}
			return Data.ToArray();
		}

		internal override bool CalculateRange(out float fXMin, out float fXMax)
		{
			fXMin = 0f;
			fXMax = 0f;
			PointF[] aptData = GetGraphData();
			if (aptData.Length == 0)
			{
				return false;
			}
			fXMin = fXMax = aptData[0].X;
			foreach (PointF pt in aptData)
			{
				fXMin = Math.Min(fXMin, pt.X);
				fXMax = Math.Max(fXMax, pt.X);
			}
			return true;
		}

		/// <summary>
		/// One array for each segment: all the samples, the samples at the X values the subsample
		/// settings name (never beyond the data, and the closest sample rather than a linear
		/// interpolation on a log scale), or the nodes with their handles.
		/// </summary>
		public override List<PointF[]> GetGraphData(ExportInfo ei)
		{
			List<PointF[]> Result = new List<PointF[]>();
			switch (ei.DataToExport)
			{
				case ExportInfo.EDataToExport.All:
					foreach (PointF[] aptSegment in GetSegmentSamples())
					{
						Result.Add(Project(aptSegment));
					}
					break;

				case ExportInfo.EDataToExport.Subsample:
					double dFrom = ei.SubsampleFrom.Value;
					double dTo = ei.SubsampleTo.Value;
					double dStep;
					int nCount;
					if (ei.StepType == ExportInfo.EStepType.Points)
					{
						nCount = ei.SubsamplePoints;
						dStep = (dTo - dFrom) / (nCount - 1);
					}
					else
					{
						dStep = ei.SubsampleStepSize.Value;
						nCount = dStep == 0.0 ? 1 : (int)((dTo - dFrom) / dStep) + 1;
					}
					bool bClosest = PrimaryAxis.Scale != AxisProperties.EScale.Linear || SecondaryAxis.Scale != AxisProperties.EScale.Linear;
					foreach (PointF[] aptSegment in GetSegmentSamples())
					{
						PointF[] aptGraph = Project(aptSegment);
						List<PointF> Subsample = new List<PointF>();
						for (int nPoint = 0; nPoint < nCount; nPoint++)
						{
							float fX = (float)(dFrom + nPoint * dStep);
							float fY;
							if (Sample(aptGraph, fX, bClosest, out fY))
							{
								Subsample.Add(new PointF(fX, fY));
							}
						}
						Result.Add(Subsample.ToArray());
					}
					break;

				case ExportInfo.EDataToExport.BezierControlPoints:
					SeriesSegmentCollection.SeriesSegmentCollectionEnumerator segIt = m_Segments.GetEnumerator();
					while (segIt.MoveNext())
					{
						List<PointF> Controls = new List<PointF>();
						DataPointCollection.DataPointCollectionEnumerator dataIt = segIt.Current.DataPoints.GetEnumerator();
						while (dataIt.MoveNext())
						{
							Controls.Add(dataIt.Current.GetPoint(DataPoint.EPoint.TrailingControl));
							Controls.Add(dataIt.Current.Data);
							Controls.Add(dataIt.Current.GetPoint(DataPoint.EPoint.FollowingControl));
						}
						Result.Add(Project(Controls.ToArray()));
					}
					break;
			}
			return Result;
		}

		/// <summary>
		/// The Y value of the samples at fX: between the first two neighbouring samples whose X
		/// values span it, interpolated or the closer of the two. False when fX is outside them.
		/// </summary>
		private static bool Sample(PointF[] aptGraph, float fX, bool bClosest, out float fY)
		{
			fY = 0f;
			for (int nPoint = 0; nPoint < aptGraph.Length; nPoint++)
			{
				PointF pt0 = aptGraph[nPoint];
				PointF pt1 = nPoint + 1 < aptGraph.Length ? aptGraph[nPoint + 1] : pt0;
				if (fX < Math.Min(pt0.X, pt1.X) || fX > Math.Max(pt0.X, pt1.X))
				{
					continue;
				}
				if (pt1.X == pt0.X)
				{
					fY = pt0.Y;
				}
				else if (bClosest)
				{
					fY = Math.Abs(fX - pt0.X) <= Math.Abs(pt1.X - fX) ? pt0.Y : pt1.Y;
				}
				else
				{
					fY = pt0.Y + (pt1.Y - pt0.Y) * (fX - pt0.X) / (pt1.X - pt0.X);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Moves every node; the handles are kept relative to their nodes, so they follow.
		/// </summary>
		public void Offset(SizeF sz)
		{
			foreach (DataPoint Node in AllNodes())
			{
				Node.Data = PointF.Add(Node.Data, sz);
			}
			MarkDirty();
		}

		/// <summary>
		/// Removes a node; Hint says where it was, and stays null when the node is not in the series.
		/// </summary>
		public void RemoveNode(DataPoint Node, ref NodeUndoHint Hint)
		{
			SeriesSegmentCollection.SeriesSegmentCollectionEnumerator segIt = m_Segments.GetEnumerator();
			while (segIt.MoveNext())
			{
				int nPosition = segIt.Current.DataPoints.IndexOf(Node);
				if (nPosition >= 0)
				{
					segIt.Current.DataPoints.Remove(Node);
					Hint = new NodeUndoHint(segIt.Current, nPosition, Node);
					return;
				}
			}
		}

		public void RemoveNode(NodeUndoHint Hint)
		{
			if (Hint.Segment.DataPoints.Contains(Hint.Node))
			{
				Hint.Segment.DataPoints.Remove(Hint.Node);
			}
		}

		public void RestoreNode(NodeUndoHint Hint)
		{
			Hint.Segment.DataPoints.Insert(Hint.Position, Hint.Node);
		}

		/// <summary>
		/// Inserts a node on the curve where it passes closest to ptReference, leaving the shape
		/// of its neighbours alone. Returns null, with Hint null, when there is no curve.
		/// </summary>
		public DataPoint InsertNode(PointF ptReference, ref NodeUndoHint Hint)
		{
			SeriesSegment BestSegment = null;
			int nBestPoint = -1;
			float fBestT = 0f;
			double dBestDistance = double.MaxValue;

			SeriesSegmentCollection.SeriesSegmentCollectionEnumerator segIt = m_Segments.GetEnumerator();
			while (segIt.MoveNext())
			{
				DataPointCollection Points = segIt.Current.DataPoints;
				for (int nPoint = 0; nPoint + 1 < Points.Count; nPoint++)
				{
					PointF[] aptCubic = GetCubic(Points, nPoint);
					for (int nStep = 0; nStep <= mc_nInsertSearchSteps; nStep++)
					{
						float fT = (float)nStep / mc_nInsertSearchSteps;
						PointF pt = Evaluate(aptCubic, fT);
						double dDistance = Math.Pow(pt.X - ptReference.X, 2) + Math.Pow(pt.Y - ptReference.Y, 2);
						if (dDistance < dBestDistance)
						{
							dBestDistance = dDistance;
							BestSegment = segIt.Current;
							nBestPoint = nPoint;
							fBestT = fT;
						}
					}
				}
			}

			if (BestSegment == null)
			{
				return null;
			}

			PointF[] aptBest = GetCubic(BestSegment.DataPoints, nBestPoint);
			PointF ptNode = Evaluate(aptBest, fBestT);
			PointF ptTangent = Derivative(aptBest, fBestT);
			SymmetricalControlPoint Control = new SymmetricalControlPoint();
			Control.Size = new SizeF(ptTangent.X / 6f, ptTangent.Y / 6f);
			DataPoint NewNode = new DataPoint(ptNode, Control);
			BestSegment.DataPoints.Insert(nBestPoint + 1, NewNode);
			Hint = new NodeUndoHint(BestSegment, nBestPoint + 1, NewNode);
			return NewNode;
		}

		private static PointF[] GetCubic(DataPointCollection Points, int nPoint)
		{
			return new PointF[] { Points[nPoint].Data, Points[nPoint].GetPoint(DataPoint.EPoint.FollowingControl),
				Points[nPoint + 1].GetPoint(DataPoint.EPoint.TrailingControl), Points[nPoint + 1].Data };
		}

		private static PointF Evaluate(PointF[] apt, float fT)
		{
			float fU = 1f - fT;
			float f0 = fU * fU * fU, f1 = 3f * fU * fU * fT, f2 = 3f * fU * fT * fT, f3 = fT * fT * fT;
			return new PointF(f0 * apt[0].X + f1 * apt[1].X + f2 * apt[2].X + f3 * apt[3].X,
				f0 * apt[0].Y + f1 * apt[1].Y + f2 * apt[2].Y + f3 * apt[3].Y);
		}

		private static PointF Derivative(PointF[] apt, float fT)
		{
			float fU = 1f - fT;
			float f0 = 3f * fU * fU, f1 = 6f * fU * fT, f2 = 3f * fT * fT;
			return new PointF(f0 * (apt[1].X - apt[0].X) + f1 * (apt[2].X - apt[1].X) + f2 * (apt[3].X - apt[2].X),
				f0 * (apt[1].Y - apt[0].Y) + f1 * (apt[2].Y - apt[1].Y) + f2 * (apt[3].Y - apt[2].Y));
		}

		/// <summary>
		/// Draws the curve, each node with dashed lines to its handles, and with the option on the
		/// extracted samples, pink where X runs backwards.
		/// </summary>
		public override void Draw(Graphics dc, ImageMetrics Metrics, DisplayOptions Options, bool bDetail)
		{
			if (Visibility == EVisibility.Hidden)
			{
				return;
			}
			GraphicsState gs = dc.Save();
			using (Matrix mx = new Matrix(Metrics.CurrentView, Metrics.GetTargetWindow()))
				dc.Transform = mx;

			using (Pen penSeries = new Pen(Visibility == EVisibility.Transparent ? Color.FromArgb(120, Colour) : Colour, 0f))
			using (GraphicsPath gp = GetPath())
			{
				dc.DrawPath(penSeries, gp);
			}

			float fMarker = Metrics.MarkerSizeGraph.Width;
			using (Pen penControl = new Pen(Color.Black, 0f))
			using (Pen penConnect = new Pen(Color.Blue, 0f))
			using (Brush brNode = new SolidBrush(Color.Black))
			{
				penConnect.DashStyle = DashStyle.Dash;
				foreach (DataPoint Node in AllNodes())
				{
					PointF ptData = Node.Data;
					PointF ptTrailing = Node.GetPoint(DataPoint.EPoint.TrailingControl);
					PointF ptFollowing = Node.GetPoint(DataPoint.EPoint.FollowingControl);
					dc.DrawLine(penConnect, ptData, ptTrailing);
					dc.DrawLine(penConnect, ptData, ptFollowing);
					NodeMarker.DrawSquareMarker(dc, ptData, fMarker, penControl, brNode);
					NodeMarker.DrawSquareMarker(dc, ptTrailing, fMarker * 2f / 3f, penControl, null);
					NodeMarker.DrawSquareMarker(dc, ptFollowing, fMarker * 2f / 3f, penControl, null);
				}
			}

			if (Options != null && Options.ShowExtractedData)
			{
				using (Pen penData = new Pen(Color.CornflowerBlue, 0f))
				using (Pen penBad = new Pen(Color.Pink, 0f))
				using (Brush brData = new SolidBrush(Color.CornflowerBlue))
				using (Brush brBad = new SolidBrush(Color.Pink))
				{
					float fSample = fMarker / 2f;
					foreach (PointF[] aptSegment in GetSegmentSamples())
					{
						for (int nPoint = 0; nPoint < aptSegment.Length; nPoint++)
						{
							bool bBackwards = nPoint > 0 && aptSegment[nPoint].X < aptSegment[nPoint - 1].X;
							NodeMarker.DrawSquareMarker(dc, aptSegment[nPoint], fSample, bBackwards ? penBad : penData, bBackwards ? brBad : brData);
						}
					}
				}
			}
			dc.Restore(gs);
		}
	}
}
