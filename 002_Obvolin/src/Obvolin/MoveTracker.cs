using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Obvolin
{
	/// <summary>
	/// Summary description for MoveTracker.
	/// </summary>
	public class MoveTracker
	{
		public void DrawTracker( Graphics DC )
		{
			// Reset the transform so the icon is drawn in window pixels, centred on the origin,
			// whatever scaling the picture uses.
			DC.ResetTransform();
			Rectangle rcDest = new Rectangle(
				m_ptOrigin.X - (m_icoTracker.Width / 2),
				m_ptOrigin.Y - (m_icoTracker.Height / 2),
				m_icoTracker.Width,
				m_icoTracker.Height );
			DC.DrawIconUnstretched( m_icoTracker, rcDest );
		}

		public void MouseMove( MouseEventArgs EventArgs )
		{
			// Calculate the difference between the current mouse position and the tracker origin
			Size szDelta = new Size(
				EventArgs.X - m_ptOrigin.X,
				EventArgs.Y - m_ptOrigin.Y );
			// Integer division truncates toward zero, so an offset under 10 pixels on an axis
			// gives no scroll on that axis. For example, a 37-pixel offset scrolls 3 units per
			// move or tick.
			szDelta.Width /= 10;
			szDelta.Height /= 10;

			// Scroll
			Scroll( szDelta );

			// Store the last delta so that we still do something when the timer ticks and the
			// mouse has not been moved
			m_szLastDelta = szDelta;
		}

		public void MouseUp( MouseEventArgs EventArgs )
		{
			m_timerTrack.Stop();
		}

		/// <summary>
		/// Repeats the last delta so scrolling continues while the mouse is held still.
		/// </summary>
		public void Tick()
		{
			Scroll( m_szLastDelta );
		}

		private void Scroll( Size szDelta )
		{
			// If we haven't got a direction, then don't do anything
			if( szDelta.Width != 0 || szDelta.Height != 0 )
			{
				// Work out the destination point for the scrollbars
				Point ptScroll = new Point(
					m_hscrl.Value + szDelta.Width,
					m_vscrl.Value + szDelta.Height );
				// Clamp to the scroll bars' range, since setting Value outside Minimum..Maximum
				// throws.
				ptScroll.X = Math.Min( ptScroll.X, m_hscrl.Maximum );
				ptScroll.X = Math.Max( ptScroll.X, m_hscrl.Minimum );
				ptScroll.Y = Math.Min( ptScroll.Y, m_vscrl.Maximum );
				ptScroll.Y = Math.Max( ptScroll.Y, m_vscrl.Minimum );

				// Scroll
				m_hscrl.Value = ptScroll.X;
				m_vscrl.Value = ptScroll.Y;

				// Get the picture to redraw itself
				m_picImage.Invalidate();
				m_picImage.Update();
			}
		}

		private Point m_ptOrigin;
		private Icon m_icoTracker;
		private Size m_szLastDelta;
		private HScrollBar m_hscrl;
		private VScrollBar m_vscrl;
		private PictureBox m_picImage;
		private Timer m_timerTrack;
	}
}
