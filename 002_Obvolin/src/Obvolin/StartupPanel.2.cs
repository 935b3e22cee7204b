/*
 * Draws the start page onto a PictureBox and turns clicks on it into actions, as an IEditor that
 * accepts no edits. The constructor creates one SPLink per clickable text, each bound to a handler
 * on the application form, and keeps them all in m_alLinks for hit testing. Paint lays out the
 * panes and places the links, and it checks the stored license code against the trial start using
 * the same decoding as RV. It also refills the recent-file links from the MRU manager. MouseUp
 * runs the action of the link under the pointer, so clicks act on the layout of the last Paint.
 */
using System; 
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.Windows.Forms;

using MeldeNex.Drawing;
using MeldeNex.ShellServices;
using MeldeNex.CommonControls;
using MeldeNex.Registration;
using MeldeNex.Editor;
using MeldeNex.Editor.Helpers;

namespace Obvolin
{
	public class StartupPanel: IEditor
	{
		/// <summary>
		/// Number of recent-file link slots; Paint fills only as many as the manager supplies and
		/// blanks the rest.
		/// </summary>
		private const int mc_nMRULinks = 5;
        /// <summary>
        /// The pane fill is partly transparent (alpha 200), so the grid drawn behind it shows
        /// through.
        /// </summary>
        private static readonly Color mc_clrPanelBackground = Color.FromArgb(200, 102, 153, 255);
        private static readonly Color mc_clrPanelShaddow = Color.FromArgb(150, 102, 153, 255);
        private static readonly Color mc_clrPanelHead = Color.FromArgb(0, 0, 102);
        private static readonly Color mc_clrPanelBorder = Color.Black;

		private PictureBox m_pbDisplaySurface;
		private SPLink	m_splNewTraceFromFile;
		private SPLink	m_splNewTraceClipboard;
		private SPLink	m_splVisitOnlineStore;
		private SPLink	m_splVisitOnlineStore2;
		private SPLink	m_splEnterLicenseCode;
		private SPLink	m_splLearnAboutTrial;
		private SPLink	m_splHelpGettingStarted;
		private SPLink	m_splHelpContents;
		private SPLink	m_splVisitHomePage;
		/// <summary>
		/// Holds every link in creation order. HitTest scans only this list, so a link must be
		/// added here to be clickable.
		/// </summary>
		private ArrayList m_asplMRULinks;
		private ArrayList m_alLinks;
		private Font		m_fText;
		private Font		m_fNote;
		private bool		m_bRecentlyRegistered;
        private MRUManager.MRUManager m_RecentFileManager;

        /// <summary>
        /// The decoder is built once in the constructor and reused on every Paint, together with
        /// the license code and trial start ticks passed in.
        /// </summary>
        uint[] m_auDecoder;
        string m_strLicenseCode;
        long m_lTrialStart;

