using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Obvolin.Actions;
using Obvolin.Tracing;
using Obvolin.Tracing.Axis;

namespace Obvolin
{
	/// <summary>
	/// The Axis menu: new axes, their properties, colour, copied settings, deletion, the current
	/// X and Y axes and the lock. Each change goes through its action so it can be undone.
	/// </summary>
	public partial class frmApp
	{
		private MenuItem mnuAxisNewX;
		private MenuItem mnuAxisNewY;
		private MenuItem mnuAxisProperties;
		private MenuItem mnuAxisColour;
		private MenuItem mnuAxisCopy;
		private MenuItem mnuAxisDelete;
		private MenuItem mnuAxisCurrentX;
		private MenuItem mnuAxisCurrentY;
		private MenuItem mnuAxisLock;

		/// <summary>Acts on one axis chosen from a submenu.</summary>
		private delegate void AxisCommand(Axis ax);

		partial void InitializeAxisCommands()
		{
			mnuAxisNewX = new MenuItem("New &X Axis", new EventHandler(OnAxisNewX));
			mnuAxisNewY = new MenuItem("New &Y Axis", new EventHandler(OnAxisNewY));
			mnuAxisProperties = new MenuItem("&Properties...");
			mnuAxisColour = new MenuItem("C&olour...");
			mnuAxisCopy = new MenuItem("Copy &Settings");
			mnuAxisDelete = new MenuItem("&Delete");
			mnuAxisCurrentX = new MenuItem("Current X");
			mnuAxisCurrentY = new MenuItem("Current Y");
			mnuAxisLock = new MenuItem("&Lock Axes", new EventHandler(OnAxisLock));
			mnuAxis.MenuItems.AddRange(new MenuItem[] {
				mnuAxisNewX, mnuAxisNewY,
				new MenuItem("-"),
				mnuAxisProperties, mnuAxisColour, mnuAxisCopy, mnuAxisDelete,
				new MenuItem("-"),
				mnuAxisCurrentX, mnuAxisCurrentY,
				new MenuItem("-"),
				mnuAxisLock });
			mnuAxis.Popup += new EventHandler(OnAxisMenuPopup);
		}

		/// <summary>
		/// Lists the document's axes in the submenus and brings the items in step with the
		/// document and the lock.
		/// </summary>
		private void OnAxisMenuPopup(object sender, EventArgs e)
		{
			bool bOpen = IsDocumentOpen;
			mnuAxisNewX.Enabled = mnuAxisNewY.Enabled = bOpen;
			mnuAxisProperties.Enabled = mnuAxisColour.Enabled = mnuAxisCopy.Enabled = mnuAxisDelete.Enabled = bOpen;
			mnuAxisCurrentX.Enabled = mnuAxisCurrentY.Enabled = bOpen;
			mnuAxisLock.Checked = Axis.Locked;

			FillAxisMenu(mnuAxisProperties, new AxisCommand(EditAxis), null, null);
			FillAxisMenu(mnuAxisColour, new AxisCommand(ChooseAxisColour), null, null);
			FillAxisMenu(mnuAxisDelete, new AxisCommand(DeleteAxis), null, null);
			FillAxisMenu(mnuAxisCurrentX, new AxisCommand(SetCurrentX), bOpen ? m_Axes.PrimaryAxes : null, bOpen ? m_Axes.CurrentX : null);
			FillAxisMenu(mnuAxisCurrentY, new AxisCommand(SetCurrentY), bOpen ? m_Axes.SecondaryAxes : null, bOpen ? m_Axes.CurrentY : null);

			// Copy Settings: the axis to copy from, then the axis to copy onto
			mnuAxisCopy.MenuItems.Clear();
			if (bOpen)
			{
				foreach (Axis axSource in AllAxes())
				{
					MenuItem mnuSource = new MenuItem(AxisMenuText(axSource));
					foreach (Axis axDestination in AllAxes())
					{
						if (axDestination != axSource)
							mnuSource.MenuItems.Add(new MenuItem(AxisMenuText(axDestination), new AxisCopyHandler(this, axSource, axDestination).OnClick));
					}
					mnuSource.Enabled = mnuSource.MenuItems.Count > 0;
					mnuAxisCopy.MenuItems.Add(mnuSource);
				}
			}
		}

