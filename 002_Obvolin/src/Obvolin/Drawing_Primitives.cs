using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using System.Runtime.InteropServices;

namespace Obvolin
{
	/// <summary>
	///    ImageMetrics encapsulates the operations that scale and position an
	///    image in real window space.
    /// 
    ///    ImageMetrics take care of moving the data between image-space and
    ///    window-space. An ImageMetrics object is associated with a GraphWindow
    ///    and describes the current view of the Graph that is shown in that
    ///    GraphWindow.
	/// </summary>
	public class ImageMetrics
	{
        // A node is considered to be hit if it falls within this distance (in pixels) of the cursor
        private const float mc_fNodeHitThreshold = 4.0f;

        // Current Region of the image that is rendered
		private RectangleF m_rcCurrentView;
        // File Size of the image to be rendered
        private RectangleF m_rcMasterView;

        // Current render of the graph
        private Image m_imgGraph;
        // Window to render the image into
        private PictureBox m_pbDestination;
        // Detailed drawings
        private bool m_bDetail;
		private SizeF m_szMarkerGraph;
		private SizeF m_szMarkerDisplay;

		/// <summary>
		/// Fields are assigned before PictureResized because it reads the image and the window. At
		/// that point the current view is still empty, and it is replaced by the master view right
		/// after, so only the master view from that call is kept.
		/// </summary>
		public ImageMetrics(Image imgGraph, PictureBox pbDestination, bool bDetail)
		{
			m_imgGraph = imgGraph;
			m_pbDestination = pbDestination;
			m_bDetail = bDetail;

			// Calculate the master view as if the window
			// has been resized. This will be the largest rectange
			// that will completely fit within both the image and the window.
			PictureResized();

			// Show everything in the master view.
			m_rcCurrentView = m_rcMasterView;

			// Marker sizes depend on the current view, so they are computed only once it is set.
			CalculateMarkerSize();
		}

        public Rectangle Client
        {
            get { return m_pbDestination.ClientRectangle; }
        }

        public bool IsDetail
        {
            get { return m_bDetail; }
        }

		public RectangleF CurrentView
		{
			get { return m_rcCurrentView; }
		}

        /// <summary>
        /// Called whenever a view is resized. The new master view will have been
        /// recalculated.
        /// </summary>
		public void PictureResized()
		{
			// Calculate window aspect ratio.
            System.Drawing.Rectangle rcPicture = m_pbDestination.ClientRectangle;
			// Width over height of the client area; for example, 800x600 gives 1.333. The master
			// and current views both keep this ratio, so the image is never stretched.
			float fWindowRatio = (float)rcPicture.Width / (float)m_pbDestination.ClientRectangle.Height;

			// Adjust the image to fit the window.
			if ( m_imgGraph.Height * fWindowRatio >= m_imgGraph.Width )
			{
				// The image is padded to the window ratio on one axis. Example: a 1000x500 image
				// in an 800x600 window gives 500*1.333=667, which is less than 1000, so the else
				// branch gives 1000x750.
				m_rcMasterView = new RectangleF(0, 0, m_imgGraph.Height * fWindowRatio, m_imgGraph.Height);
			}
			else
			{
				m_rcMasterView = new RectangleF(0, 0, m_imgGraph.Width, m_imgGraph.Width / fWindowRatio);
			}
			// When the padded view is smaller than the window on both axes, the client size is
			// used instead. A small image is then shown at one image pixel per window pixel rather
			// than enlarged.
			if ( m_rcMasterView.Width < m_pbDestination.ClientRectangle.Width )
			{
				if ( m_rcMasterView.Height < m_pbDestination.ClientRectangle.Height )
				{
					m_rcMasterView.Height = m_pbDestination.ClientRectangle.Height;
					m_rcMasterView.Width = m_pbDestination.ClientRectangle.Width;
				}
			}

			// Center the view on the image.
			PointF ptWin = new PointF(m_rcMasterView.Width / 2, m_rcMasterView.Height / 2);
			// This is integer division, so an odd image size loses half a pixel; for example, 1001
			// gives 500.
			PointF ptImg = new PointF(m_imgGraph.Width / 2, m_imgGraph.Height / 2);
			// Centers the padding around the image, so the master view can start at a negative
			// coordinate. In the 1000x750 example it spans Y from -125 to 625.
			m_rcMasterView.Offset(ptImg.X - ptWin.X, ptImg.Y - ptWin.Y);

			// Save the center of the current view before we change it.
			PointF ptCenter = CenterOfView();

			// Adjust the current view to fit the new aspect ratio.
			m_rcCurrentView.Width = fWindowRatio * m_rcCurrentView.Height;
			// If window is now bigger than the image (we zoomed out).
			if ( m_rcCurrentView.Width > m_rcMasterView.Width )
			{
				m_rcCurrentView.Width = m_rcMasterView.Width;
			}
			if ( m_rcCurrentView.Height > m_rcMasterView.Height )
			{
				m_rcCurrentView.Height = m_rcMasterView.Height;
			}

			// Keep the top/left in the image.
			if ( m_rcCurrentView.X < m_rcMasterView.X )
			{
				m_rcCurrentView.X = m_rcMasterView.X;
			}
			if ( m_rcCurrentView.Y < m_rcMasterView.Y )
			{
				m_rcCurrentView.Y = m_rcMasterView.Y;
			}
			// Pull back bottom/right into the image.
			if ( m_rcCurrentView.Right > m_rcMasterView.Right )
			{
				// Shifting rather than shrinking keeps the size just fitted. CenterOn then moves
				// the view back to the old center within bounds.
				m_rcCurrentView.X -= (m_rcCurrentView.Right - m_rcMasterView.Right);
			}
			if ( m_rcCurrentView.Bottom > m_rcMasterView.Bottom )
			{
				m_rcCurrentView.Y -= (m_rcCurrentView.Bottom - m_rcMasterView.Bottom);
			}

			// Keep the current view centered on the area
			// of the graph that was visible before the resize happened.
			CenterOn(ptCenter);
			CalculateMarkerSize();
		}