		//--------------------------------------------------------------------
		public StartupPanel(frmApp AppForm, PictureBox pbDisplaySurface, MRUManager.MRUManager RecentFileManager, string s, long l, bool bJR)
		{
			// Falls back to the generic sans-serif family when the preferred family is not
			// installed, which makes the FontFamily constructor throw ArgumentException.
			try
			{
				FontFamily ff = new FontFamily("Tahoma");
				m_fText = new Font(ff, 13, FontStyle.Regular, GraphicsUnit.Pixel);
				m_fNote = new Font(ff, 11, FontStyle.Regular, GraphicsUnit.Pixel);
			}
			catch (ArgumentException)
			{
				FontFamily ff = new FontFamily(GenericFontFamilies.SansSerif);
				m_fText = new Font(ff, 13, FontStyle.Regular, GraphicsUnit.Pixel);
				m_fNote = new Font(ff, 11, FontStyle.Regular, GraphicsUnit.Pixel);
			}

			m_pbDisplaySurface = pbDisplaySurface;
			m_bRecentlyRegistered = false;

			m_alLinks = new ArrayList();
			StringFormat oSF = new StringFormat();
			oSF.Alignment = StringAlignment.Far;

			m_bRecentlyRegistered = bJR;
			m_splNewTraceFromFile = new SPLink("From a file", new EventHandler(AppForm.OnFileImportImage), m_fText, StringFormat.GenericDefault);
			m_alLinks.Add(m_splNewTraceFromFile);
			m_splNewTraceClipboard = new SPLink("From the Clipboard", new EventHandler(AppForm.OnFileNewClipboard), m_fText, StringFormat.GenericDefault);
			m_alLinks.Add(m_splNewTraceClipboard);

			m_auDecoder = RV.BuildDecoder();

			m_splVisitOnlineStore = new SPLink("Visit", new EventHandler(AppForm.OnVisitPurchase), m_fText, StringFormat.GenericDefault);
			m_alLinks.Add(m_splVisitOnlineStore);
			// This right-aligned second store link is drawn only inside the trial-status banner.
			m_splVisitOnlineStore2 = new SPLink("Register Now", new EventHandler(AppForm.OnVisitPurchase), m_fText, oSF);
			m_alLinks.Add(m_splVisitOnlineStore2);
            m_lTrialStart = l;
			m_splEnterLicenseCode = new SPLink("Enter", new EventHandler(AppForm.OnRegister), m_fText, StringFormat.GenericDefault);
			m_alLinks.Add(m_splEnterLicenseCode);
			m_splLearnAboutTrial = new SPLink("Learn more", new EventHandler(AppForm.OnHelpTrialVersion), m_fNote, oSF);
			m_alLinks.Add(m_splLearnAboutTrial);

			m_splHelpGettingStarted = new SPLink("Getting started", new EventHandler(AppForm.OnHelpGettingStarted), m_fText, StringFormat.GenericDefault);
			m_alLinks.Add(m_splHelpGettingStarted);
			m_splHelpContents = new SPLink("Contents", new EventHandler(AppForm.OnHelpContents), m_fText, StringFormat.GenericDefault);
			m_alLinks.Add(m_splHelpContents);

            m_strLicenseCode = s; 
			m_splVisitHomePage = new SPLink("Visit us on the Web", new EventHandler(AppForm.OnVisitHomePage), m_fText, StringFormat.GenericDefault);
			m_alLinks.Add(m_splVisitHomePage);

            m_RecentFileManager = RecentFileManager;
			m_asplMRULinks = new ArrayList(mc_nMRULinks);
			// Placeholder links that Paint overwrites with recent-file names on each draw. They
			// are also added to m_alLinks so HitTest can reach them.
			for (int N = 0; N < mc_nMRULinks; N++)
			{
				m_asplMRULinks.Add(new SPLink("MRU", new EventHandler(OnMRUItem), m_fText, StringFormat.GenericDefault));
				((SPLink)(m_asplMRULinks[N])).Filename = N.ToString();
				m_alLinks.Add(m_asplMRULinks[N]);
			}
		}