		/// <summary>
		/// Fills a submenu with one item per axis (all axes when Axes is null), checking the
		/// axis Checked; choosing one runs Command on it.
		/// </summary>
		private void FillAxisMenu(MenuItem mnuParent, AxisCommand Command, AxisCollection Axes, Axis Checked)
		{
			mnuParent.MenuItems.Clear();
			if (!IsDocumentOpen)
				return;
			foreach (Axis ax in Axes != null ? (IEnumerable)Axes : AllAxes())
			{
				MenuItem mnuItem = new MenuItem(AxisMenuText(ax), new AxisMenuHandler(Command, ax).OnClick);
				mnuItem.RadioCheck = Checked != null;
				mnuItem.Checked = ax == Checked;
				mnuParent.MenuItems.Add(mnuItem);
			}
		}

		private static string AxisMenuText(Axis ax)
		{
			// Several axes may share a label, so the kind of axis is named too
			return string.Format("{0} ({1})", ax.Label, ax.TypeDescription);
		}

		private List<Axis> AllAxes()
		{
			List<Axis> Axes = new List<Axis>();
			foreach (Axis ax in m_Axes.PrimaryAxes)
				Axes.Add(ax);
			foreach (Axis ax in m_Axes.SecondaryAxes)
				Axes.Add(ax);
			return Axes;
		}

		private class AxisMenuHandler
		{
			private AxisCommand m_Command;
			private Axis m_Axis;

			public AxisMenuHandler(AxisCommand Command, Axis ax)
			{
				m_Command = Command;
				m_Axis = ax;
			}

			public void OnClick(object sender, EventArgs e)
			{
				m_Command(m_Axis);
			}
		}

		private class AxisCopyHandler
		{
			private frmApp m_App;
			private Axis m_Source;
			private Axis m_Destination;

			public AxisCopyHandler(frmApp App, Axis axSource, Axis axDestination)
			{
				m_App = App;
				m_Source = axSource;
				m_Destination = axDestination;
			}

			public void OnClick(object sender, EventArgs e)
			{
				m_App.CopyAxis(m_Source, m_Destination);
			}
		}

		#region New axis
		private void OnAxisNewX(object sender, EventArgs e)
		{
			NewAxis(Axis.EAxis.Horizontal);
		}

		private void OnAxisNewY(object sender, EventArgs e)
		{
			NewAxis(Axis.EAxis.Vertical);
		}

		private void NewAxis(Axis.EAxis AxisType)
		{
			if (!IsDocumentOpen)
				return;
			Axis axNew = CreateAxis(AxisType);
			using (frmAxisEditor dlg = new frmAxisEditor(axNew.Properties, axNew.TypeDescription, true))
			{
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return;
			}
			AddNewAxis(axNew);
		}

		/// <summary>
		/// A new axis across the middle of the picture: a horizontal one halfway down, a
		/// vertical one halfway across, each over the middle 80%.
		/// </summary>
		internal Axis CreateAxis(Axis.EAxis AxisType)
		{
			float fLeft = m_Image.Width * 0.1f, fRight = m_Image.Width * 0.9f, fMiddleX = m_Image.Width * 0.5f;
			float fTop = m_Image.Height * 0.1f, fBottom = m_Image.Height * 0.9f, fMiddleY = m_Image.Height * 0.5f;
			if (AxisType == Axis.EAxis.Vertical)
				return new Axis(AxisType, new PointF(fMiddleX, fBottom), new PointF(fMiddleX, fTop));
			return new Axis(AxisType, new PointF(fLeft, fMiddleY), new PointF(fRight, fMiddleY));
		}

		/// <summary>Adds an axis whose properties have been set, as an undoable action.</summary>
		internal void AddNewAxis(Axis axNew)
		{
			m_UndoManager.AddUndoableAction(new Act_NewAxis(this, m_Axes, axNew));
			RefreshGraph();
			UpdateSeriesProperties();
		}
		#endregion