		/// <summary>
		/// The marker edge is 5 window pixels times the zoom, with the zoom clamped to 1..5, giving
		/// 5 to 25 pixels. Example: zoom 2 gives 10x10 display pixels, which are then converted to
		/// image units. This must run after every change to the current view.
		/// </summary>
		private void CalculateMarkerSize()
		{
			// 5 pixel wide display box.
			// Convert to image coordinates.
			float fZoom = m_rcMasterView.Width / m_rcCurrentView.Width;
			if ( fZoom < 1.0f ) fZoom = 1.0f;
			if ( fZoom > 5.0f ) fZoom = 5.0f;
			m_szMarkerDisplay = new SizeF(5.0f * fZoom, 5.0f * fZoom);
			m_szMarkerGraph = WindowToImage(m_szMarkerDisplay);
		}

		/// <summary>
		/// Returns the Window coordinates of the current view
		/// when rendered onto an identically sized window.
		/// 
		/// Useful for calculating Affine Transforms.
		/// </summary>
		public PointF[] GetTargetWindow()
		{
			// Upper-left, upper-right and lower-left corners, the three-point form
			// Graphics.DrawImage takes for a destination parallelogram.
			PointF[] rgTargetWindow = new PointF[3];
			rgTargetWindow[0] = new PointF(0, 0);
			rgTargetWindow[1] = new PointF(m_pbDestination.ClientRectangle.Width, 0);
			rgTargetWindow[2] = new PointF(0, m_pbDestination.ClientRectangle.Height);
			return rgTargetWindow;
		}

		public SizeF MarkerSizeGraph
		{
			get { return m_szMarkerGraph; }
		}

		public SizeF MarkerSizeDisplay
		{
			get { return m_szMarkerDisplay; }
		}

        /// <summary>
        /// Returns the amount the current view is
        /// zoomed in. Zoom = 2 means it takes twice as
        /// many pixels from the file to fill the window.
        /// 
        /// Zoom of less than 1 zooms out.
        /// </summary>
        public float CurrentZoom
        {
            get
            {
                // Master width over current width; for example, 1000 / 250 = 4.
                return m_rcMasterView.Width / m_rcCurrentView.Width;
            }            
        }

