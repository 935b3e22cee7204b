using System;
using System.Windows.Forms;

namespace Obvolin
{
	/// <summary>
	/// Edit -> Undo and Redo through the window's UndoManager.
	/// </summary>
	public partial class frmApp
	{
		private MenuItem mnuEditUndo;
		private MenuItem mnuEditRedo;

		partial void InitializeEditCommands()
		{
			mnuEditUndo = new MenuItem("&Undo", new EventHandler(OnEditUndo), Shortcut.CtrlZ);
			mnuEditRedo = new MenuItem("&Redo", new EventHandler(OnEditRedo), Shortcut.CtrlY);
			mnuEdit.MenuItems.AddRange(new MenuItem[] { mnuEditUndo, mnuEditRedo });
			mnuEdit.Popup += new EventHandler(OnEditMenuPopup);
			mnuMain.Collapse += new EventHandler(OnMainMenuCollapse);
		}

		private void OnEditMenuPopup(object sender, EventArgs e)
		{
			mnuEditUndo.Enabled = m_UndoManager.CanUndo();
			mnuEditRedo.Enabled = m_UndoManager.CanRedo();
		}

		/// <summary>
		/// Mono checks a shortcut against the Enabled state left by the last Popup without raising
		/// Popup again, so once the menu closes Ctrl+Z and Ctrl+Y are live again; with nothing to
		/// undo or redo they change nothing.
		/// </summary>
		private void OnMainMenuCollapse(object sender, EventArgs e)
		{
			mnuEditUndo.Enabled = mnuEditRedo.Enabled = true;
		}

		private void OnEditUndo(object sender, EventArgs e)
		{
			m_UndoManager.Undo(1);
			UpdateAfterUndoRedo();
		}

		private void OnEditRedo(object sender, EventArgs e)
		{
			m_UndoManager.Redo(1);
			UpdateAfterUndoRedo();
		}

		/// <summary>
		/// Several actions change the document without repainting or refreshing the controls that
		/// show it, so the window does both after every undo and redo.
		/// </summary>
		private void UpdateAfterUndoRedo()
		{
			UpdateCurrentAxes();
			RefreshGraph();
			UpdateSeriesProperties();
		}
	}
}
