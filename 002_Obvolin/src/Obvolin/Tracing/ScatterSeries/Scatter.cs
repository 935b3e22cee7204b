/*
 * Keeps a scatter series as a list of raw points, which are loaded from and saved to XML and
 * edited through the internal point methods or a ScatterDataNode. Every edit calls MarkDirty, and
 * GetParentBoundingRectangle recomputes its cached bounds only while m_bDirty is set. Graph data
 * and ranges project each point through the primary and secondary axes. Draw instead maps raw
 * points through the view matrix and draws one cross marker per point.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

using Obvolin.Exceptions;
using Obvolin.Parsing;
using Obvolin.Tracing.Axis;

namespace Obvolin.Tracing.ScatterSeries {
	/// <summary>
	/// Summary description for ScatterSeries.
	/// </summary>
	public class ScatterSeries : Series, IChangeNotify {
		private List<PointF> m_Points;

		private RectangleF m_rcCachedBounds;

		private ScatterSeriesBehaviour m_Behaviour;

		public ScatterSeries( Axis.Axis X, Axis.Axis Y )
			: base( SeriesFactory.Scatter, X, Y ) {

			m_Points = new List<PointF>();
			m_rcCachedBounds = new RectangleF();
			m_Behaviour = new ScatterSeriesBehaviour( this );
		}

        /// <summary>
        /// Load document node
        /// </summary>
		public ScatterSeries( XmlNode xnSeries, Axis.AxisManager Axes )
			: base( xnSeries, Axes ) {
			if( !SeriesFactory.CheckType( this, SeriesFactory.Scatter ) ) {
				throw new DocumentParseException( "Series type missmatch" );
			}
			m_Behaviour = new ScatterSeriesBehaviour( this );

			XmlNodeList xnPoints = xnSeries.SelectNodes( "points/*" );
			m_Points = new List<PointF>();
			XmlNode xnCurrent;
			// Reusing one PointF works because it is a value type, so Add stores a copy.
			PointF ptAdd = new PointF( 0, 0 );
			foreach( XmlNode xnPoint in xnPoints ) {
				xnCurrent = xnPoint.SelectSingleNode( "@x" );
				ptAdd.X = ParseUtilities.ParseFloat( xnCurrent.Value, "@x" );
				xnCurrent = xnPoint.SelectSingleNode( "@y" );
				ptAdd.Y = ParseUtilities.ParseFloat( xnCurrent.Value, "@y" );
				m_Points.Add( ptAdd );
			}
			MarkDirty();
		}

		protected override void SaveCustomData( XmlTextWriter xmlDoc ) {
			// Writes <points> with one <pt x y> child per point, the shape the XML constructor
			// reads. XmlConvert keeps the numbers culture-invariant.
			xmlDoc.WriteStartElement( "points" );
			foreach( PointF ptSave in m_Points ) {
				xmlDoc.WriteStartElement( "pt" );
				xmlDoc.WriteAttributeString( "x", XmlConvert.ToString( ptSave.X ) );
				xmlDoc.WriteAttributeString( "y", XmlConvert.ToString( ptSave.Y ) );
				xmlDoc.WriteEndElement();
			}
			xmlDoc.WriteEndElement();
		}

		#region IChangeNotify Members
		public override IBehaviour GetBehaviour() {
			return m_Behaviour;
		}
		public void OnValueChanged() {
		}
		protected override string ConstructNewName( int nUniqueId ) {
			return string.Format( "Scatter {0}", nUniqueId );
		}
		#endregion

		#region Series Members
		public override PointF[] GetGraphData() {
			// ToArray only sizes the result. Every element is then overwritten with its
			// projection: X through the primary axis and Y through the secondary.
			PointF[] ptD = m_Points.ToArray();
			int j = 0;
			foreach( PointF ptPt in m_Points ) {
				ptD[j].X = PrimaryAxis.ProjectImageValue( SecondaryAxis, ptPt );
				ptD[j].Y = SecondaryAxis.ProjectImageValue( PrimaryAxis, ptPt );
				j++;
			}
			return ptD;
		}
		internal override bool CalculateRange( out float fXMin, out float fXMax ) {
			fXMax = 0f;
			fXMin = 0f;
			// With no points, the range is reported absent and both bounds stay 0.
			if( m_Points.Count == 0 ) {
				return false;
			}
			// Seeding from the first point keeps min and max correct even when every projected
			// value is negative.
			fXMin = PrimaryAxis.ProjectImageValue( SecondaryAxis, m_Points[0] );
			fXMax = PrimaryAxis.ProjectImageValue( SecondaryAxis, m_Points[0] );
			foreach( PointF pt in m_Points ) {
				fXMin = Math.Min( PrimaryAxis.ProjectImageValue( SecondaryAxis, pt ), fXMin );
				fXMax = Math.Max( PrimaryAxis.ProjectImageValue( SecondaryAxis, pt ), fXMax );
			}
			return true;
		}
		public override List<PointF[]> GetGraphData( ExportInfo ei ) {
			List<PointF[]> retVal = new List<PointF[]>();
			PointF[] pts = GetGraphData();
			if( pts != null ) {
				retVal.Add( pts );
			}
			return retVal;
		}
		public override RectangleF GetParentBoundingRectangle() {
			// The bounds cover raw, unprojected points. Example: (1,5) and (4,2) give X 1, Y 2,
			// width 3 and height 3. An empty series gives an empty rectangle.
			if( m_bDirty ) {
				if( m_Points.Count > 0 ) {
					PointF ptMin = new PointF( float.MaxValue, float.MaxValue );
					PointF ptMax = new PointF( float.MinValue, float.MinValue );
					foreach( PointF ptValue in m_Points ) {
						if( ptValue.X < ptMin.X ) {
							ptMin.X = ptValue.X;
						}
						if( ptValue.Y < ptMin.Y ) {
							ptMin.Y = ptValue.Y;
						}
						if( ptValue.X > ptMax.X ) {
							ptMax.X = ptValue.X;
						}
						if( ptValue.Y > ptMax.Y ) {
							ptMax.Y = ptValue.Y;
						}
					}
					m_rcCachedBounds =
						new RectangleF( ptMin.X, ptMin.Y, ptMax.X - ptMin.X, ptMax.Y - ptMin.Y );
				} else {
					m_rcCachedBounds = new RectangleF();
				}
				m_bDirty = false;
			}
			return m_rcCachedBounds;
		}
		#endregion

		#region Point editing
		internal void Add( PointF ptNew ) {
			m_Points.Add( ptNew );
			MarkDirty();
		}
		internal void RestoreNode( int nPoint, PointF ptValue ) {
			// Inserts at the given index, so a point taken out with Remove(int) goes back in its
			// old place.
			m_Points.Insert( nPoint, ptValue );
			MarkDirty();
		}
		internal void Remove( PointF ptData ) {
			// Removes only the first point equal to ptData.
			m_Points.Remove( ptData );
			MarkDirty();
		}
		internal PointF Remove( int nPoint ) {
			PointF ptRetVal = m_Points[nPoint];
			m_Points.RemoveAt( nPoint );
			MarkDirty();
			return ptRetVal;
		}
		internal int Count {
			get { return m_Points.Count; }
		}
		#endregion

		internal List<PointF> Points {
			// Returns the list itself, so changes made through it do not call MarkDirty.
			get { return m_Points; }
		}
		internal void Update( int nPoint, PointF pt ) {
			m_Points[nPoint] = pt;
			MarkDirty();
		}

		public override void Draw( Graphics dc, ImageMetrics Metrics, DisplayOptions Options, bool bDetail ) {
			if( Visibility == EVisibility.Hidden ) {
				return;
			}
			// Maps the current view onto the target window. Each point is transformed on its own
			// through a one-element array.
			Matrix mx = new Matrix( Metrics.CurrentView, Metrics.GetTargetWindow() );
			dc.ResetTransform();
			SizeF szfMarker = Metrics.MarkerSizeDisplay;
			PointF[] afPoints = new PointF[1];

			bool bSelected = ( Selection != ESelection.NotSelected );

			using( Pen penStroke = new Pen( Colour, 0f ) ) {
				using( Brush brFill = new SolidBrush( Colour ) ) {
					// Transparent series get a stroke with alpha 120, while the fill brush keeps
					// the full colour.
					if( Visibility == EVisibility.Transparent ) {
						penStroke.Color = Color.FromArgb( 120, Colour );
					}
					foreach( PointF ptNode in Points ) {
						afPoints[0] = ptNode;
						mx.TransformPoints( afPoints );
						NodeMarker.DrawCross( dc, afPoints[0], szfMarker.Width, penStroke, brFill, bSelected );
					}
				}
			}
			mx.Dispose();
		}
	}
	/// <summary>
	/// Lets the node editor drag one scatter point, identified by its index, which must stay valid
	/// while the node exists. Any position is accepted and written back through Update.
	/// </summary>
	internal class ScatterDataNode : INode {
		private PointF m_ptOriginal;
		private ScatterSeries m_Series;
		private int m_nPoint;
		internal ScatterDataNode( ScatterSeries Series, int nPoint ) {
			m_Series = Series;
			m_nPoint = nPoint;
			m_ptOriginal = Series.Points[m_nPoint];
		}

		#region INode Members

		public bool ValidatePosition( ref PointF pt, bool bConstrain ) {
			return true;
		}

		public bool SetPosition( PointF pt ) {
			m_Series.Update( m_nPoint, pt );
			return true;
		}

		public PointF GetPosition() {
			return m_Series.Points[m_nPoint];
		}

		public void SetInitialPosition( PointF pt ) {
		}

		public void GetCursor( ref Cursor NewCursor ) {
			NewCursor = ObvolinCursors.ScatterAddMode;
		}

		public Series GetSeries() {
			return m_Series;
		}
		public RectangleF GetParentBoundingRectangle() {
			return m_Series.GetParentBoundingRectangle();
		}
		#endregion
	}
}
