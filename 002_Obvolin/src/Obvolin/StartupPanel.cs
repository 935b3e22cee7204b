/*
 * Draws a start screen onto a picture box and makes clickable text links from SPLink objects. The
 * constructor builds every link and adds it to m_alLinks. Paint lays out the panes and calls each
 * link's DrawString, which records where the link was drawn. HitTest then checks the mouse against
 * those stored rectangles, so links respond only after a paint has placed them. Paint also checks
 * the stored registration code and the trial dates, which decide whether the warning banner and
 * the Register pane appear. The recent-file links are refilled from the recent-file manager on
 * every paint.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Obvolin
{
	public class StartupPanel : IBehaviour, IUIObject
	{
		/// <summary>
		/// Fixed number of recent-file link slots, created once in the constructor and refilled on
		/// each paint.
		/// </summary>
		private const int mc_nMRULinks = 5;

		/// <summary>
		/// The pane fill is partly transparent (alpha 200), so the background grid shows through
		/// the panes.
		/// </summary>
		private static readonly Color mc_clrPanelBackground = Color.FromArgb(200, 102, 153, 255);
		private static readonly Color mc_clrPanelShaddow = Color.FromArgb(150, 102, 153, 255);
		private static readonly Color mc_clrPanelHead = Color.FromArgb(0, 0, 102);
		private static readonly Color mc_clrPanelBorder = Color.Black;

		private PictureBox m_pbDisplaySurface;
		private SPLink m_splNewTraceFromFile;
		private SPLink m_splNewTraceClipboard;
		private SPLink m_splVisitOnlineStore;
		private SPLink m_splVisitOnlineStore2;
		private SPLink m_splEnterLicenseCode;
		private SPLink m_splLearnAboutTrial;
		private SPLink m_splHelpGettingStarted;
		private SPLink m_splHelpContents;
		private SPLink m_splVisitHomePage;
		private ArrayList m_asplMRULinks;
		private ArrayList m_alLinks;
		private Font m_fText;
		private Font m_fNote;
		private bool m_bRecentlyRegistered;
		private MRUManager.MRUManager m_RecentFileManager;
		private uint[] m_auDecoder;
		private string m_strRegistrationCode;
		private long m_lTrialStart;

		public StartupPanel(frmApp AppForm,
			PictureBox pbDisplaySurface,
			MRUManager.MRUManager RecentFileManager,
			string strRegistrationCode,
			long lTrialStart,
			bool bJR)
		{
			FontFamily ff;
			// If constructing the Tahoma family throws ArgumentException, both fonts fall back to
			// the generic sans-serif family at the same pixel sizes.
			try
			{
				ff = new FontFamily("Tahoma");
				m_fText = new Font(ff, 13f, FontStyle.Regular, GraphicsUnit.Pixel);
				m_fNote = new Font(ff, 11f, FontStyle.Regular, GraphicsUnit.Pixel);
			}
			catch(ArgumentException)
			{
				ff = new FontFamily(GenericFontFamilies.SansSerif);
				m_fText = new Font(ff, 13f, FontStyle.Regular, GraphicsUnit.Pixel);
				m_fNote = new Font(ff, 11f, FontStyle.Regular, GraphicsUnit.Pixel);
			}

			m_pbDisplaySurface = pbDisplaySurface;
			m_bRecentlyRegistered = false;
			m_alLinks = new ArrayList();

			StringFormat sfRight = new StringFormat();
			sfRight.Alignment = StringAlignment.Far;

			// Later combined with a valid code to show the "Thank you for registering" text.
			m_bRecentlyRegistered = bJR;

			m_splNewTraceFromFile = new SPLink("From a file", new EventHandler(AppForm.OnFileImportImage), m_fText, StringFormat.GenericDefault);
			m_alLinks.Add(m_splNewTraceFromFile);
			m_splNewTraceClipboard = new SPLink("From the Clipboard", new EventHandler(AppForm.OnFileNewClipboard), m_fText, StringFormat.GenericDefault);
			m_alLinks.Add(m_splNewTraceClipboard);

			// Table that Paint indexes by code character to get each character's 6-bit value.
			m_auDecoder = MeldeNex.Editor.Helpers.RV.BuildDecoder();

			m_splVisitOnlineStore = new SPLink("Visit", new EventHandler(AppForm.OnVisitPurchase), m_fText, StringFormat.GenericDefault);
			m_alLinks.Add(m_splVisitOnlineStore);
			m_splVisitOnlineStore2 = new SPLink("Register Now", new EventHandler(AppForm.OnVisitPurchase), m_fText, sfRight);
			m_alLinks.Add(m_splVisitOnlineStore2);

			m_lTrialStart = lTrialStart;

			m_splEnterLicenseCode = new SPLink("Enter", new EventHandler(AppForm.OnRegister), m_fText, StringFormat.GenericDefault);
			m_alLinks.Add(m_splEnterLicenseCode);
			m_splLearnAboutTrial = new SPLink("Learn more", new EventHandler(AppForm.OnHelpTrialVersion), m_fNote, sfRight);
			m_alLinks.Add(m_splLearnAboutTrial);
			m_splHelpGettingStarted = new SPLink("Getting started", new EventHandler(AppForm.OnHelpGettingStarted), m_fText, StringFormat.GenericDefault);
			m_alLinks.Add(m_splHelpGettingStarted);
			m_splHelpContents = new SPLink("Contents", new EventHandler(AppForm.OnHelpContents), m_fText, StringFormat.GenericDefault);
			m_alLinks.Add(m_splHelpContents);

			m_strRegistrationCode = strRegistrationCode;

			m_splVisitHomePage = new SPLink("Visit us on the Web", new EventHandler(AppForm.OnVisitHomePage), m_fText, StringFormat.GenericDefault);
			m_alLinks.Add(m_splVisitHomePage);

			m_RecentFileManager = RecentFileManager;
			m_asplMRULinks = new ArrayList(mc_nMRULinks);
			// The index is stored as a placeholder filename; Paint overwrites it with a real path
			// or an empty string.
			for(int nLink = 0; nLink < mc_nMRULinks; nLink++)
			{
				m_asplMRULinks.Add(new SPLink("MRU", new EventHandler(OnMRUItem), m_fText, StringFormat.GenericDefault));
				((SPLink)m_asplMRULinks[nLink]).Filename = nLink.ToString();
				// The recent-file links go into m_alLinks as well, so hover and click handling
				// cover them like the fixed links.
				m_alLinks.Add(m_asplMRULinks[nLink]);
			}
		}

		public void Paint(Graphics g)
		{
			// A vertical gradient (90 degrees) across the whole client area.
			Brush brBackground = new LinearGradientBrush(m_pbDisplaySurface.ClientRectangle,
				Color.FromArgb(102, 153, 255), Color.FromArgb(222, 222, 255), 90f, false);
			Pen pnGrid = new Pen(Color.FromArgb(232, 232, 255), 1f);
			g.FillRectangle(brBackground, m_pbDisplaySurface.ClientRectangle);
			brBackground.Dispose();

			// Grid lines; the counter is also used for the days left in the trial
			int n;
			// Grid lines every 20 px. Rows are bounded by the control's Height, and columns by the
			// client width.
			for(n = 20; n < m_pbDisplaySurface.Height; n += 20)
			{
				g.DrawLine(pnGrid, 0, n, m_pbDisplaySurface.ClientRectangle.Width, n);
			}
			for(n = 20; n < m_pbDisplaySurface.ClientRectangle.Width; n += 20)
			{
				g.DrawLine(pnGrid, n, 0, n, m_pbDisplaySurface.ClientRectangle.Height);
			}
			pnGrid.Dispose();

			// The logo is drawn only when the embedded resource exists. It is 200 px wide at Width
			// - 220, so it ends 20 px from the right edge.
			Stream stmLogo = Assembly.GetExecutingAssembly().GetManifestResourceStream("Obvolin.Startup.ObvolinText.wmf");
			if(stmLogo != null)
			{
				Metafile mfLogo = new Metafile(stmLogo);
				g.DrawImage(mfLogo, m_pbDisplaySurface.ClientRectangle.Width - 220, 10, 200, 67);
				mfLogo.Dispose();
				stmLogo.Dispose();
			}

			// DrawBeziers needs 3k+1 points. Each array has 13 = 1 + 3·4, so each curve is four
			// cubic segments.
			PointF[] aptRed = new PointF[]
			{
				new PointF(0f, 100.94f),
				new PointF(14.23f, 92.81f),
				new PointF(44.33f, 52.65f),
				new PointF(52.97f, 44.52f),
				new PointF(61.61f, 36.39f),
				new PointF(66.7f, 26.73f),
				new PointF(81.94f, 36.39f),
				new PointF(97.18f, 46.05f),
				new PointF(103.81f, 43.51f),
				new PointF(107.87f, 31.82f),
				new PointF(111.93f, 20.13f),
				new PointF(115.49f, 14.03f),
				new PointF(122.1f, 0f)
			};
			PointF[] aptBlue = new PointF[]
			{
				new PointF(0f, 101.45f),
				new PointF(-15.25f, 99.93f),
				new PointF(29.59f, 101.96f),
				new PointF(55f, 71.97f),
				new PointF(80.41f, 41.98f),
				new PointF(81.95f, 31.31f),
				new PointF(87.54f, 22.16f),
				new PointF(93.13f, 13.01f),
				new PointF(100.74f, 12.51f),
				new PointF(110.91f, 11.49f),
				new PointF(121.08f, 10.47f),
				new PointF(129.92f, 7.62f),
				new PointF(133.28f, 0f)
			};

			Pen pnCurve = new Pen(Color.Red, 2f);
			g.DrawBeziers(pnCurve, aptRed);
			pnCurve.Dispose();
			pnCurve = new Pen(Color.Blue, 2f);
			g.DrawBeziers(pnCurve, aptBlue);
			pnCurve.Dispose();

			bool bRegistered = false;

			Rectangle rc = DrawPane(g, new Rectangle(27, 110, 210, 140), "New Trace");
			SolidBrush brText = new SolidBrush(Color.Black);
			SolidBrush brNote = new SolidBrush(Color.FromArgb(255, 255, 153));

			g.DrawString("To begin, import a graph image:", m_fText, brText, rc);
			// Gaps of 1.5 line heights in integer pixels; a font Height of 15 gives 22.
			rc.Y += m_fText.Height * 3 / 2;
			rc.X += 8;
			m_splNewTraceFromFile.DrawString(g, rc);
			rc.Y += m_fText.Height;
			rc.X += 8;
			g.DrawString("(File -> Import)", m_fNote, brText, rc);
			rc.Y += m_fNote.Height * 3 / 2;
			rc.X -= 8;

			// Reading the clipboard can throw ExternalException. The link is then disabled: it
			// draws grey and its HitTest never reports a hit.
			try
			{
				IDataObject doClipboard = Clipboard.GetDataObject();
				m_splNewTraceClipboard.Enabled = doClipboard != null && doClipboard.GetDataPresent(DataFormats.Bitmap);
			}
			catch(System.Runtime.InteropServices.ExternalException)
			{
				m_splNewTraceClipboard.Enabled = false;
			}

			m_splNewTraceClipboard.DrawString(g, rc);
			rc.Y += m_fText.Height;
			rc.X += 8;
			g.DrawString("(File -> New from Clipboard)", m_fNote, brText, rc);

			// Check the registration code and the trial period
			int nChecksum = 11;
			// A null code is treated as an empty one.
			int nLength = m_strRegistrationCode != null ? m_strRegistrationCode.Length : 0;
			int nBytes = nLength * 6;
			// Each code character carries 6 bits, so this rounds up to whole bytes. For example,
			// 10 characters give 60 bits, which is 7 bytes with 4 bits left over, so 8 bytes.
			nBytes = nBytes / 8 + (nBytes % 8 == 0 ? 0 : 1);
			int nChar = 0;
			int nByte = 0;
			long lNow = DateTime.Now.Ticks;
			string strMessage;

			do
			{
				// Positions past the end of the code, and characters outside the table, are read
				// as '\0', so the table's first entry is used for them.
				char c0 = nChar < nLength && m_strRegistrationCode[nChar] < m_auDecoder.Length ? m_strRegistrationCode[nChar] : '\0';
				nChar++;
				char c1 = nChar < nLength && m_strRegistrationCode[nChar] < m_auDecoder.Length ? m_strRegistrationCode[nChar] : '\0';
				nChar++;
				char c2 = nChar < nLength && m_strRegistrationCode[nChar] < m_auDecoder.Length ? m_strRegistrationCode[nChar] : '\0';
				nChar++;
				char c3 = nChar < nLength && m_strRegistrationCode[nChar] < m_auDecoder.Length ? m_strRegistrationCode[nChar] : '\0';
				nChar++;

				// Packs four 6-bit values into a 24-bit block. Its three bytes sit at bits 16–23,
				// 8–15 and 0–7, and each pass of the loop consumes them in that order.
				uint uBlock = (m_auDecoder[c0] << 18) + (m_auDecoder[c1] << 12) + (m_auDecoder[c2] << 6) + m_auDecoder[c3];

				if(nByte < nBytes - 1)
				{
					// Every byte except the last is added when its index is even and subtracted
					// when it is odd.
					nChecksum += (int)((uBlock >> 16) & 255) * (1 - (nByte & 1) * 2);
				}
				else if(nByte == nBytes - 1 || nBytes == 0)
				{
					// Whole days since the trial started; n becomes the days left out of 31. For
					// example, 25 days used gives n = 6.
					long lDaysUsed = (lNow - m_lTrialStart) / TimeSpan.TicksPerDay;
					n = (int)(31L - lDaysUsed);
					// With an empty code, nBytes is 0, so the checksum's low 6 bits (11 at that
					// point) are compared with 0 and the check fails.
					bRegistered = (nChecksum & 63) == (nBytes > 0 ? (int)((uBlock >> 18) & 63) : 0);

					// Skips the warning when the code is valid, or when at most 22 days have
					// passed and the clock is not earlier than the trial start.
					if(bRegistered || (lDaysUsed <= 22L && lNow >= m_lTrialStart))
						break;

					// The message says the trial is finished when days are exhausted, when the
					// clock is before the start, or when a code was entered but did not match.
					// Otherwise it shows the days left.
					if(n < 0 || lNow < m_lTrialStart || nBytes > 0)
						strMessage = "Trial period finished.";
					else
						strMessage = string.Format("{0} days remain in trial period", n);

					// The warning banner sits at a fixed place, and the right-aligned "Register
					// Now" link is drawn inside it.
					rc = new Rectangle(67, 68, 270, 26);
					GraphicsPath gpWarning = MeldeNex.Drawing.RoundedRectangle.Create(rc, 10);
					g.FillPath(new SolidBrush(Color.LightSalmon), gpWarning);
					g.DrawPath(new Pen(mc_clrPanelBorder, 1f), gpWarning);
					rc.Inflate(-5, 0);
					rc.Y += 5;
					g.DrawString(strMessage, m_fText, new SolidBrush(mc_clrPanelHead), rc);
					m_splVisitOnlineStore2.DrawString(g, rc);
					break;
				}

				// The block's second and third bytes get signs from their own indexes. The bounds
				// checks keep bytes past nBytes out of the checksum.
				nByte++;
				if(nByte < nBytes)
					nChecksum += (int)((uBlock >> 8) & 255) * (1 - (nByte & 1) * 2);
				nByte++;
				if(nByte < nBytes)
					nChecksum += (int)(uBlock & 255) * (1 - (nByte & 1) * 2);
				nByte++;
			}
			while(nChar < nLength && nByte < nBytes);

			IEnumerator enRecent = m_RecentFileManager.GetEnumerator();

			// The right-hand panes widen with the window but never go below 210 px.
			int nPaneWidth = Math.Max(m_pbDisplaySurface.ClientRectangle.Width - 270, 210);
			SizeF szChar = g.MeasureString("The Quick Brown Fox Jumps Over The Lazy Dog", m_fText);
			szChar.Width /= "The Quick Brown Fox Jumps Over The Lazy Dog".Length;
			// The average character width comes from a pangram, and two characters are kept as
			// margin. For example, a 300 px pane with 7 px characters gives 42 - 2 = 40.
			int nMaxChars = (int)(nPaneWidth / szChar.Width) - 2;

			rc = DrawPane(g, new Rectangle(250, 110, nPaneWidth, 140), "Recent Files");
			g.DrawString("Open:", m_fText, brText, rc);
			rc.Y += m_fText.Height;
			rc.X += 8;
			for(int nLink = 0; nLink < m_asplMRULinks.Count; nLink++)
			{
				SPLink splLink = (SPLink)m_asplMRULinks[nLink];
				// Slots beyond the recent-file list get empty text and filename, so they draw
				// nothing and OnMRUItem ignores them.
				if(enRecent.MoveNext())
				{
					string strFile = enRecent.Current.ToString();
					splLink.Text = m_RecentFileManager.GetDisplayName(strFile, nMaxChars);
					splLink.Filename = strFile;
				}
				else
				{
					splLink.Text = string.Empty;
					splLink.Filename = string.Empty;
				}
				splLink.DrawString(g, rc);
				rc.Y += m_fText.Height;
			}

			// The Register pane is drawn when the code is invalid or registration is recent. Both
			// blocks below write into the rc it returns.
			if(!bRegistered || m_bRecentlyRegistered)
			{
				rc = DrawPane(g, new Rectangle(27, 270, 210, 120), "Register");
			}

			if(!bRegistered)
			{
				m_splVisitOnlineStore.DrawString(g, rc);
				// TextWidth is valid only because DrawString has just measured the link in this
				// pass, so the plain text starts right after it.
				g.DrawString("our online store", m_fText, brText, rc.Left + m_splVisitOnlineStore.TextWidth, rc.Top);
				rc.Y += m_fText.Height * 3 / 2;
				m_splEnterLicenseCode.DrawString(g, rc);
				g.DrawString("your license code", m_fText, brText, rc.Left + m_splEnterLicenseCode.TextWidth, rc.Top);
				rc.Y += m_fText.Height * 3 / 2;
				// n is the days-left value set by the trial check.
				g.DrawString(n <= 0 ? "Trial period has finished. Export is disabled" : "Try Obvolin free for 30 days. Then, export will be disabled.",
					m_fNote, brNote, rc);
				rc.Y += m_fText.Height * 3 / 2;
				rc.Width -= 8;
				m_splLearnAboutTrial.DrawString(g, rc);
			}

			if(m_bRecentlyRegistered && bRegistered)
			{
				g.DrawString("Thank you for registering", m_fText, brText, rc);
			}

			rc = DrawPane(g, new Rectangle(250, 270, nPaneWidth, 120), "Help");
			rc.X += 8;
			m_splHelpGettingStarted.DrawString(g, rc);
			rc.Y += m_fText.Height * 3 / 2;
			m_splHelpContents.DrawString(g, rc);
			rc.Y += m_fText.Height * 3 / 2;
			rc.Width -= 5;
			m_splVisitHomePage.DrawString(g, rc);

			StringFormat sfRight = new StringFormat();
			sfRight.Alignment = StringAlignment.Far;

			// strUser.Length is read without a null check, so this line expects a string back.
			string strUser = MeldeNex.Registration.RegistrationManager.GetRegisteredUser(Application.UserAppDataRegistry);
			string strVersion = typeof(frmApp).Assembly.GetName().Version.ToString();
			if(strUser.Length != 0)
				strMessage = string.Format("This copy of Obvolin is registered to {0}.\nVersion {1}", strUser, strVersion);
			else
				strMessage = string.Format("Unregistered.\nVersion {0}", strVersion);

			// The footer takes three note-font lines at the bottom, right-aligned with an 8 px
			// margin.
			rc = new Rectangle(0,
				m_pbDisplaySurface.ClientRectangle.Height - 3 * m_fNote.Height,
				m_pbDisplaySurface.ClientRectangle.Width - 8,
				3 * m_fNote.Height);
			g.DrawString(strMessage, m_fNote, brText, rc, sfRight);
			brText.Dispose();
			brNote.Dispose();
		}

		/// <summary>
		/// Draws a rounded pane with a 23 px title bar and returns the content area below it, inset
		/// by 5 px with the height unchanged. For example, (27,110,210,140) returns
		/// (32,138,205,140).
		/// </summary>
		private Rectangle DrawPane(Graphics g, Rectangle rcPane, string strTitle)
		{
			Rectangle rcHead = rcPane;
			rcHead.Height = 23;

			Brush brBackground = new SolidBrush(mc_clrPanelBackground);
			Brush brHead = new SolidBrush(mc_clrPanelHead);
			Pen pnBorder = new Pen(mc_clrPanelBorder, 1f);

			GraphicsPath gpPane = MeldeNex.Drawing.RoundedRectangle.Create(rcPane, 10);
			GraphicsPath gpHead = MeldeNex.Drawing.RoundedRectangle.Create(rcHead, 10,
				MeldeNex.Drawing.RoundedRectangle.RectangleCorners.TopLeft | MeldeNex.Drawing.RoundedRectangle.RectangleCorners.TopRight);

			g.FillPath(brBackground, gpPane);
			g.FillPath(brHead, gpHead);
			g.DrawPath(pnBorder, gpPane);

			FontFamily ff;
			Font fTitle;
			try
			{
				ff = new FontFamily("Tahoma");
				fTitle = new Font(ff, 14f, FontStyle.Bold, GraphicsUnit.Pixel);
			}
			catch(ArgumentException)
			{
				ff = new FontFamily(GenericFontFamilies.SansSerif);
				fTitle = new Font(ff, 14f, GraphicsUnit.Pixel);
			}

			SolidBrush brTitle = new SolidBrush(Color.White);
			g.DrawString(strTitle, fTitle, brTitle, rcHead.Left + 10, rcHead.Top + 2);
			brBackground.Dispose();
			brHead.Dispose();
			pnBorder.Dispose();
			gpPane.Dispose();
			gpHead.Dispose();
			fTitle.Dispose();
			ff.Dispose();
			brTitle.Dispose();

			rcPane.Y += rcHead.Height + 5;
			rcPane.X += 5;
			rcPane.Width -= 5;
			return rcPane;
		}

		private SPLink HitTest(int X, int Y)
		{
			SPLink splHit = null;
			PointF ptf = new PointF(X, Y);
			// Every link is tested, not just the first match, so each link updates its hover state
			// and repaints. If rectangles overlap, the last link in the list wins.
			foreach(SPLink splLink in m_alLinks)
			{
				if(splLink.HitTest(ptf, m_pbDisplaySurface))
					splHit = splLink;
			}
			return splHit;
		}

		/// <summary>
		/// The sender is the SPLink itself, because DoAction passes this.
		/// </summary>
		private void OnMRUItem(object sender, EventArgs e)
		{
			SPLink splLink = (SPLink)sender;
			if(splLink != null && splLink.Filename != null && splLink.Filename != string.Empty)
			{
				m_RecentFileManager.OpenFile(splLink.Filename);
			}
		}

		public bool OnMouseDown(MouseEventArgs e, ImageMetrics Metrics, ref Cursor NewCursor, IUIApplication UI)
		{
			return true;
		}

		public bool OnMouseUp(MouseEventArgs e, ImageMetrics Metrics, ref Cursor NewCursor, IUIApplication UI)
		{
			// A click fires the link under the pointer when the button is released.
			SPLink splLink = HitTest(e.X, e.Y);
			if(splLink != null)
				splLink.DoAction();
			return true;
		}

		public bool OnMouseMove(MouseEventArgs e, ImageMetrics Metrics, ref Cursor NewCursor, IUIApplication UI)
		{
			// The cursor is changed only over an enabled link; otherwise NewCursor is left as
			// passed in.
			if(HitTest(e.X, e.Y) != null)
				NewCursor = Cursors.Hand;
			return true;
		}

		public IBehaviour GetBehaviour()
		{
			return this;
		}

		public void Draw(Graphics dc, ImageMetrics Metrics, DisplayOptions Options, bool bDetail)
		{
			// In the detail pass the clip area is just filled white, and the panel is painted only
			// in the other pass.
			if(bDetail)
			{
				dc.FillRectangle(Brushes.White, dc.ClipBounds);
				return;
			}
			Paint(dc);
		}
	}

	/// <summary>
	/// A text link that remembers where it was last drawn. It draws red while hovered, blue
	/// otherwise, and grey when disabled, and a click invokes its EventHandler.
	/// </summary>
	internal class SPLink
	{
		private EventHandler m_ActionHandler;
		private string m_strText;
		private string m_strFilename;
		private RectangleF m_rcPosition;
		private Font m_fText;
		private StringFormat m_sfFormat;
		private bool m_bHit;
		private bool m_bEnabled;

		public SPLink(string strText, EventHandler Action, Font fText, StringFormat sfFormat)
		{
			m_strText = strText;
			m_ActionHandler = Action;
			m_rcPosition = new RectangleF(0, 0, 0, 0);
			m_bHit = false;
			m_fText = fText;
			m_sfFormat = sfFormat;
			m_bEnabled = true;
			m_strFilename = string.Empty;
		}

		public void DrawString(Graphics g, Rectangle rcText)
		{
			// Measuring at the rectangle's width makes wrapping match the drawn text. Far-aligned
			// links put their hit box against the rectangle's right edge.
			SizeF sz = g.MeasureString(m_strText, m_fText, rcText.Width);
			if(m_sfFormat.Alignment == StringAlignment.Near)
				m_rcPosition = new RectangleF(rcText.X, rcText.Y, sz.Width, sz.Height);
			else
				m_rcPosition = new RectangleF(rcText.Right - sz.Width, rcText.Y, sz.Width, sz.Height);

			Brush br;
			if(m_bEnabled)
				br = new SolidBrush(m_bHit ? Color.Red : Color.Blue);
			else
				br = new SolidBrush(Color.Gray);

			g.DrawString(m_strText, m_fText, br, rcText, m_sfFormat);
			br.Dispose();
		}

		public string Text
		{
			get { return m_strText; }
			set { m_strText = value; }
		}

		public float TextWidth
		{
			get { return m_rcPosition.Width; }
		}

		public bool Enabled
		{
			get { return m_bEnabled; }
			set { m_bEnabled = value; }
		}

		public string Filename
		{
			get { return m_strFilename; }
			set { m_strFilename = value; }
		}

		/// <summary>
		/// When the hover state changes, only the link's area is invalidated so it repaints in the
		/// new colour. A disabled link still tracks hover but never counts as hit.
		/// </summary>
		public bool HitTest(PointF ptfPosition, PictureBox pbDrawingSurface)
		{
			bool bWasHit = m_bHit;
			m_bHit = m_rcPosition.Contains(ptfPosition);
			if(m_bHit != bWasHit)
			{
				pbDrawingSurface.Invalidate(new Rectangle((int)m_rcPosition.X, (int)m_rcPosition.Y,
					(int)m_rcPosition.Width, (int)m_rcPosition.Height));
			}
			return m_bHit && m_bEnabled;
		}

		public void DoAction()
		{
			if(m_ActionHandler != null)
				m_ActionHandler(this, new EventArgs());
		}
	}
}