		//--------------------------------------------------------------------
		public void Paint(Graphics g)
		{
			// A vertical gradient (90 degrees) over the whole client area, then a grid of light
			// lines every 20 pixels.
			using (LinearGradientBrush lgb = new LinearGradientBrush(m_pbDisplaySurface.ClientRectangle, Color.FromArgb(102, 153, 255), Color.FromArgb(222,222,255), 90f, false))
				g.FillRectangle(lgb, m_pbDisplaySurface.ClientRectangle);
			// Draw the lines on the background
			Pen p = new Pen(Color.FromArgb(232, 232, 255), 1f);
			for(int Y=20; Y<m_pbDisplaySurface.Height; Y+=20)
				g.DrawLine(p, 0, Y, m_pbDisplaySurface.ClientRectangle.Width, Y);
			for(int X=20; X<m_pbDisplaySurface.ClientRectangle.Width; X+=20)
				g.DrawLine(p, X, 0, X, m_pbDisplaySurface.ClientRectangle.Height);
			p.Dispose();
            // Draw in the logo....
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Obvolin.Startup.ObvolinText.wmf");
            if (stream != null)
            {
                Metafile mfLogo = new Metafile(stream);
                g.DrawImage(mfLogo, m_pbDisplaySurface.ClientRectangle.Width - 220, 10, 200, 67);
                mfLogo.Dispose();
                stream.Dispose();
            }

            // Put some stuff in...
            PointF[] pt = new PointF[] {
                    new PointF(0.0f, 100.94f), new PointF(14.23f, 92.81f), new PointF(44.33f, 52.65f), new PointF(52.97f, 44.52f), 
                    new PointF(61.61f, 36.39f), new PointF(66.7f, 26.73f), new PointF(81.94f, 36.39f), new PointF(97.18f, 46.05f), 
                    new PointF(103.81f, 43.51f), new PointF(107.87f, 31.82f), new PointF(111.93f, 20.13f), new PointF(115.49f, 14.03f), 
                    new PointF(122.1f, 0f)
                };

            PointF[] pt1 = new PointF[] {
                    new PointF(0.0f, 101.45f), new PointF(-15.25f, 99.93f), new PointF(29.59f, 101.96f), new PointF(55f, 71.97f),
                    new PointF(80.41f, 41.98f), new PointF(81.95f, 31.31f), new PointF(87.54f, 22.16f), new PointF(93.13f, 13.01f),
                    new PointF(100.74f, 12.51f), new PointF(110.91f, 11.49f), new PointF(121.08f, 10.47f), new PointF(129.92f, 7.62f),
                    new PointF(133.28f, 0f)
                };
            // DrawBeziers needs 3n+1 points; each array has 13, which gives four joined curves.
            Pen p1 = new Pen(Color.Red, 2f);
            g.DrawBeziers(p1, pt);
            p1.Dispose();
            p1 = new Pen(Color.Blue, 2f);
            g.DrawBeziers(p1, pt1);
            p1.Dispose();
            
            // Draw our preferences in...
            bool bValid = false;
            // DrawPane returns the area under the pane's title bar. Each following row moves rPane
            // down by one font height, or by one and a half.
            Rectangle rPane = DrawPane(g, new Rectangle(27 + 0, 110, 210, 140), "New Trace");
            SolidBrush solidBrush = new SolidBrush(Color.Black);
            SolidBrush yellow = new SolidBrush(Color.FromArgb(255, 255, 153));
            g.DrawString("To begin, import a graph image:", m_fText, solidBrush, rPane);
            rPane.Y += 3 * m_fText.Height / 2;
            rPane.X += 8;
            m_splNewTraceFromFile.DrawString(g, rPane);

            rPane.Y += m_fText.Height;
            rPane.X += 8;
            g.DrawString("(File -> Import)", m_fNote, solidBrush, rPane);
            rPane.Y += 3 * m_fNote.Height / 2;
            rPane.X -= 8;
            try
            {
                // The clipboard link is enabled only when the clipboard holds a bitmap. If the
                // clipboard cannot be opened, ExternalException disables the link.
                IDataObject oIDO = Clipboard.GetDataObject();
                m_splNewTraceClipboard.Enabled = oIDO != null && oIDO.GetDataPresent(DataFormats.Bitmap);
                oIDO = null;
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
                m_splNewTraceClipboard.Enabled = false;
            }
            m_splNewTraceClipboard.DrawString(g, rPane);
            rPane.Y += m_fText.Height;
            rPane.X += 8;
            g.DrawString("(File -> New from Clipboard)", m_fNote, solidBrush, rPane);
            
            // Repeats the decoding and checksum of RV.DecodeAndChecksumAndTimeout inline, so the
            // day count is also at hand. The value 31 stays when the last-byte branch is never
            // reached.
            int nDaysRemaining = 31;
            int nChecksum = 11;
            int nChars = (m_strLicenseCode == null ? 0 : m_strLicenseCode.Length);
            int nBytes = nChars * 6;
            nBytes = nBytes / 8 + ((nBytes % 8 == 0) ? 0 : 1);
            int nCharIndex = 0;
            int nByteIndex = 0;
            long lNow = DateTime.Now.Ticks;
            do
            {
                char char0 = (nCharIndex < nChars && m_strLicenseCode[nCharIndex] < m_auDecoder.Length) ? m_strLicenseCode[nCharIndex] : (char)0;
                nCharIndex++;
                char char1 = (nCharIndex < nChars && m_strLicenseCode[nCharIndex] < m_auDecoder.Length) ? m_strLicenseCode[nCharIndex] : (char)0;
                nCharIndex++;
                char char2 = (nCharIndex < nChars && m_strLicenseCode[nCharIndex] < m_auDecoder.Length) ? m_strLicenseCode[nCharIndex] : (char)0;
                nCharIndex++;
                char char3 = (nCharIndex < nChars && m_strLicenseCode[nCharIndex] < m_auDecoder.Length) ? m_strLicenseCode[nCharIndex] : (char)0;
                nCharIndex++;
                uint uiBlock = (m_auDecoder[char0] << 18) + (m_auDecoder[char1] << 12) + (m_auDecoder[char2] << 6) + m_auDecoder[char3];
                if (nByteIndex < nBytes - 1)
                    nChecksum += (int)((uiBlock >> 16) & 255) * ((nByteIndex % 2 == 0) ? 1 : -1);
                else if (nByteIndex == nBytes - 1 || nBytes == 0)
                {
                    // 864000000000 ticks make one day. Example: a trial started 25 days ago gives
                    // 31 - 25 = 6 days remaining.
                    nDaysRemaining = (int)(31 - ((lNow - m_lTrialStart) / 864000000000L));
                    bValid = ((nChecksum & (int)0x3F) == ((nBytes > 0) ? (uiBlock >> 18 & 63) : 0));
                    // No banner is drawn when the code passes the checksum, or when at most 22
                    // whole days have passed and the start is not in the future. Example: 25
                    // elapsed days with no valid code is past 22, so the banner appears.
                    if (bValid || ((lNow - m_lTrialStart) / 864000000000L) <= 22 && lNow >= m_lTrialStart)
                    {
                        break;
                    }
                    else
                    {
                        string strLicenseStatus;
                        // The banner reports a finished trial when the day count is negative, when
                        // the start lies in the future, or when a code was entered but failed the
                        // checksum. Only with no code at all does it show a countdown such as "6
                        // days remain in trial period".
                        if ((nDaysRemaining < 0) || lNow < m_lTrialStart || nBytes > 0)
                            strLicenseStatus = string.Format("Trial period finished.");
                        else
                            strLicenseStatus = string.Format("{0} days remain in trial period", nDaysRemaining);
                        // The banner sits across the top, left of the logo, and the right-aligned
                        // Register Now link shares its line.
                        rPane = new Rectangle(66 + 1, 68, 270, 26);
                        GraphicsPath gp = RoundedRectangle.Create(rPane, 10);
                        g.FillPath(new SolidBrush(Color.LightSalmon), gp);
                        g.DrawPath(new Pen(mc_clrPanelBorder, 1f), gp);
                        rPane.Inflate(-5, 0);
                        rPane.Y += 5;
                        g.DrawString(strLicenseStatus, m_fText, new SolidBrush(mc_clrPanelHead), rPane);
                        m_splVisitOnlineStore2.DrawString(g, rPane);
                    }

                    break;
                }
                nByteIndex++;
                if (nByteIndex < nBytes)
                    nChecksum += (int)((uiBlock >> 8) & 255) * ((nByteIndex % 2 == 0) ? 1 : -1);
                nByteIndex++;
                if (nByteIndex < nBytes)
                    nChecksum += (int)((uiBlock >> 0) & 255) * ((nByteIndex % 2 == 0) ? 1 : -1);
                nByteIndex++;
            } while (nCharIndex < nChars && nByteIndex < nBytes);

            // Recently opened files
            IEnumerator IE = m_RecentFileManager.GetEnumerator();
            // The right-hand panes take the width left after the left column, but never less than
            // 210 pixels.
            int w = System.Math.Max(m_pbDisplaySurface.ClientRectangle.Width - 270, 210); // width of the dialog box we're going to draw....
            SizeF stringSize = g.MeasureString("The Quick Brown Fox Jumps Over The Lazy Dog", m_fText);
            // Gives the average character width, which sets how many characters a displayed file
            // name may use. Example: w = 400 with 7-pixel characters gives 57 - 2 = 55.
            stringSize.Width /= "The Quick Brown Fox Jumps Over The Lazy Dog".Length;
            int nAboutCharsPerLine = (int)((float)w / stringSize.Width) - 2;
            rPane = DrawPane(g, new Rectangle(250 - 0, 110, w, 140), "Recent Files");
            g.DrawString("Open:", m_fText, solidBrush, rPane);
            rPane.Y += m_fText.Height;
            rPane.X += 8;
			for (int N = 0; N < m_asplMRULinks.Count; N++)
			{
				SPLink spl = (SPLink)(m_asplMRULinks[N]);
                // Slots beyond the manager's list get an empty Text and Filename, so OnMRUItem
                // ignores clicks on them.
                if (IE.MoveNext())
                {
                    string strFileName = IE.Current.ToString();
                    spl.Text = m_RecentFileManager.GetDisplayName(strFileName, nAboutCharsPerLine);
                    spl.Filename = strFileName;
                }
                else
                {
                    spl.Text = string.Empty;
                    spl.Filename = string.Empty;
                }
                spl.DrawString(g, rPane);
                rPane.Y += m_fText.Height;
            }

			// The Register pane appears while the code is not valid, or to thank a user who has
			// just registered.
			if (!bValid || m_bRecentlyRegistered)
				rPane = DrawPane(g, new Rectangle(27, 270, 210, 120), "Register");
			// Purchase
			if (!bValid)
			{
				m_splVisitOnlineStore.DrawString(g, rPane);
				g.DrawString("our online store", m_fText, solidBrush, rPane.Left + m_splVisitOnlineStore.TextWidth, rPane.Top);
				rPane.Y += 3 * m_fText.Height / 2;
				// Register.	
				m_splEnterLicenseCode.DrawString(g, rPane);
				g.DrawString("your license code", m_fText, solidBrush, rPane.Left + m_splEnterLicenseCode.TextWidth, rPane.Top);
				rPane.Y += 3 * m_fText.Height / 2;
                // nDaysRemaining is still 31 when the last-byte branch was not reached, so the
                // free-trial wording is shown in that case.
                g.DrawString((nDaysRemaining <= 0) ? "Trial period has finished. Only low precision data will be exported" : "Try Obvolin free for 30 days. Then, only low precision data will be exported.",
                    m_fNote, yellow, rPane);
				rPane.Y += 3 * m_fText.Height / 2;
				rPane.Width -= 8;
				m_splLearnAboutTrial.DrawString(g, rPane);
			}
			if (m_bRecentlyRegistered)
				if (bValid)
					g.DrawString("Thank you for registering", m_fText, solidBrush, rPane);

			// Help	
			rPane = DrawPane(g, new Rectangle(250, 270, w, 120), "Help");
			rPane.X += 8;
			m_splHelpGettingStarted.DrawString(g, rPane);
			rPane.Y += 3 * m_fText.Height / 2;
			m_splHelpContents.DrawString(g, rPane);
			rPane.Y += 3 * m_fText.Height / 2;
			rPane.Width -= 5;
			m_splVisitHomePage.DrawString(g, rPane);

			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Far;
            // The footer is right-aligned along the bottom edge. It names the registered user if
            // one is stored, otherwise says the copy is unregistered, and adds the assembly
            // version.
            string strUser = RegistrationManager.GetRegisteredUser(Application.UserAppDataRegistry);
			string str;
            if (strUser.Length != 0)
                str = string.Format("This copy of Obvolin is registered to {0}.\nVersion {1}", strUser, typeof(frmApp).Assembly.GetName().Version.ToString());
            else
                str = string.Format("Unregistered.\nVersion {0}", typeof(frmApp).Assembly.GetName().Version.ToString());
            Rectangle r = new Rectangle(0, m_pbDisplaySurface.ClientRectangle.Height - 3 * m_fNote.Height, m_pbDisplaySurface.ClientRectangle.Width - 8, 3 * m_fNote.Height);
			g.DrawString(str, m_fNote, solidBrush, r, sf);
			solidBrush.Dispose();
			yellow.Dispose();
		}