		/// <summary>
		/// Converts a point in window coordinates to image coordinates
		/// based upon the current view.
		/// </summary>
        /// <param name="nX">Local Screen Coordinate</param>
        /// <param name="nY">Local Screen Coordinate</param>        
		public PointF WindowToImage(int nX, int nY)
		{
			// Example: with client width 800, view Left 100 and view width 400, window x 400 maps
			// to 400/800*400+100 = 300.
			PointF ptImage = new PointF(	(float)(nX) / (float)m_pbDestination.ClientRectangle.Width * m_rcCurrentView.Width + m_rcCurrentView.Left,
											(float)(nY) / (float)m_pbDestination.ClientRectangle.Height * m_rcCurrentView.Height + m_rcCurrentView.Top );
			return ptImage;
		}

		/// <summary>
		/// Converts a delta from window coordinates to image coordinates.
		/// </summary>
		public SizeF WindowToImage(SizeF sz)
		{
			// A delta has no offset, so only the scale is applied.
			SizeF szImage = new SizeF(	sz.Width / m_pbDestination.ClientRectangle.Width * m_rcCurrentView.Width,
										sz.Height / m_pbDestination.ClientRectangle.Height * m_rcCurrentView.Height );
			return szImage;
		}

		/// <summary>
		/// Converts a point in image coordinates to screen coordinates
		/// </summary>
		public PointF ImageToWindow(PointF ptSource)
		{
			// Inverse of WindowToImage. The result is not clamped to the client area.
			PointF ptWindow = new PointF(	(ptSource.X - m_rcCurrentView.Left) / m_rcCurrentView.Width * m_pbDestination.ClientRectangle.Width,
											(ptSource.Y - m_rcCurrentView.Top) / m_rcCurrentView.Height * m_pbDestination.ClientRectangle.Height );
			return ptWindow;
		}

		/// <summary>
		/// Converts a distance in image coords to a distance in window coords
		/// </summary>
		public SizeF		ImageToWindow(SizeF szSource)
		{
			SizeF szWindow = new SizeF(	szSource.Width / m_rcCurrentView.Width * m_pbDestination.ClientRectangle.Width,
										szSource.Height / m_rcCurrentView.Height * m_pbDestination.ClientRectangle.Height );
			return szWindow;
		}

		/// <summary>
        /// Converts a rectangle from image coordinates to window coordinates.
		/// </summary>
		public RectangleF ImageToWindow(RectangleF rcSource)
		{
			RectangleF rcWindow = new RectangleF( ImageToWindow(rcSource.Location), ImageToWindow(rcSource.Size) );
			return rcWindow;
		}

		/// <summary>
		/// Scrolls the view to the specified location.
		/// </summary>
		public void ScrollTo(int nX, int nY)
		{
			// Arguments are image coordinates of the view's top-left corner, the same units the
			// scroll getters return.
			ScrollTo((float)nX, (float)nY);
			CalculateMarkerSize();
		}

		/// <summary>
		/// Scrolls the view to the specified X location, leaving the vertical position unchanged.
        /// 
        /// Used for horizontal scrollbar where we dont want to affect the y axis
		/// </summary>
		public void ScrollHTo(int nX)
		{
			ScrollTo((float)nX, m_rcCurrentView.Top);
			CalculateMarkerSize();
		}

		/// <summary>
		/// Scrolls the view to the specified Y location, leaving the horizontal position unchanged.
        /// 
        /// Used for vertical scrollbar where we dont want to affect the x axis
		/// </summary>
		public void ScrollVTo(int nY)
		{
			ScrollTo(m_rcCurrentView.Left, (float)nY);
			CalculateMarkerSize();
		}

		/// <summary>
		/// Scrolls the view to the specified location.
		/// </summary>
		public void ScrollTo(float fX, float fY)
		{
			// Adjust bounds to zoom.
			RectangleF rcNewView = new RectangleF(fX, fY, m_rcCurrentView.Width, m_rcCurrentView.Height);

			// Make sure we are inside bounds.
			m_rcCurrentView = SanatizeView(rcNewView);
			CalculateMarkerSize();
		}

