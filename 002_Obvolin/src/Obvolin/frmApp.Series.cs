/*
 * Connects the Series menu, the Edit-mode items and a side panel of series properties to the
 * document's series list. Every user change goes to m_UndoManager as one undoable action, after
 * which the panel and graph are refreshed. The DocumentChanged, SeriesPropertiesChanged and
 * ModeChanged events bring the controls back into step with the document.
 * m_bUpdatingSeriesControls stops the form's own writes to the combo boxes from being recorded as
 * user changes. Commands on one series use SelectedSeries, while visibility, order and delete act
 * on every selected item.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Obvolin.Actions;
using Obvolin.Tracing;

namespace Obvolin
{
	/// <summary>
	/// Series commands: new series, the properties of the selected series through their undoable
	/// actions, and the Edit / Add / Delete modes the series behaviours follow.
	/// </summary>
	public partial class frmApp
	{
		private MenuItem mnuSeriesNewBezier;
		private MenuItem mnuSeriesNewScatter;
		private MenuItem mnuSeriesRename;
		private MenuItem mnuSeriesColour;
		private MenuItem mnuSeriesVisibility;
		private MenuItem mnuSeriesVisible;
		private MenuItem mnuSeriesTransparent;
		private MenuItem mnuSeriesHidden;
		private MenuItem mnuSeriesMoveUp;
		private MenuItem mnuSeriesMoveDown;
		private MenuItem mnuSeriesDelete;
		private MenuItem mnuEditModeEdit;
		private MenuItem mnuEditModeAdd;
		private MenuItem mnuEditModeDelete;

		private Panel pnlSeriesProperties;
		private TextBox txtSeriesName;
		private Button bttnSeriesColour;
		private ComboBox cboSeriesVisibility;
		private ComboBox cboSeriesXAxis;
		private ComboBox cboSeriesYAxis;
		private Button bttnSeriesUp;
		private Button bttnSeriesDown;
		private Button bttnSeriesDelete;
		/// <summary>
		/// Set while the controls are filled from the series, so their change events make no action.
		/// </summary>
		private bool m_bUpdatingSeriesControls;

		partial void InitializeSeriesCommands()
		{
			mnuSeriesNewBezier = new MenuItem("New &Bezier Curve", new EventHandler(OnSeriesNewBezier));
			mnuSeriesNewScatter = new MenuItem("New &Scatter Series", new EventHandler(OnSeriesNewScatter));
			mnuSeriesRename = new MenuItem("&Rename...", new EventHandler(OnSeriesRename));
			mnuSeriesColour = new MenuItem("&Colour...", new EventHandler(OnSeriesColour));
			mnuSeriesVisible = new MenuItem("&Visible", new EventHandler(OnSeriesVisibilityItem));
			mnuSeriesTransparent = new MenuItem("&Transparent", new EventHandler(OnSeriesVisibilityItem));
			mnuSeriesHidden = new MenuItem("&Hidden", new EventHandler(OnSeriesVisibilityItem));
			// RadioCheck only draws the check as a dot; OnSeriesMenuPopup sets which item is
			// checked.
			mnuSeriesVisible.RadioCheck = mnuSeriesTransparent.RadioCheck = mnuSeriesHidden.RadioCheck = true;
			mnuSeriesVisibility = new MenuItem("V&isibility", new MenuItem[] { mnuSeriesVisible, mnuSeriesTransparent, mnuSeriesHidden });
			mnuSeriesMoveUp = new MenuItem("Move &Up", new EventHandler(OnSeriesMoveUp));
			mnuSeriesMoveDown = new MenuItem("Move &Down", new EventHandler(OnSeriesMoveDown));
			mnuSeriesDelete = new MenuItem("D&elete", new EventHandler(OnSeriesDelete));
			mnuSeries.MenuItems.AddRange(new MenuItem[] {
				mnuSeriesNewBezier, mnuSeriesNewScatter,
				new MenuItem("-"),
				mnuSeriesRename, mnuSeriesColour, mnuSeriesVisibility,
				new MenuItem("-"),
				mnuSeriesMoveUp, mnuSeriesMoveDown, mnuSeriesDelete });
			// The menu's enabled and checked states are worked out each time it opens rather than
			// kept up to date.
			mnuSeries.Popup += new EventHandler(OnSeriesMenuPopup);

			mnuEditModeEdit = new MenuItem("E&dit Mode", new EventHandler(OnEditModeItem));
			mnuEditModeAdd = new MenuItem("&Add Mode", new EventHandler(OnEditModeItem));
			mnuEditModeDelete = new MenuItem("De&lete Mode", new EventHandler(OnEditModeItem));
			mnuEditModeEdit.RadioCheck = mnuEditModeAdd.RadioCheck = mnuEditModeDelete.RadioCheck = true;
			mnuEdit.MenuItems.AddRange(new MenuItem[] { new MenuItem("-"), mnuEditModeEdit, mnuEditModeAdd, mnuEditModeDelete });
			mnuEdit.Popup += new EventHandler(OnEditMenuModePopup);

			InitializeSeriesProperties();

			// The handlers are hooked first, then two of them are run once by hand so the mode
			// items and the panel match the state at startup.
			SeriesPropertiesChanged += new EventHandler(OnSeriesPropertiesChanged);
			DocumentChanged += new EventHandler(OnSeriesDocumentChanged);
			ModeChanged += new EventHandler(OnSeriesModeChanged);
			OnSeriesModeChanged(this, EventArgs.Empty);
			OnSeriesDocumentChanged(this, EventArgs.Empty);
		}

		private void InitializeSeriesProperties()
		{
			pnlSeriesProperties = new Panel();
			txtSeriesName = new TextBox();
			bttnSeriesColour = new Button();
			cboSeriesVisibility = new ComboBox();
			cboSeriesXAxis = new ComboBox();
			cboSeriesYAxis = new ComboBox();
			bttnSeriesUp = new Button();
			bttnSeriesDown = new Button();
			bttnSeriesDelete = new Button();

			string[] astrLabels = new string[] { "Name:", "Colour:", "Visibility:", "X axis:", "Y axis:" };
			Control[] aEditors = new Control[] { txtSeriesName, bttnSeriesColour, cboSeriesVisibility, cboSeriesXAxis, cboSeriesYAxis };
			// Rows are 28 pixels apart: row n has its label at y 11 + 28n and its editor at y 8 +
			// 28n, so the Y axis row (n = 4) has its editor at y 120.
			for (int nRow = 0; nRow < astrLabels.Length; nRow++)
			{
				Label lbl = new Label();
				lbl.Text = astrLabels[nRow];
				lbl.Location = new Point(4, 11 + nRow * 28);
				lbl.Size = new Size(62, 16);
				aEditors[nRow].Location = new Point(68, 8 + nRow * 28);
				aEditors[nRow].Size = new Size(126, 22);
				pnlSeriesProperties.Controls.Add(lbl);
				pnlSeriesProperties.Controls.Add(aEditors[nRow]);
			}

			txtSeriesName.KeyDown += new KeyEventHandler(OnSeriesNameKeyDown);
			txtSeriesName.Leave += new EventHandler(OnSeriesNameLeave);
			bttnSeriesColour.FlatStyle = FlatStyle.Flat;
			bttnSeriesColour.Click += new EventHandler(OnSeriesColour);

			cboSeriesVisibility.DropDownStyle = ComboBoxStyle.DropDownList;
			cboSeriesVisibility.Items.AddRange(new object[] { Series.EVisibility.Visible, Series.EVisibility.Transparent, Series.EVisibility.Hidden });
			cboSeriesVisibility.SelectedIndexChanged += new EventHandler(OnSeriesVisibilityCombo);
			foreach (ComboBox cboAxis in new ComboBox[] { cboSeriesXAxis, cboSeriesYAxis })
			{
				cboAxis.DropDownStyle = ComboBoxStyle.DropDownList;
				cboAxis.DisplayMember = "Label";
				cboAxis.SelectedIndexChanged += new EventHandler(OnSeriesAxisCombo);
			}

			Button[] aButtons = new Button[] { bttnSeriesUp, bttnSeriesDown, bttnSeriesDelete };
			string[] astrButtons = new string[] { "Up", "Down", "Delete" };
			EventHandler[] aHandlers = new EventHandler[] { new EventHandler(OnSeriesMoveUp), new EventHandler(OnSeriesMoveDown), new EventHandler(OnSeriesDelete) };
			for (int nButton = 0; nButton < aButtons.Length; nButton++)
			{
				aButtons[nButton].Text = astrButtons[nButton];
				// The buttons sit in one row below the five editors, at y 8 + 5 × 28 = 148 and at
				// x 4, 68 and 132.
				aButtons[nButton].Location = new Point(4 + nButton * 64, 8 + astrLabels.Length * 28);
				aButtons[nButton].Size = new Size(60, 23);
				aButtons[nButton].Click += aHandlers[nButton];
				pnlSeriesProperties.Controls.Add(aButtons[nButton]);
			}

			pnlSeriesProperties.Dock = DockStyle.Fill;
			pnlSide.Controls.Add(pnlSeriesProperties);
			// Docked after the list, so it fills the space below it
			pnlSeriesProperties.BringToFront();
		}

		#region Selected series
		/// <summary>
		/// The one selected series; null when none or several are selected.
		/// </summary>
		private Series SelectedSeries
		{
			// SelectedItem is used only when exactly one item is selected, so commands that need a
			// single series get null for a multiple selection.
			get { return lstSeries.SelectedItems.Count == 1 ? (Series)lstSeries.SelectedItem : null; }
		}
		#endregion

		#region New series
		private void OnSeriesNewBezier(object sender, EventArgs e)
		{
			NewSeries(SeriesFactory.Bezier);
		}

		private void OnSeriesNewScatter(object sender, EventArgs e)
		{
			NewSeries(SeriesFactory.Scatter);
		}

		/// <summary>
		/// Adds a series of the type on the current axes and switches to Add mode to trace it.
		/// </summary>
		private void NewSeries(string strType)
		{
			if (!IsDocumentOpen)
				return;
			Series NewSeries;
			try
			{
				// An ApplicationException from SeriesFactory.Create is shown as information, and
				// no action is recorded.
				NewSeries = SeriesFactory.Create(strType, m_Axes);
			}
			catch (ApplicationException ex)
			{
				MessageBox.Show(this, ex.Message, "New Series", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			m_UndoManager.AddUndoableAction(new Act_InitNewSeries(this, m_Series, NewSeries));
			UpdateSeriesProperties();
			RefreshGraph();
		}
		#endregion

		#region Series properties
		private void OnSeriesRename(object sender, EventArgs e)
		{
			if (SelectedSeries == null)
				return;
			// Renaming happens in the panel's name box; this handler only focuses the box and
			// selects its text, and Enter or leaving the box commits the name.
			txtSeriesName.Focus();
			txtSeriesName.SelectAll();
		}

		private void OnSeriesNameKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				CommitSeriesName();
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Escape)
			{
				// Escape discards the typed name by refilling the box from the series.
				UpdateSeriesControls();
				e.Handled = true;
			}
		}

		private void OnSeriesNameLeave(object sender, EventArgs e)
		{
			// Pressing Enter commits, and leaving the box afterwards commits again; the second
			// call finds the name unchanged and records nothing.
			CommitSeriesName();
		}

		private void CommitSeriesName()
		{
			Series s = SelectedSeries;
			string strName = txtSeriesName.Text.Trim();
			// A blank name, an unchanged name or no single selection records nothing and restores
			// the box from the series; the name is trimmed before it is compared.
			if (s == null || strName.Length == 0 || strName == s.Name)
			{
				UpdateSeriesControls();
				return;
			}
			RenameSeries(s, strName);
		}

		private void RenameSeries(Series s, string strName)
		{
			m_UndoManager.AddUndoableAction(new Act_RenameSeries(this, s, strName));
			// After a rename only the names are refreshed; the graph is not redrawn.
			RefreshSeriesNames();
		}

		private void OnSeriesColour(object sender, EventArgs e)
		{
			Series s = SelectedSeries;
			if (s == null)
				return;
			using (ColorDialog dlg = new ColorDialog())
			{
				dlg.Color = s.Colour;
				dlg.FullOpen = true;
				if (dlg.ShowDialog(this) == DialogResult.OK)
					ChangeSeriesColour(s, dlg.Color);
			}
		}

		private void ChangeSeriesColour(Series s, Color clrNew)
		{
			// Colours are compared by ARGB value, so picking the same colour as a named or an
			// unnamed Color counts as no change and records nothing.
			if (clrNew.ToArgb() == s.Colour.ToArgb())
				return;
			m_UndoManager.AddUndoableAction(new Act_ChangeSeriesColour(this, s, clrNew));
			UpdateSeriesProperties();
			RefreshGraph();
		}

		private void OnSeriesVisibilityItem(object sender, EventArgs e)
		{
			// Any sender other than the Hidden and Transparent items means Visible.
			SetSeriesVisibility(sender == mnuSeriesHidden ? Series.EVisibility.Hidden :
				sender == mnuSeriesTransparent ? Series.EVisibility.Transparent : Series.EVisibility.Visible);
		}

		private void OnSeriesVisibilityCombo(object sender, EventArgs e)
		{
			// Ignored while the form is filling the controls, and when the combo has been blanked
			// for a mixed selection.
			if (!m_bUpdatingSeriesControls && cboSeriesVisibility.SelectedItem != null)
				SetSeriesVisibility((Series.EVisibility)cboSeriesVisibility.SelectedItem);
		}

		/// <summary>
		/// Gives every selected series the visibility, as one action.
		/// </summary>
		private void SetSeriesVisibility(Series.EVisibility Visibility)
		{
			if (lstSeries.SelectedItems.Count == 0)
				return;
			// One action is made for all selected series, built from an enumerator over the list's
			// current selection.
			m_UndoManager.AddUndoableAction(new Act_ChangeSeriesVisibility(this, lstSeries.SelectedItems.GetEnumerator(), Visibility));
		}

		private void OnSeriesAxisCombo(object sender, EventArgs e)
		{
			Series s = SelectedSeries;
			ComboBox cboAxis = (ComboBox)sender;
			Tracing.Axis.Axis NewAxis = cboAxis.SelectedItem as Tracing.Axis.Axis;
			// Changes made by the form itself, the lack of a single selected series, or a blank
			// axis combo all record nothing.
			if (m_bUpdatingSeriesControls || s == null || NewAxis == null)
				return;
			// Choosing the axis the series already uses returns before any refresh, so reselecting
			// it makes no action.
			if (cboAxis == cboSeriesXAxis && NewAxis != s.PrimaryAxis)
				m_UndoManager.AddUndoableAction(new Act_SetSeriesPrimaryAxis(this, s, s.PrimaryAxis, NewAxis));
			else if (cboAxis == cboSeriesYAxis && NewAxis != s.SecondaryAxis)
				m_UndoManager.AddUndoableAction(new Act_SetSeriesSecondaryAxis(this, s, s.SecondaryAxis, NewAxis));
			else
				return;
			UpdateSeriesProperties();
			RefreshGraph();
		}

		private void OnSeriesMoveUp(object sender, EventArgs e)
		{
			ShuffleSeries(true);
		}

		private void OnSeriesMoveDown(object sender, EventArgs e)
		{
			ShuffleSeries(false);
		}

		private void ShuffleSeries(bool bUp)
		{
			if (!IsDocumentOpen || lstSeries.SelectedItems.Count == 0)
				return;
			// bUp set to true moves the selection up and false moves it down; the action receives
			// the whole series list along with the selected items.
			m_UndoManager.AddUndoableAction(new Act_ShuffleSeriesOrder(this, m_Series, lstSeries.SelectedItems.GetEnumerator(), bUp));
			UpdateSeriesProperties();
			RefreshGraph();
		}

		private void OnSeriesDelete(object sender, EventArgs e)
		{
			if (!IsDocumentOpen || lstSeries.SelectedItems.Count == 0)
				return;
			// All selected series go into one delete action.
			m_UndoManager.AddUndoableAction(new Act_DeleteSeries(this, m_Series, lstSeries.SelectedItems.GetEnumerator()));
			UpdateSeriesProperties();
			RefreshGraph();
		}
		#endregion

		#region Modes
		private void OnEditModeItem(object sender, EventArgs e)
		{
			// Any sender other than the Add and Delete items selects Edit mode.
			SetMode(sender == mnuEditModeAdd ? EMode.Add : sender == mnuEditModeDelete ? EMode.Delete : EMode.Edit);
		}

		private void OnSeriesModeChanged(object sender, EventArgs e)
		{
			// Each item is checked only when m_Mode equals its own mode.
			mnuEditModeEdit.Checked = m_Mode == EMode.Edit;
			mnuEditModeAdd.Checked = m_Mode == EMode.Add;
			mnuEditModeDelete.Checked = m_Mode == EMode.Delete;
		}

		private void OnEditMenuModePopup(object sender, EventArgs e)
		{
			// Modes can be chosen only while a document is open.
			mnuEditModeEdit.Enabled = mnuEditModeAdd.Enabled = mnuEditModeDelete.Enabled = IsDocumentOpen;
		}
		#endregion

		#region Keeping the controls in step
		private void OnSeriesMenuPopup(object sender, EventArgs e)
		{
			Series s = SelectedSeries;
			bool bAny = IsDocumentOpen && lstSeries.SelectedItems.Count > 0;
			mnuSeriesNewBezier.Enabled = mnuSeriesNewScatter.Enabled = IsDocumentOpen;
			// Rename and Colour need exactly one selected series; visibility, move and delete need
			// an open document and at least one selection.
			mnuSeriesRename.Enabled = mnuSeriesColour.Enabled = s != null;
			mnuSeriesVisibility.Enabled = mnuSeriesMoveUp.Enabled = mnuSeriesMoveDown.Enabled = mnuSeriesDelete.Enabled = bAny;
			// With several series selected, s is null, so no visibility item is checked.
			mnuSeriesVisible.Checked = s != null && s.Visibility == Series.EVisibility.Visible;
			mnuSeriesTransparent.Checked = s != null && s.Visibility == Series.EVisibility.Transparent;
			mnuSeriesHidden.Checked = s != null && s.Visibility == Series.EVisibility.Hidden;
		}

		private void OnSeriesDocumentChanged(object sender, EventArgs e)
		{
			// Rebinding the axis lists raises SelectedIndexChanged, and the flag keeps
			// OnSeriesAxisCombo from turning that into axis-change actions.
			m_bUpdatingSeriesControls = true;
			try
			{
				// The X choices are the document's primary axes and the Y choices its secondary
				// axes; with no document, both lists are emptied.
				cboSeriesXAxis.DataSource = m_Axes != null ? m_Axes.PrimaryAxes : null;
				cboSeriesYAxis.DataSource = m_Axes != null ? m_Axes.SecondaryAxes : null;
				// Setting DataSource to null clears it
				cboSeriesXAxis.DisplayMember = cboSeriesYAxis.DisplayMember = "Label";
			}
			finally
			{
				m_bUpdatingSeriesControls = false;
			}
			// Runs after the flag has been cleared, because UpdateSeriesControls sets the flag
			// again for its own writes.
			UpdateSeriesControls();
		}

		private void OnSeriesPropertiesChanged(object sender, EventArgs e)
		{
			UpdateSeriesControls();
		}

		/// <summary>
		/// Shows the properties of the selected series; with several selected only what they
		/// share, and the list commands.
		/// </summary>
		private void UpdateSeriesControls()
		{
			Series s = SelectedSeries;
			bool bAny = IsDocumentOpen && lstSeries.SelectedItems.Count > 0;
			m_bUpdatingSeriesControls = true;
			try
			{
				txtSeriesName.Text = s != null ? s.Name : string.Empty;
				bttnSeriesColour.BackColor = s != null ? s.Colour : SystemColors.Control;
				object Visibility = null;
				// The shared visibility is found by comparing each selected series with the first.
				// For example, Visible, Visible, Hidden ends at null, while Visible, Visible keeps
				// Visible; an empty selection also leaves null.
				foreach (Series Selected in lstSeries.SelectedItems)
				{
					if (Visibility == null)
						Visibility = Selected.Visibility;
					else if (!Visibility.Equals(Selected.Visibility))
					{
						Visibility = null;
						break;
					}
				}
				cboSeriesVisibility.SelectedItem = Visibility;
				// A null visibility, from a mixed or empty selection, blanks the combo by setting
				// its index to -1.
				if (Visibility == null)
					cboSeriesVisibility.SelectedIndex = -1;
				SelectAxis(cboSeriesXAxis, s != null ? s.PrimaryAxis : null);
				SelectAxis(cboSeriesYAxis, s != null ? s.SecondaryAxis : null);

				// The per-series editors need exactly one selection; the visibility combo and the
				// list buttons need an open document and any selection.
				txtSeriesName.Enabled = bttnSeriesColour.Enabled = cboSeriesXAxis.Enabled = cboSeriesYAxis.Enabled = s != null;
				cboSeriesVisibility.Enabled = bttnSeriesUp.Enabled = bttnSeriesDown.Enabled = bttnSeriesDelete.Enabled = bAny;
			}
			finally
			{
				m_bUpdatingSeriesControls = false;
			}
		}

		private static void SelectAxis(ComboBox cboAxis, Tracing.Axis.Axis SelectedAxis)
		{
			int nIndex = -1;
			for (int nItem = 0; nItem < cboAxis.Items.Count; nItem++)
			{
				// Items are compared by reference, so only the series' own axis object is
				// selected. With no series or no match, the index stays -1 and the combo is blank.
				if (cboAxis.Items[nItem] == SelectedAxis)
					nIndex = nItem;
			}
			cboAxis.SelectedIndex = nIndex;
		}
		#endregion
	}
}