        /// <summary>
        /// Draws a rounded, partly transparent pane with a dark title bar and a white title, and
        /// returns the content area. That area starts 28 pixels lower and 5 pixels further right,
        /// is 5 pixels narrower, and keeps its height; for example (27, 110, 210, 140) returns (32,
        /// 138, 205, 140). All pens, brushes, paths and the header font are created and disposed
        /// within each call.
        /// </summary>
        private Rectangle DrawPane(Graphics g, Rectangle rcPane, string strTitle)
        {
            Rectangle rcHead = rcPane;
            Rectangle rcShad = rcPane;
            rcShad.Offset(5, 5);
            rcHead.Height = 23;

            Brush brush = new SolidBrush(mc_clrPanelBackground);
            Brush brushHead = new SolidBrush(mc_clrPanelHead);
            Pen pen = new Pen(mc_clrPanelBorder, 1f);
            GraphicsPath gp = RoundedRectangle.Create(rcPane, 10);
            GraphicsPath gpShad = RoundedRectangle.Create(rcShad, 10);
            GraphicsPath gpHead = RoundedRectangle.Create(rcHead, 10, RoundedRectangle.RectangleCorners.TopLeft | RoundedRectangle.RectangleCorners.TopRight);
            g.FillPath(brush, gp);
            g.FillPath(brushHead, gpHead);
            g.DrawPath(pen, gp);

            FontFamily ff;
            Font fHeader;
            try
            {
                ff = new FontFamily("Tahoma");
                fHeader = new Font(ff, 14, FontStyle.Bold, GraphicsUnit.Pixel);
            }
            catch (ArgumentException)
            {
                ff = new FontFamily(GenericFontFamilies.SansSerif);
                fHeader = new Font(ff, 14, GraphicsUnit.Pixel);
            }
            SolidBrush solidBrush = new SolidBrush(Color.White);
            g.DrawString(strTitle, fHeader, solidBrush, rcHead.Left + 10, rcHead.Top + 2);
            brush.Dispose();
            brushHead.Dispose();
            pen.Dispose();
            gp.Dispose();
            gpShad.Dispose();
            gpHead.Dispose();
            fHeader.Dispose();
            ff.Dispose();
            solidBrush.Dispose();
            rcPane.Y += rcHead.Height + 5;
            rcPane.X += 5;
            rcPane.Width -= 5;
            return rcPane;
        }