		/// <summary>
		/// Centers the image on the specified location.
		/// </summary>
		public void CenterOn(PointF ptPosition)
		{
			// Adjust bounds to zoom.
			RectangleF rcNewView = new RectangleF(ptPosition.X - m_rcCurrentView.Width / 2, 
                                                  ptPosition.Y - m_rcCurrentView.Height / 2, 
                                                  m_rcCurrentView.Width, 
                                                  m_rcCurrentView.Height);

			// Make sure we are inside bounds.
			m_rcCurrentView = SanatizeView(rcNewView);
			CalculateMarkerSize();
		}

		/// <summary>
		/// dScale multiplies the view height: below 1 zooms in, above 1 zooms out. The image point
		/// under the cursor stays under the cursor.
		/// </summary>
		public void Zoom(double dScale, Point ptCursor)
		{
            // Record the current cursor position.
			PointF ptCursorAsImage = WindowToImage(ptCursor.X, ptCursor.Y);

            // Scale to the specified zoom, while maintaining our aspect ratio.
            SizeF szNewView;
            // Zero and negative scales are rejected, since they would give an empty or inverted
            // view.
            if (dScale <= Double.Epsilon)
                throw new ArgumentOutOfRangeException();
            float fWindowRatio = (float)m_pbDestination.ClientRectangle.Width / (float)m_pbDestination.ClientRectangle.Height;
            // Width is derived from the new height and the window ratio, so the view takes the
            // window's shape.
            szNewView = new SizeF((float)(m_rcCurrentView.Size.Height * dScale * fWindowRatio), (float)(m_rcCurrentView.Size.Height * dScale));

			// Get the new rect.
            RectangleF rcNewView = new RectangleF(0, 0, szNewView.Width, szNewView.Height);
			// This is where the cursor would land in the new view placed at the origin; the offset
			// below moves the view so both image points match. Example: in a window 800 wide with
			// an old view of 0..1000, cursor x 400 is image 500. With dScale 0.5 the new width is
			// 500, the cursor lands at 250, and an offset of 250 gives a view of 250..750.
			PointF ptNewImage = new PointF(	(float)(ptCursor.X) / (float)m_pbDestination.ClientRectangle.Width * rcNewView.Width + rcNewView.Left,
											(float)(ptCursor.Y) / (float)m_pbDestination.ClientRectangle.Height * rcNewView.Height + rcNewView.Top );
			rcNewView.Offset(ptCursorAsImage.X - ptNewImage.X, ptCursorAsImage.Y - ptNewImage.Y);

			// Make sure we are inside bounds.
			m_rcCurrentView = SanatizeView(rcNewView);
			CalculateMarkerSize();
		}

        /// <summary>
        /// Sets the current view to the specified zoom centered
        /// on the current view.
        /// </summary>        
        public void SetZoom(float fZoomFactor)
        {
            // Calculate the new width of the view.
            SizeF szView = new SizeF(   (float)m_pbDestination.ClientRectangle.Width / fZoomFactor,
                (float)m_pbDestination.ClientRectangle.Height / fZoomFactor );

            // Get the current center
            PointF ptCenter = CenterOfView();

            // Create the new rectangle
            RectangleF rcNewView = new RectangleF(  ptCenter.X - szView.Width / 2, ptCenter.Y - szView.Height / 2,
                szView.Width, szView.Height);

            // The factor counts window pixels per image pixel, not zoom relative to the master
            // view as CurrentZoom does. A factor of 2 in an 800 pixel wide window gives a view 400
            // wide.
            m_rcCurrentView = SanatizeView(rcNewView);
            CalculateMarkerSize();
        }

		/// <summary>
		/// Set the view to everything.
		/// </summary>
		public void ZoomAll()
		{
			// Show everything in the master view.
			m_rcCurrentView = m_rcMasterView;
			CalculateMarkerSize();
		}

        /// <summary>
        /// Returns the minimum size of the horizontal scroll.
        /// </summary>
        public int GetScrollHorzMin()
        {
            // Scroll values are image coordinates truncated to int. The minimum can be negative
            // because the master view is centered on the image.
            return (int)(m_rcMasterView.Left);
        }
        /// <summary>
        /// Returns the maximum size of the horizontal scroll.
        /// </summary>
        public int GetScrollHorzMax()
        {
            return (int)(m_rcMasterView.Right);
        }
        /// <summary>
        /// Returns the current position of the horizontal scroll.
        /// </summary>
        public int GetScrollHorzPosition()
        {
            return (int)(m_rcCurrentView.Left);
        }
        /// <summary>
        /// Returns the page size of the horizontal scroll.
        /// </summary>
        public int GetScrollHorzPageRange()
        {
            // Page size is the view width in image pixels, in the same units as position and
            // range.
            return (int)(m_rcCurrentView.Width);
        }

