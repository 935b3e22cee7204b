/*
 * Status-strip label that hosts an update indicator. Once the label is on a status strip,
 * CompleteSetup creates the detector bound to the top-level control and the designer's timer,
 * sizes the label and hooks double-click. The detector's events then set the label's text, tooltip
 * and blinking background. Double-clicks are passed to the detector with the top-level window as
 * the dialog owner.
 */
using System;
using System.Windows.Forms;

namespace MeldeNex.Setup.AutoUpdater
{
	/// <summary>
	/// A control to display information about an application update in the
	/// status bar of some other application
	/// </summary>
	public class ctrlUpdateToolItem : System.Windows.Forms.ToolStripStatusLabel
	{
		private UpdateDetectorUI m_UpdateDetector;
		private System.Windows.Forms.Timer timerUpdate;
		private System.ComponentModel.IContainer components;

		public ctrlUpdateToolItem()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public void CompleteSetup()
		{
			// Must be called after the item is placed on a strip, because the detector needs the
			// strip's top-level control to marshal calls and own dialogs. Calling CheckForUpdate
			// before this fails because the detector does not exist yet.
			if(this.Parent==null) throw new System.NullReferenceException("Update status panel not attached to a status bar");
			m_UpdateDetector=new UpdateDetectorUI(this.Parent.TopLevelControl,timerUpdate);
			m_UpdateDetector.UpdateCheckStatusChange+=new EventHandler<UpdateEventArgs>(OnUpdateCheckStatusChange);
			m_UpdateDetector.Refresh+=new EventHandler(OnRefresh);

			using(System.Drawing.Graphics dc=this.Parent.CreateGraphics())
			{
				this.Width=m_UpdateDetector.CompleteSetup(dc,this.Parent.Font);
			}

			this.DoubleClickEnabled=true;
			this.DoubleClick+=new EventHandler(OnDoubleClickControl);
		}

		public void CheckForUpdate(UpdateInfo Info)
		{
			m_UpdateDetector.CheckForUpdate(Info);
		}

		public void CheckForUpdate(string strAppName,string strCurrentVersion,
            UpdateInfo Info, string strAppPath, string strPadFilename)
		{
			m_UpdateDetector.CheckForUpdate(strAppName,strCurrentVersion,Info,
                strAppPath, strPadFilename);
		}

		private void OnUpdateCheckStatusChange(object sender,UpdateEventArgs e)
		{
			// A null value leaves the current one, so the detector can change only the text and
			// keep the tooltip.
			if(e.Text!=null) this.Text=e.Text;
			if(e.Tooltip!=null) this.ToolTipText=e.Tooltip;
		}

		private void OnRefresh(object sender,System.EventArgs e)
		{
			// Called on every blink tick, alternating tomato with the normal control colour.
			if(m_UpdateDetector.Highlight) this.BackColor=System.Drawing.Color.Tomato;
			else this.BackColor=System.Drawing.SystemColors.Control;

		}

		private void OnDoubleClickControl(object sender, EventArgs e)
		{
			m_UpdateDetector.OnDoubleClick(this.Parent.TopLevelControl);
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components!=null) components.Dispose();
				// Cancels any download still running.
				if(m_UpdateDetector!=null) m_UpdateDetector.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.timerUpdate = new System.Windows.Forms.Timer(this.components);
			// 
			// ctrlUpdateToolItem
			// 
			this.Text = "Update Checker";

		}
		#endregion
	}
}
