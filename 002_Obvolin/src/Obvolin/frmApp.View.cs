using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obvolin
{
	/// <summary>
	/// The View commands: zoom in and out (also with the mouse wheel), actual size, zoom all, the
	/// scroll bars around the display, the detail view that magnifies the area under the cursor, and
	/// the "show extracted data" option.
	/// </summary>
	public partial class frmApp : IMessageFilter
	{
		private const int WM_MOUSEWHEEL = 0x020A;
		// Below 1 the view shrinks, which zooms in; its inverse zooms out
		private const double mc_dZoomInScale = 0.5;

		private MenuItem mnuViewZoomIn;
		private MenuItem mnuViewZoomOut;
		private MenuItem mnuViewActualSize;
		private MenuItem mnuViewZoomAll;
		private MenuItem mnuViewShowExtractedData;
		private HScrollBar hsbDisplay;
		private VScrollBar vsbDisplay;
		private PictureBox pbDetail;

		// The detail view over pbDetail; null while no document is open
		private ImageMetrics m_DetailMetrics;
		private bool m_bUpdatingScrollBars;

		partial void InitializeViewCommands()
		{
			mnuViewZoomIn = new MenuItem("Zoom &In", new EventHandler(OnViewZoomIn));
			mnuViewZoomOut = new MenuItem("Zoom &Out", new EventHandler(OnViewZoomOut));
			mnuViewActualSize = new MenuItem("&Actual Size", new EventHandler(OnViewActualSize));
			mnuViewZoomAll = new MenuItem("Zoom A&ll", new EventHandler(OnViewZoomAll));
			mnuViewShowExtractedData = new MenuItem("Show &Extracted Data", new EventHandler(OnViewShowExtractedData));
			mnuView.MenuItems.AddRange(new MenuItem[] {
				mnuViewZoomIn, mnuViewZoomOut, mnuViewActualSize, mnuViewZoomAll,
				new MenuItem("-"),
				mnuViewShowExtractedData });
			mnuView.Popup += new EventHandler(OnViewMenuPopup);

			// pbDisplay is first in pnlDisplay, so it is docked last and fills what the bars leave
			hsbDisplay = new HScrollBar();
			hsbDisplay.Dock = DockStyle.Bottom;
			hsbDisplay.Visible = false;
			hsbDisplay.ValueChanged += new EventHandler(OnDisplayHScroll);
			vsbDisplay = new VScrollBar();
			vsbDisplay.Dock = DockStyle.Right;
			vsbDisplay.Visible = false;
			vsbDisplay.ValueChanged += new EventHandler(OnDisplayVScroll);
			pnlDisplay.Controls.Add(hsbDisplay);
			pnlDisplay.Controls.Add(vsbDisplay);

			pbDetail = new PictureBox();
			pbDetail.Dock = DockStyle.Bottom;
			pbDetail.Height = pnlSide.Width;
			pbDetail.BackColor = Color.White;
			pbDetail.BorderStyle = BorderStyle.FixedSingle;
			pbDetail.Paint += new PaintEventHandler(OnDetailPaint);
			pbDetail.Resize += new EventHandler(OnDetailResize);
			pnlSide.Controls.Add(pbDetail);

			Application.AddMessageFilter(this);
			this.Disposed += new EventHandler(OnViewDisposed);
			pbDisplay.MouseMove += new MouseEventHandler(OnDetailFollowCursor);
			pbDisplay.Resize += new EventHandler(OnDisplayViewResized);

			DocumentChanged += new EventHandler(OnViewDocumentChanged);
			GraphRefreshed += new EventHandler(OnViewGraphRefreshed);
		}

		private void OnViewMenuPopup(object sender, EventArgs e)
		{
			mnuViewZoomIn.Enabled = mnuViewZoomOut.Enabled = mnuViewActualSize.Enabled = mnuViewZoomAll.Enabled = IsDocumentOpen;
			mnuViewShowExtractedData.Checked = m_DisplayOptions.ShowExtractedData;
		}

		#region Zoom
		/// <summary>Zooms in about the middle of the display.</summary>
		private void OnViewZoomIn(object sender, EventArgs e)
		{
			ZoomDisplay(mc_dZoomInScale, DisplayCentre());
		}

		private void OnViewZoomOut(object sender, EventArgs e)
		{
			ZoomDisplay(1.0 / mc_dZoomInScale, DisplayCentre());
		}

		/// <summary>One picture pixel to one screen pixel.</summary>
		private void OnViewActualSize(object sender, EventArgs e)
		{
			if (m_Metrics == null)
				return;
			m_Metrics.SetZoom(1f);
			RefreshGraph();
		}

		private void OnViewZoomAll(object sender, EventArgs e)
		{
			if (m_Metrics == null)
				return;
			m_Metrics.ZoomAll();
			RefreshGraph();
		}

		/// <summary>The wheel zooms about the point under the cursor: forward in, back out.</summary>
		internal void OnDisplayMouseWheel(object sender, MouseEventArgs e)
		{
			if (e.Delta > 0)
				ZoomDisplay(mc_dZoomInScale, e.Location);
			else if (e.Delta < 0)
				ZoomDisplay(1.0 / mc_dZoomInScale, e.Location);
		}

		/// <summary>
		/// The wheel message goes to the control with the focus, which the display never has, and
		/// Mono gives it the position within the control under the cursor: so the display takes
		/// every wheel turn made while the cursor is over it, unless another window has the focus.
		/// </summary>
		bool IMessageFilter.PreFilterMessage(ref Message m)
		{
			if (m.Msg != WM_MOUSEWHEEL || !pbDisplay.IsHandleCreated)
				return false;
			// Under Mono no control has the focus after a dialog closes, and the message then
			// names none
			Control Target = Control.FromChildHandle(m.HWnd);
			if (Target != null && Target.FindForm() != this)
				return false;
			Point ptCursor = pbDisplay.PointToClient(Control.MousePosition);
			if (!pbDisplay.ClientRectangle.Contains(ptCursor))
				return false;
			int nDelta = (short)((m.WParam.ToInt64() >> 16) & 0xFFFF);
			OnDisplayMouseWheel(pbDisplay, new MouseEventArgs(MouseButtons.None, 0, ptCursor.X, ptCursor.Y, nDelta));
			return true;
		}

		private void OnViewDisposed(object sender, EventArgs e)
		{
			Application.RemoveMessageFilter(this);
		}

		private void ZoomDisplay(double dScale, Point ptCursor)
		{
			if (m_Metrics == null)
				return;
			m_Metrics.Zoom(dScale, ptCursor);
			RefreshGraph();
		}

		private Point DisplayCentre()
		{
			Rectangle rcClient = pbDisplay.ClientRectangle;
			return new Point(rcClient.Width / 2, rcClient.Height / 2);
		}
		#endregion

		#region Scroll bars
		/// <summary>
		/// Sets the scroll bars from the view, in picture units: the range is the whole picture
		/// and the thumb the part on show.
		/// </summary>
		private void UpdateScrollBars()
		{
			if (m_Metrics == null)
				return;
			m_bUpdatingScrollBars = true;
			try
			{
				SetScrollBar(hsbDisplay, m_Metrics.GetScrollHorzMin(), m_Metrics.GetScrollHorzMax(), m_Metrics.GetScrollHorzPageRange(), m_Metrics.GetScrollHorzPosition());
				SetScrollBar(vsbDisplay, m_Metrics.GetScrollVertMin(), m_Metrics.GetScrollVertMax(), m_Metrics.GetScrollVertPageRange(), m_Metrics.GetScrollVertPosition());
			}
			finally
			{
				m_bUpdatingScrollBars = false;
			}
		}

		private static void SetScrollBar(ScrollBar sb, int nMin, int nMax, int nPage, int nPosition)
		{
			sb.Minimum = nMin;
			sb.Maximum = nMax;
			sb.LargeChange = Math.Max(nPage, 1);
			sb.SmallChange = Math.Max(nPage / 10, 1);
			sb.Value = Math.Min(Math.Max(nPosition, nMin), nMax);
		}

		private void OnDisplayHScroll(object sender, EventArgs e)
		{
			if (m_bUpdatingScrollBars || m_Metrics == null)
				return;
			m_Metrics.ScrollHTo(hsbDisplay.Value);
			RefreshGraph();
		}

		private void OnDisplayVScroll(object sender, EventArgs e)
		{
			if (m_bUpdatingScrollBars || m_Metrics == null)
				return;
			m_Metrics.ScrollVTo(vsbDisplay.Value);
			RefreshGraph();
		}

		/// <summary>The core handler has fitted the view to the new size already.</summary>
		private void OnDisplayViewResized(object sender, EventArgs e)
		{
			UpdateScrollBars();
		}
		#endregion

		#region Detail view
		private void OnViewDocumentChanged(object sender, EventArgs e)
		{
			m_DetailMetrics = null;
			if (IsDocumentOpen)
			{
				m_DetailMetrics = new ImageMetrics(m_Image, pbDetail, true);
				m_DetailMetrics.SetZoom(m_DisplayOptions.DetailZoom);
			}
			// Both bars change before one layout: Mono drops a layout asked for while one runs
			pnlDisplay.SuspendLayout();
			hsbDisplay.Visible = vsbDisplay.Visible = IsDocumentOpen;
			pnlDisplay.ResumeLayout();
			UpdateScrollBars();
			pbDetail.Invalidate();
		}

		private void OnViewGraphRefreshed(object sender, EventArgs e)
		{
			UpdateScrollBars();
			pbDetail.Invalidate();
		}

		/// <summary>The detail view centres on the picture point under the cursor.</summary>
		internal void OnDetailFollowCursor(object sender, MouseEventArgs e)
		{
			if (m_Metrics == null || m_DetailMetrics == null)
				return;
			m_DetailMetrics.CenterOn(m_Metrics.WindowToImage(e.X, e.Y));
			pbDetail.Invalidate();
		}

		private void OnDetailResize(object sender, EventArgs e)
		{
			if (m_DetailMetrics != null)
			{
				m_DetailMetrics.PictureResized();
				m_DetailMetrics.SetZoom(m_DisplayOptions.DetailZoom);
			}
			pbDetail.Invalidate();
		}

		internal void OnDetailPaint(object sender, PaintEventArgs e)
		{
			if (m_DetailMetrics != null)
			{
				e.Graphics.Clear(pbDetail.BackColor);
				// The rectangle form: libgdiplus stretches a view reaching past the picture's edge when
				// given the three corner points
				e.Graphics.DrawImage(m_Image, (RectangleF)pbDetail.ClientRectangle, m_DetailMetrics.CurrentView, GraphicsUnit.Pixel);
			}
			m_UIObjects.Draw(e.Graphics, m_DetailMetrics, m_DisplayOptions, true);
		}
		#endregion

		private void OnViewShowExtractedData(object sender, EventArgs e)
		{
			m_DisplayOptions.ShowExtractedData = !m_DisplayOptions.ShowExtractedData;
			mnuViewShowExtractedData.Checked = m_DisplayOptions.ShowExtractedData;
			RefreshGraph();
		}
	}
}