        /// <summary>
        /// Returns the minimum size of the vertical scroll.
        /// </summary>
        public int GetScrollVertMin()
        {
            return (int)(m_rcMasterView.Top);
        }
        /// <summary>
        /// Returns the maximum size of the vertical scroll.
        /// </summary>
        public int GetScrollVertMax()
        {
            return (int)(m_rcMasterView.Bottom);
        }
        /// <summary>
        /// Returns the current position of the vertical scroll.
        /// </summary>
        public int GetScrollVertPosition()
        {
            return (int)(m_rcCurrentView.Top);
        }
        /// <summary>
        /// Returns the page size of the vertical scroll.
        /// </summary>
        public int GetScrollVertPageRange()
        {
            return (int)(m_rcCurrentView.Height);
        }

		/// <summary>
		/// Takes a view and changes it to conform with image bounds.
		/// </summary>
		protected RectangleF SanatizeView(RectangleF rcView)
		{
            // Can't be smaller than 1 pixel each side, 
            // and aspect ratio must match window.
			RectangleF rcSmallestView = CalculateSmallestView();
            // Can't be bigger than everything
			RectangleF rcLargestView = m_rcMasterView;

			// If either axis is too big, the whole view is replaced by the master view, position
			// included.
			if ( rcView.Width > rcLargestView.Width || rcView.Height > rcLargestView.Height )
			{
				rcView = rcLargestView;
			}

			// This is checked after the largest size, so when the smallest view is bigger than the
			// master view, the smallest view wins. It sits at the origin until the shifts below
			// move it.
			if ( rcView.Width < rcSmallestView.Width || rcView.Height < rcSmallestView.Height )
			{
				rcView = rcSmallestView;
			}

			// Off left end.
			if ( rcView.Left < rcLargestView.Left )
			{
				// Left and top are corrected before right and bottom, so a view larger than the
				// master view ends up aligned to the right and bottom edges.
				rcView.Offset(rcLargestView.Left - rcView.Left, 0);
			}

			if ( rcView.Top < rcLargestView.Top )
			{
				rcView.Offset(0, rcLargestView.Top - rcView.Top);
			}

			// Off rhs
			if ( rcView.Right > rcLargestView.Right )
			{
				rcView.Offset(rcLargestView.Right - rcView.Right, 0);
			}

			if ( rcView.Bottom > rcLargestView.Bottom )
			{
				rcView.Offset(0, rcLargestView.Bottom - rcView.Bottom);
			}

			return rcView;
		}

		/// <summary>
        /// Returns the Point around which the view is centered.
		/// </summary>
		public PointF CenterOfView()
		{
			return new PointF(m_rcCurrentView.X + m_rcCurrentView.Width / 2, m_rcCurrentView.Y + m_rcCurrentView.Height / 2);
		}

        /// <summary>
        /// Returns the Widest View available based on
        /// the size of the image.
        /// </summary>
		public RectangleF CalculateLargestView()
		{
			return m_rcMasterView;
		}
		
        /// <summary>
        /// Returns the smallest view allowed based on
        /// the size of the window.
        /// </summary>
		public RectangleF CalculateSmallestView()
		{
			// At least 1 pixel each side.
			Rectangle rcClient = m_pbDestination.ClientRectangle;

			// A zero-height client would divide by zero below, so a 10x10 view is returned
			// instead. Otherwise integer math gives height 10 and a truncated width; for example,
			// 800x600 gives 13x10.
			if ( rcClient.Height == 0 ) return new RectangleF(0,0,10,10);

            // To match window aspect ratio.
			return new RectangleF(0, 0, 10 * m_pbDestination.ClientRectangle.Width / m_pbDestination.ClientRectangle.Height, 10);
		}

