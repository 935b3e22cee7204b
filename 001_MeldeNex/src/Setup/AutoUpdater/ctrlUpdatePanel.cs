/*
 * Shows the update status as an owner-drawn panel in a status bar and forwards update checks and
 * double-clicks to an UpdateDetectorUI. The panel is usable only after it has been added to a
 * status bar and CompleteSetup has run. CompleteSetup creates the detector, sizes the panel and
 * hooks the status bar's DrawItem and PanelClick events, and calling CheckForUpdate earlier fails
 * because the detector does not exist yet. The detector reports back through two events: status
 * changes set the panel text and tooltip, and refresh requests repaint the status bar.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MeldeNex.Setup.AutoUpdater
{
	/// <summary>
	/// Displays an indication of the update status in a StatusBarPanel.
	/// This control does not need to be actually added to any controls collection.
	/// </summary>
	/// <remarks>
	/// <para>In VS2003, this control can appear in the toolbox designer. In order to avoid compilation
	/// warnings about exposure to COM, you must surpress the CLSCompliant attribute by adding the line 
	/// '[assembly: CLSCompliant(false)]' to the AssemblyInfo.cs file in your project.</para>
	/// </remarks>
	public class ctrlUpdatePanel : StatusBarPanel
	{
		#region Fields

		/// <summary>
		/// Created with the components container, so it is disposed together with it; it is handed
		/// to the detector and not started here.
		/// </summary>
		private System.Windows.Forms.Timer timerUpdateAlert;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Created in CompleteSetup and disposed in Dispose; null before setup.
		/// </summary>
		UpdateDetectorUI m_UpdateDetector;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ctrlUpdatePanel"/> class.
		/// </summary>
		public ctrlUpdatePanel() : base()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
		}
		#endregion

		#region Methods

		/// <summary>
		/// Initializes internal components and sets up events. This method must be called from
		/// the form's Load event handler.
		/// </summary>
		/// <remarks>
		/// *Pay attention to the note*: Due to a bad choice in the initial design, it is
		/// not possible to both set the Text property and have it display two separate
		/// messages for "NEW VERSION AVAILABLE" and "Up to date". As a result, setting the Text
		/// property has no effect, and will be changed when a new version is detected.
		/// </remarks>
		public void CompleteSetup()
		{
			// A panel has no surface of its own, so the parent status bar supplies the graphics,
			// font, events and top-level window.
			if (Parent == null)
			{
				throw new NullReferenceException("Update status panel not attached to a status bar");
			}

			// Intialize update detector
			m_UpdateDetector = new UpdateDetectorUI(Parent.TopLevelControl, timerUpdateAlert);
			m_UpdateDetector.UpdateCheckStatusChange +=
				new System.EventHandler<UpdateEventArgs>(this.OnUpdateCheckStatusChange);
			m_UpdateDetector.Refresh += new System.EventHandler(this.OnRefresh);

			// Set the width of the panel
			Graphics g = Parent.CreateGraphics();
			using (g)
			{
				// The detector measures its messages with the status bar's font and returns a
				// width, which becomes both the minimum and the current width of the panel.
				this.MinWidth = m_UpdateDetector.CompleteSetup(g, Parent.Font);
				this.Width = this.MinWidth;
			}

			// Set up events
			Parent.DrawItem += new StatusBarDrawItemEventHandler(this.OnDrawStatusBarItem);

			// Owner-draw makes the status bar raise DrawItem for this panel, which is why the
			// handler is attached first.
			Style = StatusBarPanelStyle.OwnerDraw;
			Parent.PanelClick += new StatusBarPanelClickEventHandler(this.OnStatusBarPanelClick);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}

				// The detector lives outside the designer container, so it has to be disposed
				// separately.
				if (m_UpdateDetector != null)
				{
					m_UpdateDetector.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
        /// Checks for updates.
		/// </summary>
		public void CheckForUpdate(UpdateInfo Info)
		{
			// Requires CompleteSetup to have run, because the detector is created there.
			m_UpdateDetector.CheckForUpdate(Info);
		}

        /// <summary>
        /// Checks for updates.
        /// </summary>
		/// <param name="strCurrentVersion">The current version.</param>
		/// <param name="strAppPath">The path to the application.</param>
		/// <param name="strPadFilename">The PAD filename (not the complete path).</param>
		public void CheckForUpdate(string strAppName, string strCurrentVersion, 
			UpdateInfo Info, string strAppPath, string strPadFilename)
		{
			m_UpdateDetector.CheckForUpdate(strAppName, strCurrentVersion, Info, strAppPath, strPadFilename);
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Called by the UpdateDetector when the update status changes.
		/// </summary>
		private void OnUpdateCheckStatusChange(object sender, UpdateEventArgs e)
		{
			if (e.Text != null)
			{
				// A null field in the event leaves the current text or tooltip unchanged.
				Text = e.Text;
			}
			if (e.Tooltip != null)
			{
				ToolTipText = e.Tooltip;
			}
		}

		/// <summary>
		/// Called by the UpdateDetectorUI to cause the panel to redraw.
		/// </summary>
		private void OnRefresh(object sender, System.EventArgs e)
		{
			// A panel cannot invalidate itself, so the whole status bar is repainted.
			Parent.Invalidate();
		}

		/// <summary>
		/// Replaces default background draw with custom draw which displays the
		/// update status message (if an update is available) in the update panel.
		/// </summary>
		private void OnDrawStatusBarItem(object sender, StatusBarDrawItemEventArgs sbdevent)
		{
			if (sbdevent.Panel == this)
			{
				// Draw highlight on update panel if required
				if (m_UpdateDetector.Highlight)
				{
					// Highlight fills the panel with a solid color; otherwise the default
					// background is drawn.
					using (SolidBrush brHighlight = new SolidBrush(Color.Tomato))
						sbdevent.Graphics.FillRectangle(
							brHighlight, sbdevent.Bounds);
				}
				else
				{
					sbdevent.DrawBackground();
				}

				// Text is drawn only when it is non-empty, in blue within the panel bounds.
				if (Text != string.Empty)
				{
					using (SolidBrush brText = new SolidBrush(Color.Blue))
						sbdevent.Graphics.DrawString(Text, sbdevent.Font,
							brText, sbdevent.Bounds);
				}
			}
		}

		/// <summary>
		/// Handles an event when the update panel is double-clicked. Initiates the
		/// update dialog.
		/// </summary>
		private void OnStatusBarPanelClick(object sender, StatusBarPanelClickEventArgs e)

		{
			// If this is the update panel and it is double-clicked, prompt for update
			if ((e.StatusBarPanel == this) && (e.Clicks >= 2))
			{
				// Two or more clicks on this panel count as a double-click; the detector receives
				// the status bar's top-level window.
				m_UpdateDetector.OnDoubleClick(Parent.TopLevelControl);
			}
		}

		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{
			this.components = new System.ComponentModel.Container();
			this.timerUpdateAlert = new System.Windows.Forms.Timer(this.components);

			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion
	}
}