		/// <summary>
		/// Tests every link against the point and returns the last one that matches, or null when
		/// none does.
		/// </summary>
		private SPLink HitTest(int X, int Y)
		{
			SPLink splSelected = null;
			PointF pointF = new PointF((float)X, (float)Y);
			foreach (SPLink spl in m_alLinks)
			{
				if (spl.HitTest(pointF, m_pbDisplaySurface))
					splSelected = spl;
			}
			return splSelected;
		}

		//-------------------------------------------------------------------------
		public bool MouseDown(MouseEventArgs e, ImageMetrics Metrics, ref System.Windows.Forms.Cursor NewCursor, IUIApplication AppUI)
		{
			return true;
		}

		/// <summary>
		/// Runs the action of the link under the pointer, as positioned by the last Paint.
		/// </summary>
		public bool MouseUp(MouseEventArgs e, ImageMetrics Metrics)
		{
			SPLink splSelected = HitTest(e.X, e.Y);
			if (splSelected != null)
			{
				splSelected.DoAction();
			}
			return true;
		}

		public bool MouseMove(MouseEventArgs e, ImageMetrics Metrics)
		{
			// The returned link is not used; only the effect of each SPLink.HitTest call remains.
			HitTest(e.X, e.Y);
			return true;
        }

        /// <summary>
        /// The start page takes no edits, so these IEditor members report nothing to finish, add or
        /// delete, and CancelEdit has nothing to undo.
        /// </summary>
        public bool EnableDone()
        {
            return false;
        }
        public bool OnDone()
        {
            return false;
        }


        public bool AllowNewNodes()
        {
            return false;
        }

		public bool AllowDeleteNodes()
		{
            return false;
		}

        public void CancelEdit()
        {
        }
		//-------------------------------------------------------------------------
		public System.Windows.Forms.Cursor GetCursor()
		{
			return null;
		}
		//-------------------------------------------------------------------------
		// Open a recently viewed file object (MRU).
		private void OnMRUItem(object sender, System.EventArgs e )
		{
			SPLink spl = (SPLink)sender;
            // An empty Filename marks a slot that Paint cleared, so clicking it does nothing.
            if (spl != null && spl.Filename != null && spl.Filename != string.Empty)
            {
                this.m_RecentFileManager.OpenFile(spl.Filename);
            }
		}
	}
}