		/// <summary>
		/// given shape1 find a rect with the same aspect ratio as the 
		/// window, that contains the rect.
		/// </summary>
		public SizeF ExpandToAspectRatio(SizeF szSource, SizeF szTargetShape)
		{
			// Both heights must be positive because they are divisors.
			if ( szSource.Height <= Single.Epsilon ||
				 szTargetShape.Height <= Single.Epsilon ) throw new ArgumentOutOfRangeException();

			float fRatioSource = szSource.Width / szSource.Height;
			float fRatioTarget = szTargetShape.Width / szTargetShape.Height;

			SizeF szFinal;
			// Only one side of szSource ever grows. Example: 100x100 with a 2:1 target becomes
			// 200x100, and 300x100 with a 2:1 target becomes 300x150.
			if ( fRatioSource < fRatioTarget )
			{
				szFinal = new SizeF(fRatioTarget * szSource.Height, szSource.Height);
			}
			else if ( fRatioSource > fRatioTarget )
			{
				szFinal = new SizeF(szSource.Width, szSource.Width / fRatioTarget);
			}
			else
			{
				szFinal = szSource;
			}

			return szFinal;
		}

		/// <summary>
		/// Updates a rectangle without erasing the background.
        /// The rectangle is specified in Image Coordinates.
		/// </summary>
		public void Invalidate(RectangleF rc)
		{
			RectangleF rcView = ImageToWindow(rc);
			// Example: (10.2, 20.7, 5.3, 5.0) becomes (9, 20, 6, 6), and Inflate then gives (7,
			// 18, 10, 10). The cast truncates toward zero.
			Rectangle rcInvalidate = new Rectangle(	(int)(rcView.Left - 0.5), (int)(rcView.Top - 0.5), 
												(int)(rcView.Width + 1), (int)(rcView.Height + 1));

			// Always make invalidated rect slightly bigger to avoid anti-alias overlap touch.
			rcInvalidate.Inflate(2, 2);
			m_pbDestination.Invalidate(rcInvalidate);
		}

		/// <summary>
		/// Updates a rectangle without erasing the background.
        /// The rectangle is specified in Image Coordinates.
		/// </summary>
		public void Invalidate(RectangleF rc, bool bDrawNow)
		{
			Invalidate(rc);
			// Update paints the invalidated area before returning instead of waiting for the
			// message loop.
			if ( bDrawNow ) m_pbDestination.Update();
		}

		public void Invalidate()
        {
            m_pbDestination.Invalidate();
		}

		public void Invalidate(bool bDrawNow)
        {
            m_pbDestination.Invalidate();
			if ( bDrawNow ) m_pbDestination.Update();
		}

        /// <summary>
        /// Compares the squared distance with 4 squared, which is 16. No zoom scaling is applied,
        /// so the threshold is in whatever units both points share. Example: offsets of 3 and 2
        /// give 13, which is a hit. fMetric receives the squared distance even on a miss, so
        /// callers can rank candidates.
        /// </summary>
        public static bool HitTest(PointF ptTest, PointF ptCursor, ref float fMetric)
		{
			// In image coordinates
			SizeF szSearch = new SizeF( ptCursor.X - ptTest.X, 
										ptCursor.Y - ptTest.Y );
			fMetric = ( szSearch.Width * szSearch.Width ) + ( szSearch.Height * szSearch.Height );

            // Size of the hit box in pixels.
			bool bMatch = ( fMetric < ( mc_fNodeHitThreshold * mc_fNodeHitThreshold ) );             
			return bMatch;
		}
	}
    
    /// <summary>
    /// Defines a class of static functions that are not class specific.
    /// </summary>
	public class PointWriter
	{
		public PointWriter()
		{
		}

		/// <summary>
		/// Writes attributes on the element currently open, so call it after WriteStartElement and
		/// before any child content. XmlConvert formats invariantly, so the decimal separator does
		/// not follow the user's locale.
		/// </summary>
		public static void WritePointAsAttribute(XmlTextWriter xmlDoc, PointF pt)
		{
            xmlDoc.WriteAttributeString("x", System.Xml.XmlConvert.ToString(pt.X));
            xmlDoc.WriteAttributeString("y", System.Xml.XmlConvert.ToString(pt.Y));
		}
	}
}
