/*
 * Runs the main window and the life of its document. A trace starts from an image file or the
 * clipboard, or is read from a saved XML document that holds the axes, series, export settings and
 * a base64 PNG picture, and it is written back the same way. Opening, starting and closing all
 * pass through QuerySaveChanges and CloseDocument. ShowDocument then restarts the undo history and
 * clears the dirty flag. The picture box hands painting and mouse input to the UI object manager,
 * which holds either the start panel or the document's objects. The IUIApplication members are how
 * those objects call back into the window.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using MeldeNex.Editor.Helpers;
using MeldeNex.Registration;
using Obvolin.Exceptions;
using Obvolin.Tracing;
using Obvolin.Tracing.Axis;

namespace Obvolin
{
	/// <summary>
	/// The main window: a display surface showing the start page or the graph picture with its
	/// axes and series, the list of series, and the commands that work on the document.
	/// </summary>
	public partial class frmApp : System.Windows.Forms.Form, IUIApplication, MRUManager.IMRUClient
	{
		private const string mc_strDocumentFilter = "Obvolin documents (*.obv)|*.obv|All files (*.*)|*.*";
		private const string mc_strImageFilter = "Images (*.png;*.bmp;*.gif;*.jpg;*.jpeg;*.tif;*.tiff)|*.png;*.bmp;*.gif;*.jpg;*.jpeg;*.tif;*.tiff|All files (*.*)|*.*";

		private MainMenu mnuMain;
		private MenuItem mnuFile;
		private MenuItem mnuEdit;
		private MenuItem mnuView;
		private MenuItem mnuAxis;
		private MenuItem mnuSeries;
		private MenuItem mnuHelp;
		internal MenuItem mnuFileClose;
		private MenuItem mnuFileSave;
		private MenuItem mnuFileSaveAs;
		private MenuItem mnuFileRecent;
		private StatusBar sbStatus;
		private StatusBarPanel sbpHint;
		private Panel pnlSide;
		private Panel pnlDisplay;
		private ListBox lstSeries;
		private PictureBox pbDisplay;

		/// <summary>
		/// Holds every object drawn on and clicked in the display surface. The start panel and the
		/// document's axis and series managers are all given this one instance.
		/// </summary>
		private UIObjectManager m_UIObjects;
		private UndoManager m_UndoManager;
		internal MRUManager.MRUManager m_RecentFiles;
		private DisplayOptions m_DisplayOptions;
		private StartupPanel m_StartupPanel;
		private bool m_bRecentlyRegistered;

		// The open document; m_Image is null while the start page shows
		internal Image m_Image;
		/// <summary>
		/// Maps between picture pixels and window coordinates for the current view. It is set and
		/// cleared together with m_Image, so it is null exactly when no document is open, and the
		/// paint and resize handlers test it for that.
		/// </summary>
		internal ImageMetrics m_Metrics;
		internal AxisManager m_Axes;
		private SeriesManager m_Series;
		private ExportInfo m_ExportInfo;
		/// <summary>
		/// Null for a trace that has never been saved, in which case Save asks for a name.
		/// </summary>
		private string m_strFilename;
		private bool m_bDirty;
		private EMode m_Mode = EMode.Edit;

		/// <summary>
		/// Display options and recent files are read from the per-user application registry key
		/// before the command groups are set up. A first command-line argument is opened as a saved
		/// document after the start page is built, so a failed open falls back to that page.
		/// </summary>
		public frmApp(string[] args)
		{
			InitializeComponent();
			ObvolinCursors.Initialize(this);

			m_UIObjects = new UIObjectManager();
			m_UndoManager = new UndoManager(this);
			m_DisplayOptions = new DisplayOptions();
			m_DisplayOptions.Load(Application.UserAppDataRegistry);
			m_RecentFiles = new MRUManager.MRUManager(this, mnuFileRecent, Application.UserAppDataRegistry);

			InitializeEditCommands();
			InitializeViewCommands();
			InitializeAxisCommands();
			InitializeSeriesCommands();
			InitializeExportCommands();
			InitializeHelpCommands();
			InitializeRegistrationCommands();
			InitializeFeedbackCommands();
			InitializeUpdateCommands();

			ShowStartPage();
			if (args != null && args.Length > 0)
				OpenDocument(args[0]);
		}

		// Each group of commands adds its menu items and controls in its own file
		partial void InitializeEditCommands();
		partial void InitializeViewCommands();
		partial void InitializeAxisCommands();
		partial void InitializeSeriesCommands();
		partial void InitializeExportCommands();
		partial void InitializeHelpCommands();
		partial void InitializeRegistrationCommands();
		partial void InitializeFeedbackCommands();
		partial void InitializeUpdateCommands();

		/// <summary>A document was opened or closed: the controls that show it come in step.</summary>
		private event EventHandler DocumentChanged;
		/// <summary>The selected series or their properties changed.</summary>
		private event EventHandler SeriesPropertiesChanged;
		/// <summary>
		/// Raised by SetMode after the new mode is stored and the cursor is reset.
		/// </summary>
		private event EventHandler ModeChanged;
		/// <summary>The drawing was invalidated.</summary>
		private event EventHandler GraphRefreshed;

		/// <summary>
		/// The event's delegate is passed in as a value, so the null test and the call see the same
		/// handler list. An event with no handlers is null and is skipped.
		/// </summary>
		private void Raise(EventHandler Event)
		{
			if (Event != null)
				Event(this, EventArgs.Empty);
		}

		/// <summary>
		/// Builds the menus, status bar, series list and display by hand. WinForms docks controls
		/// in the reverse order of the collection, so the Fill-docked display is added before the
		/// side panel and status bar and takes only the space they leave.
		/// </summary>
		private void InitializeComponent()
		{
			mnuMain = new MainMenu();
			mnuFile = new MenuItem("&File");
			mnuEdit = new MenuItem("&Edit");
			mnuView = new MenuItem("&View");
			mnuAxis = new MenuItem("&Axis");
			mnuSeries = new MenuItem("&Series");
			mnuHelp = new MenuItem("&Help");
			mnuMain.MenuItems.AddRange(new MenuItem[] { mnuFile, mnuEdit, mnuView, mnuAxis, mnuSeries, mnuHelp });

			mnuFileClose = new MenuItem("&Close", new EventHandler(OnFileClose));
			mnuFileSave = new MenuItem("&Save", new EventHandler(OnFileSave), Shortcut.CtrlS);
			mnuFileSaveAs = new MenuItem("Save &As...", new EventHandler(OnFileSaveAs));
			mnuFileRecent = new MenuItem("Recent &Files");
			mnuFile.MenuItems.AddRange(new MenuItem[] {
				new MenuItem("&Import...", new EventHandler(OnFileImportImage), Shortcut.CtrlI),
				new MenuItem("New from &Clipboard", new EventHandler(OnFileNewClipboard)),
				new MenuItem("&Open...", new EventHandler(OnFileOpen), Shortcut.CtrlO),
				mnuFileSave, mnuFileSaveAs, mnuFileClose,
				new MenuItem("-"),
				mnuFileRecent,
				new MenuItem("-"),
				new MenuItem("E&xit", new EventHandler(OnFileExit)) });
			mnuFile.Popup += new EventHandler(OnFileMenuPopup);

			sbStatus = new StatusBar();
			sbpHint = new StatusBarPanel();
			sbpHint.AutoSize = StatusBarPanelAutoSize.Spring;
			sbStatus.ShowPanels = true;
			sbStatus.Panels.Add(sbpHint);

			lstSeries = new ListBox();
			lstSeries.Dock = DockStyle.Top;
			lstSeries.Height = 150;
			lstSeries.IntegralHeight = false;
			lstSeries.SelectionMode = SelectionMode.MultiExtended;
			lstSeries.SelectedIndexChanged += new EventHandler(OnSeriesSelectionChanged);

			pnlSide = new Panel();
			pnlSide.Dock = DockStyle.Left;
			pnlSide.Width = 200;
			pnlSide.Controls.Add(lstSeries);

			pbDisplay = new PictureBox();
			pbDisplay.Dock = DockStyle.Fill;
			pbDisplay.BackColor = Color.White;
			pbDisplay.Paint += new PaintEventHandler(OnDisplayPaint);
			pbDisplay.MouseDown += new MouseEventHandler(OnDisplayMouseDown);
			pbDisplay.MouseUp += new MouseEventHandler(OnDisplayMouseUp);
			pbDisplay.MouseMove += new MouseEventHandler(OnDisplayMouseMove);
			pbDisplay.Resize += new EventHandler(OnDisplayResize);

			pnlDisplay = new Panel();
			pnlDisplay.Dock = DockStyle.Fill;
			pnlDisplay.Controls.Add(pbDisplay);

			this.Text = "Obvolin";
			this.ClientSize = new Size(900, 620);
			this.Menu = mnuMain;
			this.Controls.Add(pnlDisplay);
			this.Controls.Add(pnlSide);
			this.Controls.Add(sbStatus);
			this.Closing += new System.ComponentModel.CancelEventHandler(OnClosing);
		}

		#region Start page
		/// <summary>
		/// Replaces every object on the display with a new start panel. The panel is built from the
		/// recent files and from what RegistrationManager.GSN and ComponentManager.LoadSortOrder
		/// read from the per-user key; those values are also stored in frmRemind's static fields
		/// for_ and while_. The document fields are not touched here, so callers run CloseDocument
		/// first.
		/// </summary>
		private void ShowStartPage()
		{
			m_UIObjects.RemoveAll();
			frmRemind.for_ = RegistrationManager.GSN(Application.UserAppDataRegistry);
			frmRemind.while_ = ComponentManager.LoadSortOrder(Application.UserAppDataRegistry);
			m_StartupPanel = new StartupPanel(this, pbDisplay, m_RecentFiles, frmRemind.for_, frmRemind.while_, m_bRecentlyRegistered);
			m_UIObjects.AddObject(m_StartupPanel);
			pbDisplay.Invalidate();
		}

		/// <summary>
		/// True from ShowDocument until CloseDocument. The File menu items and QuerySaveChanges
		/// depend on it.
		/// </summary>
		internal bool IsDocumentOpen
		{
			get { return m_Image != null; }
		}
		#endregion

		#region Document
		internal void OnFileImportImage(object sender, EventArgs e)
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.Filter = mc_strImageFilter;
				dlg.Title = "Import Graph Image";
				if (dlg.ShowDialog(this) == DialogResult.OK)
					NewTrace(dlg.FileName);
			}
		}

		internal void OnFileNewClipboard(object sender, EventArgs e)
		{
			IDataObject doClipboard = Clipboard.GetDataObject();
			// The as-cast turns anything that is not an Image into null, so both a missing bitmap
			// and an unusable one end in the message.
			Image img = doClipboard != null ? doClipboard.GetData(DataFormats.Bitmap) as Image : null;
			if (img == null)
			{
				MessageBox.Show(this, "The clipboard holds no picture.", "New from Clipboard", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			// The trace gets its own copy, so the document does not depend on the object that came
			// from the clipboard.
			NewTrace(new Bitmap(img));
		}

		/// <summary>
		/// Starts a new trace of the picture in an image file.
		/// </summary>
		internal void NewTrace(string strImageFile)
		{
			Bitmap bmp;
			try
			{
				// Copied so the file is not held open
				using (Image img = Image.FromFile(strImageFile))
					bmp = new Bitmap(img);
			}
			catch (Exception ex)
			{
				// Image.FromFile reports a file that is not a picture as OutOfMemoryException, a
				// missing or locked file as IOException and a bad path as ArgumentException. These
				// get a message and leave the current document untouched, because nothing has been
				// asked or closed yet. Any other exception propagates.
				if (ex is OutOfMemoryException || ex is IOException || ex is ArgumentException)
				{
					MessageBox.Show(this, string.Format("'{0}' could not be read as a picture.", strImageFile), "Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				throw;
			}
			NewTrace(bmp);
		}

		/// <summary>
		/// Starts a new trace of a picture, with an X axis along its bottom and a Y axis along its
		/// left side as the current axes.
		/// </summary>
		internal void NewTrace(Image img)
		{
			// The user is asked about unsaved changes before the old document is closed. Cancel
			// leaves everything as it was.
			if (!QuerySaveChanges())
				return;
			CloseDocument();

			UIObjectManager Objects = m_UIObjects;
			m_Axes = new AxisManager(Objects);
			// The default axes sit inside a 10% margin. For a 400 by 300 picture, the X axis runs
			// from (40, 270) to (360, 270) and the Y axis from (40, 270) up to (40, 30), so the
			// two share their origin.
			float fLeft = img.Width * 0.1f, fRight = img.Width * 0.9f;
			float fTop = img.Height * 0.1f, fBottom = img.Height * 0.9f;
			Tracing.Axis.Axis X = new Tracing.Axis.Axis(Tracing.Axis.Axis.EAxis.Horizontal, new PointF(fLeft, fBottom), new PointF(fRight, fBottom));
			Tracing.Axis.Axis Y = new Tracing.Axis.Axis(Tracing.Axis.Axis.EAxis.Vertical, new PointF(fLeft, fBottom), new PointF(fLeft, fTop));
			m_Axes.AddAxis(X);
			m_Axes.AddAxis(Y);
			m_Axes.CurrentX = X;
			m_Axes.CurrentY = Y;
			m_Series = new SeriesManager(Objects, lstSeries);
			m_ExportInfo = new ExportInfo();
			// ShowDocument clears the dirty flag, so the new trace must be marked dirty after it.
			// The title then shows Untitled with an asterisk.
			ShowDocument(img, null);
			SetDirty(true);
		}

		private void OnFileOpen(object sender, EventArgs e)
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.Filter = mc_strDocumentFilter;
				if (dlg.ShowDialog(this) == DialogResult.OK)
					OpenDocument(dlg.FileName);
			}
		}

		/// <summary>
		/// Called from the recent files menu. The result is dropped because OpenDocument reports
		/// its own failures.
		/// </summary>
		public void OpenMRUFile(string fileName)
		{
			OpenDocument(fileName);
		}

		/// <summary>
		/// Opens a saved document. One that cannot be read is reported, leaves the start page
		/// showing and leaves the recent files.
		/// </summary>
		internal bool OpenDocument(string strFilename)
		{
			if (!QuerySaveChanges())
				return false;
			CloseDocument();
			try
			{
				XmlDocument xd = new XmlDocument();
				// With no resolver, loading fetches nothing the file points to, such as an
				// external DTD.
				xd.XmlResolver = null;
				xd.Load(strFilename);
				XmlNode xnRoot = xd.SelectSingleNode("obvolin-document");
				XmlNode xnImage = xnRoot == null ? null : xnRoot.SelectSingleNode("image");
				XmlNode xnExport = xnRoot == null ? null : xnRoot.SelectSingleNode("export-settings");
				// The picture and the export settings are both required. SelectNodes below gives
				// empty lists, not null, when axes or series are missing.
				if (xnImage == null || xnExport == null)
					throw new DocumentParseException("Document", "this is not an Obvolin document");
				Image img;
				try
				{
					// Bad base64 raises FormatException, and bytes that are not a picture make the
					// Bitmap constructor raise ArgumentException. Both become a
					// DocumentParseException naming the damaged picture.
					img = new Bitmap(new MemoryStream(Convert.FromBase64String(xnImage.InnerText)));
				}
				catch (Exception ex)
				{
					if (ex is FormatException || ex is ArgumentException)
						throw new DocumentParseException("The picture in the document is damaged", ex);
					throw;
				}
				m_Axes = new AxisManager(xnRoot.SelectNodes("axes/axis"), m_UIObjects);
				// The series manager is built with the axis manager created on the line before, so
				// the axes must be read first.
				m_Series = new SeriesManager(xnRoot.SelectNodes("series/*"), m_Axes, m_UIObjects, lstSeries);
				m_ExportInfo = new ExportInfo(xnExport);
				ShowDocument(img, strFilename);
				// Only a document that loaded completely enters the recent files list.
				m_RecentFiles.Add(strFilename);
				return true;
			}
			catch (Exception ex)
			{
				// Any partly built axes or series are cleared and the start page returns before
				// the exception is judged, so even a rethrown exception leaves no half-open
				// document. Recognised read failures also drop the file from the recent files and
				// show the exception's message.
				CloseDocument();
				ShowStartPage();
				if (!(ex is DocumentParseException || ex is XmlException || ex is IOException || ex is UnauthorizedAccessException || ex is NullReferenceException || ex is OverflowException))
					throw;
				m_RecentFiles.Remove(strFilename);
				MessageBox.Show(this, string.Format("'{0}' could not be opened.\n{1}", strFilename, ex.Message), "Open", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}

		/// <summary>
		/// Switches from the start page to a loaded picture. The metrics are fitted to the display,
		/// the undo history restarts and the document counts as saved. DocumentChanged listeners
		/// run before the redraw is requested.
		/// </summary>
		private void ShowDocument(Image img, string strFilename)
		{
			m_UIObjects.RemoveObject(m_StartupPanel);
			m_Image = img;
			m_Metrics = new ImageMetrics(img, pbDisplay, false);
			m_strFilename = strFilename;
			m_UndoManager.ClearUndoAndRedo();
			m_bDirty = false;
			UpdateTitle();
			Raise(DocumentChanged);
			RefreshGraph();
		}

		private void OnFileSave(object sender, EventArgs e)
		{
			if (IsDocumentOpen)
				Save(m_strFilename);
		}

		private void OnFileSaveAs(object sender, EventArgs e)
		{
			if (IsDocumentOpen)
				Save(null);
		}

		/// <summary>
		/// Saves the document, asking for a file name when strFilename is null. Returns false
		/// when nothing was saved.
		/// </summary>
		private bool Save(string strFilename)
		{
			// When QuerySaveChanges gets Yes for an untitled trace, it reaches this dialog.
			// Cancelling the dialog returns false, which also cancels the close or replacement
			// that asked.
			if (strFilename == null)
			{
				using (SaveFileDialog dlg = new SaveFileDialog())
				{
					dlg.Filter = mc_strDocumentFilter;
					dlg.DefaultExt = "obv";
					if (dlg.ShowDialog(this) != DialogResult.OK)
						return false;
					strFilename = dlg.FileName;
				}
			}
			SaveDocument(strFilename);
			return true;
		}

		/// <summary>
		/// Writes the document: the axes, the series, the export settings and the picture as PNG,
		/// so a trace taken from the clipboard keeps its picture.
		/// </summary>
		internal void SaveDocument(string strFilename)
		{
			// The name, the recent files and the dirty flag change only after the writer has been
			// closed, so an exception while writing leaves them as they were.
			using (XmlTextWriter xmlDoc = new XmlTextWriter(strFilename, System.Text.Encoding.UTF8))
			{
				xmlDoc.Formatting = Formatting.Indented;
				xmlDoc.WriteStartDocument();
				xmlDoc.WriteStartElement("obvolin-document");
				xmlDoc.WriteStartElement("axes");
				m_Axes.Save(xmlDoc);
				xmlDoc.WriteEndElement();
				m_Series.Save(xmlDoc);
				m_ExportInfo.Save(xmlDoc);
				xmlDoc.WriteStartElement("image");
				xmlDoc.WriteAttributeString("format", "png");
				using (MemoryStream ms = new MemoryStream())
				{
					m_Image.Save(ms, ImageFormat.Png);
					// GetBuffer returns the stream's whole internal buffer, which can be longer
					// than the data, so only Length bytes are written.
					xmlDoc.WriteBase64(ms.GetBuffer(), 0, (int)ms.Length);
				}
				xmlDoc.WriteEndElement();
				xmlDoc.WriteEndElement();
				xmlDoc.WriteEndDocument();
			}
			m_strFilename = strFilename;
			m_RecentFiles.Add(strFilename);
			SetDirty(false);
		}

		private void OnFileClose(object sender, EventArgs e)
		{
			if (QuerySaveChanges())
			{
				CloseDocument();
				ShowStartPage();
			}
		}

		private void OnFileExit(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Runs each time the File menu opens, so these items follow IsDocumentOpen without being
		/// updated anywhere else.
		/// </summary>
		private void OnFileMenuPopup(object sender, EventArgs e)
		{
			mnuFileSave.Enabled = mnuFileSaveAs.Enabled = mnuFileClose.Enabled = IsDocumentOpen;
		}

		/// <summary>
		/// Asks whether to save a changed document before it is replaced. False means the user
		/// cancelled.
		/// </summary>
		private bool QuerySaveChanges()
		{
			// There is nothing to save on the start page or for an unchanged document. Yes saves
			// under the current name, or asks for one, and returns false if that is cancelled.
			// Closing the message box counts as Cancel.
			if (!IsDocumentOpen || !m_bDirty)
				return true;
			switch (MessageBox.Show(this, "Save the changes to the current trace?", "Obvolin", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
			{
				case DialogResult.Yes:
					return Save(m_strFilename);
				case DialogResult.No:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Drops every document field and object, leaving the start-page state without drawing a
		/// start panel. Callers follow it with ShowStartPage or ShowDocument. Forcing Edit mode
		/// also resets the cursor and requests a redraw through SetMode.
		/// </summary>
		private void CloseDocument()
		{
			m_UIObjects.RemoveAll();
			if (m_Series != null)
				m_Series.RemoveAll();
			lstSeries.Items.Clear();
			m_Axes = null;
			m_Series = null;
			m_ExportInfo = null;
			m_Image = null;
			m_Metrics = null;
			m_strFilename = null;
			m_bDirty = false;
			m_UndoManager.ClearUndoAndRedo();
			SetMode(EMode.Edit);
			UpdateTitle();
			Raise(DocumentChanged);
		}

		/// <summary>
		/// Cancelling the save prompt keeps the window open. Display options are stored only when
		/// the close goes ahead.
		/// </summary>
		private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (!QuerySaveChanges())
			{
				e.Cancel = true;
				return;
			}
			m_DisplayOptions.Save(Application.UserAppDataRegistry);
		}

		private void UpdateTitle()
		{
			// A trace that was never saved is called Untitled. The asterisk follows the name while
			// changes are unsaved, so graph.obv becomes graph.obv* before the dash.
			string strDocument = !IsDocumentOpen ? null : m_strFilename != null ? Path.GetFileName(m_strFilename) : "Untitled";
			this.Text = strDocument == null ? "Obvolin" : string.Format("{0}{1} - Obvolin", strDocument, m_bDirty ? "*" : string.Empty);
		}
		#endregion

		#region Display surface
		/// <summary>
		/// With a document, the visible part of the picture (CurrentView, in picture pixels) is
		/// stretched over the whole picture box; otherwise the start panel draws itself. The UI
		/// objects are drawn last, on top, and receive null metrics on the start page.
		/// </summary>
		private void OnDisplayPaint(object sender, PaintEventArgs e)
		{
			if (m_Metrics != null)
			{
				e.Graphics.Clear(pbDisplay.BackColor);
				e.Graphics.DrawImage(m_Image, (RectangleF)pbDisplay.ClientRectangle, m_Metrics.CurrentView, GraphicsUnit.Pixel);
			}
			else
				m_StartupPanel.Paint(e.Graphics);
			m_UIObjects.Draw(e.Graphics, m_Metrics, m_DisplayOptions, false);
		}

		/// <summary>
		/// Input goes to the UI objects together with the window, as the IUIApplication they call
		/// back into. On the start page m_Metrics is null.
		/// </summary>
		private void OnDisplayMouseDown(object sender, MouseEventArgs e)
		{
			m_UIObjects.MouseDown(e, m_Metrics, this);
		}

		private void OnDisplayMouseUp(object sender, MouseEventArgs e)
		{
			m_UIObjects.MouseUp(e, m_Metrics, this);
		}

		private void OnDisplayMouseMove(object sender, MouseEventArgs e)
		{
			m_UIObjects.MouseMove(e, m_Metrics, this);
		}

		/// <summary>
		/// The metrics adjust the view to the new size before the repaint is requested.
		/// </summary>
		private void OnDisplayResize(object sender, EventArgs e)
		{
			if (m_Metrics != null)
				m_Metrics.PictureResized();
			pbDisplay.Invalidate();
		}
		#endregion

		#region Series list
		private void OnSeriesSelectionChanged(object sender, EventArgs e)
		{
			// Called while SeriesManager adds series, also before m_Series is set
			for (int nItem = 0; nItem < lstSeries.Items.Count; nItem++)
			{
				((Series)lstSeries.Items[nItem]).Selection = lstSeries.GetSelected(nItem) ? Series.ESelection.Selected : Series.ESelection.NotSelected;
			}
			UpdateSeriesProperties();
			RefreshGraph();
		}
		#endregion

		#region IUIApplication
		public void SelectSeries(Series s)
		{
			// Clearing first leaves s as the only selected series. Each change fires
			// OnSeriesSelectionChanged, which updates the series' Selection flags.
			lstSeries.ClearSelected();
			lstSeries.SelectedItem = s;
		}

		public void ShowContextMenu(ContextMenu Menu, Point Position)
		{
			// Position is relative to the picture box.
			Menu.Show(pbDisplay, Position);
		}

		public UndoManager GetUndoManager()
		{
			return m_UndoManager;
		}

		public SeriesManager GetSeriesManager()
		{
			return m_Series;
		}

		public void UpdateSeriesProperties()
		{
			Raise(SeriesPropertiesChanged);
		}

		public void RefreshSeriesNames()
		{
			// Setting an item again makes the list read its ToString anew
			for (int nItem = 0; nItem < lstSeries.Items.Count; nItem++)
				lstSeries.Items[nItem] = lstSeries.Items[nItem];
			UpdateSeriesProperties();
		}

		public void RefreshGraph()
		{
			// Invalidate only queues a repaint, while GraphRefreshed listeners run at once.
			pbDisplay.Invalidate();
			Raise(GraphRefreshed);
		}

		public void SetCursor(Cursor NewCursor)
		{
			pbDisplay.Cursor = NewCursor != null ? NewCursor : Cursors.Default;
		}

		public EMode QueryMode()
		{
			return m_Mode;
		}

		public void SetMode(EMode NewMode)
		{
			// A cursor set for the old mode is reset to the default before listeners hear of the
			// change.
			m_Mode = NewMode;
			SetCursor(null);
			Raise(ModeChanged);
			RefreshGraph();
		}

		public bool IsDirty()
		{
			return m_bDirty;
		}

		public void SetDirty(bool bDirty)
		{
			// The title is refreshed on every call, so the asterisk always follows the flag.
			m_bDirty = bDirty;
			UpdateTitle();
		}

		public void SetHint(string strHint)
		{
			sbpHint.Text = strHint;
		}

		public System.Windows.Forms.Form MainWindow
		{
			get { return this; }
		}
		#endregion
	}
}