		#region Properties, colour, copy
		private void EditAxis(Axis ax)
		{
			AxisProperties apNew = new AxisProperties(ax.Properties);
			using (frmAxisEditor dlg = new frmAxisEditor(apNew, ax.TypeDescription, false))
			{
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return;
			}
			EditAxisProperties(ax, apNew);
		}

		/// <summary>Gives an axis the properties chosen in the editor, as an undoable action.</summary>
		internal void EditAxisProperties(Axis ax, AxisProperties apNew)
		{
			m_UndoManager.AddUndoableAction(new Act_EditAxisProperties(this, m_Axes, ax, new AxisProperties(ax.Properties), apNew));
			RefreshGraph();
			UpdateSeriesProperties();
		}

		private void ChooseAxisColour(Axis ax)
		{
			using (ColorDialog dlg = new ColorDialog())
			{
				dlg.Color = ax.Color;
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return;
				ChangeAxisColour(ax, dlg.Color);
			}
		}

		internal void ChangeAxisColour(Axis ax, Color NewColour)
		{
			m_UndoManager.AddUndoableAction(new Act_ChangeAxisColor(this, ax, ax.Color, NewColour));
			RefreshGraph();
		}

		/// <summary>
		/// Copies the settings (all but the label) and the length of one axis onto another.
		/// </summary>
		internal void CopyAxis(Axis axSource, Axis axDestination)
		{
			m_UndoManager.AddUndoableAction(new Act_CopyAxis(this, m_Axes, axSource, axDestination));
			RefreshGraph();
			UpdateSeriesProperties();
		}
		#endregion

		#region Delete
		internal void DeleteAxis(Axis ax)
		{
			string strReason = ReasonAxisCannotBeDeleted(ax);
			if (strReason != null)
			{
				MessageBox.Show(this, strReason, "Delete Axis", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			m_UndoManager.AddUndoableAction(new Act_DeleteAxis(this, m_Axes, ax));
			RefreshGraph();
			UpdateSeriesProperties();
		}

		/// <summary>
		/// An axis a series measures against, or the current X or Y axis (which new series and the
		/// saved document need), is kept. Returns why, or null when it may go.
		/// </summary>
		internal string ReasonAxisCannotBeDeleted(Axis ax)
		{
			if (ax == m_Axes.CurrentX || ax == m_Axes.CurrentY)
				return string.Format("'{0}' is the current {1} axis. Choose another current {1} axis before deleting it.", ax.Label, ax == m_Axes.CurrentX ? "X" : "Y");
			foreach (Series s in m_Series)
			{
				if (s.PrimaryAxis == ax || s.SecondaryAxis == ax)
					return string.Format("'{0}' is used by the series '{1}'.", ax.Label, s.Name);
			}
			return null;
		}
		#endregion

		#region Current axes and lock
		internal void SetCurrentX(Axis ax)
		{
			m_Axes.CurrentX = ax;
			SetDirty(true);
		}

		internal void SetCurrentY(Axis ax)
		{
			m_Axes.CurrentY = ax;
			SetDirty(true);
		}

		/// <summary>
		/// Undoing a new axis that had been made current leaves no current axis of its kind: the
		/// first remaining one takes its place.
		/// </summary>
		private void UpdateCurrentAxes()
		{
			if (m_Axes == null)
				return;
			if (m_Axes.CurrentX == null && m_Axes.PrimaryAxes.Count > 0)
				m_Axes.CurrentX = m_Axes.PrimaryAxes[0];
			if (m_Axes.CurrentY == null && m_Axes.SecondaryAxes.Count > 0)
				m_Axes.CurrentY = m_Axes.SecondaryAxes[0];
		}

		private void OnAxisLock(object sender, EventArgs e)
		{
			Axis.Locked = !Axis.Locked;
			mnuAxisLock.Checked = Axis.Locked;
			RefreshGraph();
		}
		#endregion
	}
}
