/*
 * Maps between window pixel coordinates of a PictureBox and logical image coordinates. It does
 * this through a current view rectangle that sits inside a master view. Scrolling, centering and
 * zooming each build a requested rectangle and pass it through SanatizeView, which clamps size and
 * position to the master view. The scroll getters expose those rectangles as integers. The
 * invalidate helpers convert image rectangles to window space before repainting. HitTest compares
 * squared distances against a fixed threshold.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obvolin
{
	public partial class ImageMetrics
	{
		/// <summary>
		/// HitTest compares squared distances, so a distance of 4 units becomes a limit of 16.
		/// </summary>
		const float mc_fNodeHitThreshold = 4; // threshold distance when selecting a node/handle

		/// <summary>
		/// Visible part of the image in image units. Every method except the constructor and
		/// ZoomAll updates it only through SanatizeView.
		/// </summary>
		RectangleF		m_rcCurrentView;
		/// <summary>
		/// Outer bound the current view may not exceed. It also gives the scroll minimum and
		/// maximum.
		/// </summary>
		RectangleF		m_rcMasterView;
		Image			m_imgGraph;
		PictureBox		m_pbDestination;

		public ImageMetrics (Image imgGraph, PictureBox pbDestination)
		{
			// The view copy below must come after PictureResized, so that the initial current view
			// equals the master view as left by that call.
			m_imgGraph = imgGraph;
			m_pbDestination = pbDestination;
			PictureResized ();
			m_rcCurrentView = m_rcMasterView;
		}

		public RectangleF CurrentView
		{
			get
			{
				return m_rcCurrentView;
			}
		}



		// conversion from Windows screen coordinates to Image logical coordinates
		public PointF WindowToImage (int nX, int nY)
		{
			// Scales the pixel position by the view-to-client ratio, then offsets by the view
			// origin. Example: client width 200, view Left 50, Width 100; pixel x 100 gives
			// 100/200*100+50 = 100.
			PointF ptImage = new PointF (
				(float) nX / (float) m_pbDestination.ClientRectangle.Width * m_rcCurrentView.Width + m_rcCurrentView.Left,
				(float) nY / (float) m_pbDestination.ClientRectangle.Height * m_rcCurrentView.Height + m_rcCurrentView.Top);
			return ptImage;
		}
		public SizeF WindowToImage (SizeF sz)
		{
			// Sizes are scaled only, with no origin offset.
			SizeF szImage = new SizeF (
				sz.Width / m_pbDestination.ClientRectangle.Width * m_rcCurrentView.Width,
				sz.Height / m_pbDestination.ClientRectangle.Height * m_rcCurrentView.Height);
			return szImage;
		}

		// conversion from Image logical coordinates to Windows screen coordinates
		public PointF ImageToWindow (PointF ptSource)
		{
			// Inverse of WindowToImage: subtract the view origin, then scale by client-to-view
			// ratio.
			PointF ptWindow = new PointF (
				(ptSource.X - m_rcCurrentView.Left) / m_rcCurrentView.Width * m_pbDestination.ClientRectangle.Width,
				(ptSource.Y - m_rcCurrentView.Top) / m_rcCurrentView.Height * m_pbDestination.ClientRectangle.Height);
			return ptWindow;
		}
		public SizeF ImageToWindow (SizeF szSource)
		{
			SizeF szWindow = new SizeF (
				szSource.Width / m_rcCurrentView.Width * m_pbDestination.ClientRectangle.Width,
				szSource.Height / m_rcCurrentView.Height * m_pbDestination.ClientRectangle.Height);
			return szWindow;
		}

		public RectangleF ImageToWindow (RectangleF rcSource)
		{
			RectangleF rcWindow = new RectangleF (ImageToWindow (rcSource.Location), ImageToWindow (rcSource.Size));
			return rcWindow;
		}

		public void ScrollTo (int nX, int nY)
		{
			ScrollTo ((float) nX, (float) nY);
		}
		public void ScrollHTo (int nX)
		{
			ScrollTo ((float) nX, m_rcCurrentView.Top);
		}
		public void ScrollVTo (int nY)
		{
			ScrollTo (m_rcCurrentView.Left, (float) nY);
		}
		/// <summary>
		/// Keeps the current size, moves the top-left corner, then lets SanatizeView pull it back
		/// inside the master view.
		/// </summary>
		public void ScrollTo (float fX, float fY)
		{
			RectangleF rcRequestedView = new RectangleF (
				fX,
				fY,
				m_rcCurrentView.Width,
				m_rcCurrentView.Height);
			m_rcCurrentView = SanatizeView (rcRequestedView);
		}

		public void CenterOn (PointF ptPosition)
		{
			// The requested rectangle may be shifted by clamping, so the point ends up centred
			// only when the view fits around it.
			RectangleF rcRequestedView = new RectangleF (
				ptPosition.X - m_rcCurrentView.Width  / 2,
				ptPosition.Y - m_rcCurrentView.Height / 2,
				m_rcCurrentView.Width,
				m_rcCurrentView.Height);
			m_rcCurrentView = SanatizeView (rcRequestedView);
		}

		// scale the "current view" by dScale centered about the mouse cursor position
		public void Zoom (double dScale, Point ptCursor)
		{
			// Taken before the view changes, this is the image point under the cursor, which the
			// new view tries to keep under the cursor.
			PointF ptCenter = WindowToImage (ptCursor.X, ptCursor.Y);
			// A scale above 1 enlarges the view (zooms out); a scale below 1 shrinks it.
			if (dScale <= double.Epsilon)
			{
				throw new ArgumentOutOfRangeException ();
			}
			SizeF szLargestView;
			PointF ptPos;
			RectangleF rcScaledCurrentView;
			// The new width is derived from the scaled height and the control's aspect ratio, so
			// the view takes the control's shape. Example: height 100, scale 0.5, client 400x200
			// gives a view of 100x50.
			float fAspectRatio = (float) m_pbDestination.ClientRectangle.Width / (float) m_pbDestination.ClientRectangle.Height;
			szLargestView = new SizeF ((float) (m_rcCurrentView.Size.Height * dScale * fAspectRatio), (float) (m_rcCurrentView.Size.Height * dScale));
			// for the logic below to work, szLargestView and ptPos must align with rcScaledCurrentView, so it gets tricky
			rcScaledCurrentView = new RectangleF (0, 0, szLargestView.Width, szLargestView.Height);
			// this is a little confusing but logically very simple
			ptPos = new PointF (
				(float) ptCursor.X / m_pbDestination.ClientRectangle.Width  * rcScaledCurrentView.Width  + rcScaledCurrentView.Left,
				(float) ptCursor.Y / m_pbDestination.ClientRectangle.Height * rcScaledCurrentView.Height + rcScaledCurrentView.Top);
			// rcScaledCurrentView now contains the "scaled" rectangle, since szLargestView is just the scaled version of m_rcCurrentView.  Align it.
			rcScaledCurrentView.Offset (ptCenter.X - ptPos.X, ptCenter.Y - ptPos.Y);
			// Example continued: a cursor at (200,100) lies at (50,25) in the 100x50 rectangle; if
			// the image point under it was (120,80), the view moves to origin (70,55). Clamping
			// may still shift this.
			m_rcCurrentView = SanatizeView (rcScaledCurrentView);
		}


		// zoom the view so that "zoom factor" of the image is in view
		public void SetZoom (float fZoomFactor)
		{
			SizeF szLargestView;
			// The zoom factor is window pixels per image unit: factor 2 on a 400x200 client gives
			// a 200x100 view centred on the old centre. A zero factor yields infinite sizes, which
			// SanatizeView replaces with the master view.
			szLargestView = new SizeF (m_pbDestination.ClientRectangle.Width / fZoomFactor, m_pbDestination.ClientRectangle.Height / fZoomFactor);
			PointF ptCenterOfView = CenterOfView ();
			RectangleF rcNewView = new RectangleF (
				ptCenterOfView.X - szLargestView.Width / 2,
				ptCenterOfView.Y - szLargestView.Height / 2,
				szLargestView.Width,
				szLargestView.Height);
			m_rcCurrentView = SanatizeView (rcNewView);
		}

		public void ZoomAll ()
		{
			// Assigned directly, without SanatizeView.
			m_rcCurrentView = m_rcMasterView;
		}

		/// <summary>
		/// The scroll getters truncate float edges and sizes toward zero.
		/// </summary>
		public int GetScrollHorzMin ()
		{
			return (int)m_rcMasterView.Left;
		}
		public int GetScrollHorzMax ()
		{
			return (int)m_rcMasterView.Right;
		}
		public int GetScrollHorzPosition ()
		{
			return (int)m_rcCurrentView.Left;
		}
		public int GetScrollHorzPageRange ()
		{
			return (int)m_rcCurrentView.Width;
		}
		public int GetScrollVertMin ()
		{
			return (int)m_rcMasterView.Top;
		}
		public int GetScrollVertMax ()
		{
			return (int)m_rcMasterView.Bottom;
		}
		public int GetScrollVertPosition ()
		{
			return (int)m_rcCurrentView.Top;
		}
		public int GetScrollVertPageRange ()
		{
			return (int)m_rcCurrentView.Height;
		}



		// sanatize the specified rectangle to keep the current view within sane limits (no zooming/scrolling past 100%)
		protected RectangleF SanatizeView (RectangleF rcView)
		{
			// Size is fixed first and position second. A view too large in either dimension
			// becomes the whole master view; one too small becomes the smallest view at origin
			// (0,0), which the edge checks then shift.
			RectangleF rcLargestView = m_rcMasterView;
			RectangleF rcSmallestView = CalculateSmallestView ();
			// first, make sure it's not too big
			if (rcView.Width > rcLargestView.Width || rcView.Height > rcLargestView.Height)
			{
				rcView = rcLargestView;
			}
			if (rcView.Width < rcSmallestView.Width || rcView.Height < rcSmallestView.Height)
			{
				rcView = rcSmallestView;
			}
			// now, make sure not to go scroll off the edge
			if (rcView.Left < rcLargestView.Left)
			{
				// Example: master Left 0, view Left -30, so the view moves right by 30 and keeps
				// its width.
				rcView.Offset (rcLargestView.Left - rcView.Left, 0);
			}
			if (rcView.Top < rcLargestView.Top)
			{
				rcView.Offset (0, rcLargestView.Top - rcView.Top);
			}
			// Right and bottom checks run last, so if the smallest view is larger than the master
			// view, they decide its final position.
			if (rcView.Right > rcLargestView.Right)
			{
				rcView.Offset (rcLargestView.Right - rcView.Right, 0);
			}
			if (rcView.Bottom > rcLargestView.Bottom)
			{
				rcView.Offset (0, rcLargestView.Bottom - rcView.Bottom);
			}
			return rcView;
		}

		public PointF CenterOfView ()
		{
			return new PointF (m_rcCurrentView.X + m_rcCurrentView.Width / 2, m_rcCurrentView.Y + m_rcCurrentView.Height / 2);
		}

		public RectangleF CalculateLargestView ()
		{
			return m_rcMasterView;
		}
		public RectangleF CalculateSmallestView ()
		{
			// This guard prevents an integer division by zero when the control has no height.
			if (m_pbDestination.ClientRectangle.Height == 0)
			{
				return new RectangleF (0, 0, 10, 10);
			}
			// The width uses integer arithmetic and is truncated: a 405x200 client gives 4050/200
			// = 20 wide by 10 high.
			return new RectangleF (0, 0, 10 * m_pbDestination.ClientRectangle.Width / m_pbDestination.ClientRectangle.Height, 10);
		}
		public SizeF ExpandToAspectRatio (SizeF szSource, SizeF szTargetShape)
		{
			// Grows one dimension to match the target's shape and never shrinks either. Example:
			// target 200x100 (ratio 2); source 100x100 becomes 200x100, and source 300x100 becomes
			// 300x150.
			if ((szSource.Height <= float.Epsilon) || (szTargetShape.Height <= float.Epsilon))
			{
				throw new ArgumentOutOfRangeException ();
			}
			float fSourceAspectRatio = szSource.Width / szSource.Height;
			float fTargetAspectRatio = szTargetShape.Width / szTargetShape.Height;
			SizeF szNew;
			if (fSourceAspectRatio < fTargetAspectRatio)
			{
				szNew = new SizeF (fTargetAspectRatio * szSource.Height, szSource.Height);
			}
			else if (fSourceAspectRatio > fTargetAspectRatio)
			{
				szNew = new SizeF (szSource.Width, szSource.Width / fTargetAspectRatio);
			}
			else // same aspect ratios
			{
				szNew = new SizeF (szSource);
			}
			return szNew;
		}

		
		// refreshing methods
		public void Invalidate (RectangleF rc)
		{
			RectangleF rcScaled = ImageToWindow (rc);
			// Subtracting 0.5 before truncating and adding 1 to the size make the integer
			// rectangle cover partly touched pixels.
			Rectangle rcToInvalidate = new Rectangle ((int) (rcScaled.Left - 0.5), (int) (rcScaled.Top - 0.5), (int) (rcScaled.Width + 1), (int) (rcScaled.Height + 1));
			// since the cursor has a bit of width maybe a pixel or so, we need to inflate the invalid rectangle
			rcToInvalidate.Inflate (2, 2);
			m_pbDestination.Invalidate (rcToInvalidate);
		}
		public void Invalidate (RectangleF rc, bool bDrawNow)
		{
			Invalidate (rc);
			if (bDrawNow)
			{
				// Update paints the invalidated region right away instead of waiting for the next
				// paint message.
				m_pbDestination.Update ();
			}
		}
		public void Invalidate ()
		{
			m_pbDestination.Invalidate ();
		}
		public void Invalidate (bool bDrawNow)
		{
			m_pbDestination.Invalidate ();
			if (bDrawNow)
			{
				m_pbDestination.Update ();
			}
		}

		// hit testing
		public static bool HitTest (PointF ptTest, PointF ptCursor, ref float fMetric)
		{
			// fMetric gets the squared distance even on a miss, so callers can pick the nearest
			// candidate. Example: offset (3,2) gives 13, a hit; offset (3,3) gives 18, a miss.
			SizeF szDistance = new SizeF (ptCursor.X - ptTest.X, ptCursor.Y - ptTest.Y);
			fMetric = szDistance.Width * szDistance.Width + szDistance.Height * szDistance.Height;
			return fMetric < mc_fNodeHitThreshold * mc_fNodeHitThreshold;
		}


	}
}
