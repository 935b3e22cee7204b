/*
 * Shows the export settings dialog and writes the user's choices back into the objects passed to
 * it. The constructor fills the filename box, the format radio buttons and a checked list of
 * Series objects from the caller's ExportInfo and each series' Export flag. OnOK copies all three
 * back into those same ExportInfo and Series instances, so the caller sees changes only after OK.
 * Cancel closes without writing anything. When exporting to the clipboard the filename controls
 * are hidden.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obvolin
{
	public class DlgExportData : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtFilename;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button bttnBrowse;
		private System.Windows.Forms.CheckedListBox chlistSeries;
		private System.Windows.Forms.Button bttnAllSeries;
		private System.Windows.Forms.Button bttnNoSeries;
		private System.Windows.Forms.RadioButton radCommaSeparated;
		private System.Windows.Forms.RadioButton radTabSeparated;
		private System.Windows.Forms.RadioButton radXML;
		private System.Windows.Forms.Button bttnOK;
		private System.Windows.Forms.Button bttnCancel;
		private System.Windows.Forms.SaveFileDialog sfnBrowse;
		private System.Windows.Forms.Label lblFilename;

		/// <summary>
		/// Held by reference from the caller, and only OnOK writes to it.
		/// </summary>
		private ExportInfo			m_ExportInfo;  // inout

		private System.ComponentModel.Container components = null;

		public DlgExportData(ExportInfo ExportState, SeriesManager SeriesInfo, bool bClipboard )
		{
			InitializeComponent();

			// If exporting to the clipboard, hide the filename stuff
			txtFilename.Visible = !bClipboard;
			lblFilename.Visible = !bClipboard;
			bttnBrowse.Visible = !bClipboard;

			m_ExportInfo = ExportState;

			txtFilename.Text = m_ExportInfo.Filename;
			// If Format matches none of the three cases, no button starts checked and OnOK leaves
			// Format as it was.
			switch(m_ExportInfo.Format)
			{
			case ExportInfo.EFormat.CSV:
				radCommaSeparated.Checked = true;
				break;
			case ExportInfo.EFormat.Tab:
				radTabSeparated.Checked = true;
				break;
			case ExportInfo.EFormat.XML:
				radXML.Checked = true;
				break;
			}

			// Fill the Series checked list
			SeriesCollection.SeriesCollectionEnumerator	it =
				SeriesInfo.GetEnumerator();
			while(it.MoveNext())
			{
				Series				pSeries = it.Current;
				// The Series object itself is the list item, so OnOK can cast it back. Its Export
				// flag sets the initial check.
				chlistSeries.Items.Add(pSeries, pSeries.Export);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblFilename = new System.Windows.Forms.Label();
			this.txtFilename = new System.Windows.Forms.TextBox();
			this.bttnBrowse = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.bttnAllSeries = new System.Windows.Forms.Button();
			this.chlistSeries = new System.Windows.Forms.CheckedListBox();
			this.bttnNoSeries = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.radCommaSeparated = new System.Windows.Forms.RadioButton();
			this.radTabSeparated = new System.Windows.Forms.RadioButton();
			this.radXML = new System.Windows.Forms.RadioButton();
			this.bttnOK = new System.Windows.Forms.Button();
			this.bttnCancel = new System.Windows.Forms.Button();
			this.sfnBrowse = new System.Windows.Forms.SaveFileDialog();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblFilename
			// 
			this.lblFilename.Location = new System.Drawing.Point(8, 8);
			this.lblFilename.Name = "lblFilename";
			this.lblFilename.Size = new System.Drawing.Size(56, 16);
			this.lblFilename.TabIndex = 0;
			this.lblFilename.Text = "Filename";
			// 
			// txtFilename
			// 
			this.txtFilename.Location = new System.Drawing.Point(72, 8);
			this.txtFilename.Name = "txtFilename";
			this.txtFilename.Size = new System.Drawing.Size(264, 20);
			this.txtFilename.TabIndex = 1;
			this.txtFilename.Text = "";
			// 
			// bttnBrowse
			// 
			this.bttnBrowse.Location = new System.Drawing.Point(341, 8);
			this.bttnBrowse.Name = "bttnBrowse";
			this.bttnBrowse.TabIndex = 2;
			this.bttnBrowse.Text = "Browse...";
			this.bttnBrowse.Click += new System.EventHandler(this.OnBrowse);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.bttnAllSeries);
			this.groupBox1.Controls.Add(this.chlistSeries);
			this.groupBox1.Controls.Add(this.bttnNoSeries);
			this.groupBox1.Location = new System.Drawing.Point(8, 40);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(200, 176);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Series";
			// 
			// bttnAllSeries
			// 
			this.bttnAllSeries.Location = new System.Drawing.Point(88, 144);
			this.bttnAllSeries.Name = "bttnAllSeries";
			this.bttnAllSeries.Size = new System.Drawing.Size(48, 23);
			this.bttnAllSeries.TabIndex = 1;
			this.bttnAllSeries.Text = "All";
			this.bttnAllSeries.Click += new System.EventHandler(this.OnSelectAllSeries);
			// 
			// chlistSeries
			// 
			this.chlistSeries.Location = new System.Drawing.Point(8, 24);
			this.chlistSeries.Name = "chlistSeries";
			this.chlistSeries.Size = new System.Drawing.Size(184, 109);
			this.chlistSeries.TabIndex = 0;
			// 
			// bttnNoSeries
			// 
			this.bttnNoSeries.Location = new System.Drawing.Point(144, 144);
			this.bttnNoSeries.Name = "bttnNoSeries";
			this.bttnNoSeries.Size = new System.Drawing.Size(48, 23);
			this.bttnNoSeries.TabIndex = 1;
			this.bttnNoSeries.Text = "None";
			this.bttnNoSeries.Click += new System.EventHandler(this.OnSelectNoSeries);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.radCommaSeparated);
			this.groupBox2.Controls.Add(this.radTabSeparated);
			this.groupBox2.Controls.Add(this.radXML);
			this.groupBox2.Location = new System.Drawing.Point(216, 40);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(200, 176);
			this.groupBox2.TabIndex = 3;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Format";
			// 
			// radCommaSeparated
			// 
			this.radCommaSeparated.Location = new System.Drawing.Point(16, 24);
			this.radCommaSeparated.Name = "radCommaSeparated";
			this.radCommaSeparated.Size = new System.Drawing.Size(152, 16);
			this.radCommaSeparated.TabIndex = 0;
			this.radCommaSeparated.Text = "Comma separated (CSV)";
			// 
			// radTabSeparated
			// 
			this.radTabSeparated.Location = new System.Drawing.Point(16, 48);
			this.radTabSeparated.Name = "radTabSeparated";
			this.radTabSeparated.Size = new System.Drawing.Size(152, 16);
			this.radTabSeparated.TabIndex = 0;
			this.radTabSeparated.Text = "Tab separated";
			// 
			// radXML
			// 
			this.radXML.Location = new System.Drawing.Point(16, 72);
			this.radXML.Name = "radXML";
			this.radXML.Size = new System.Drawing.Size(152, 16);
			this.radXML.TabIndex = 0;
			this.radXML.Text = "XML";
			this.radXML.Visible = false;
			// 
			// bttnOK
			// 
			this.bttnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bttnOK.Location = new System.Drawing.Point(259, 224);
			this.bttnOK.Name = "bttnOK";
			this.bttnOK.TabIndex = 6;
			this.bttnOK.Text = "OK";
			this.bttnOK.Click += new System.EventHandler(this.OnOK);
			// 
			// bttnCancel
			// 
			this.bttnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bttnCancel.Location = new System.Drawing.Point(341, 224);
			this.bttnCancel.Name = "bttnCancel";
			this.bttnCancel.TabIndex = 5;
			this.bttnCancel.Text = "Cancel";
			// 
			// sfnBrowse
			// 
			this.sfnBrowse.DefaultExt = "txt";
			this.sfnBrowse.Filter = "Text files|*.txt;*.csv|CSV files|*.csv|XML files|*.xml|All files|*.*";
			this.sfnBrowse.RestoreDirectory = true;
			// 
			// DlgExportData
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(424, 254);
			this.ControlBox = false;
			this.Controls.Add(this.bttnOK);
			this.Controls.Add(this.bttnCancel);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.bttnBrowse);
			this.Controls.Add(this.txtFilename);
			this.Controls.Add(this.lblFilename);
			this.Controls.Add(this.groupBox2);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgExportData";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Export Data";
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void OnBrowse(object sender, System.EventArgs e)
		{
			// Seeding the dialog with the current text opens it at that file. On cancel the text
			// box keeps its old value.
			sfnBrowse.FileName = txtFilename.Text;
			DialogResult result = sfnBrowse.ShowDialog();
			if (result == DialogResult.OK)
			{
				txtFilename.Text = sfnBrowse.FileName;
			}
		}

		private void OnSelectAllSeries(object sender, System.EventArgs e)
		{
			for (int i = 0; i < chlistSeries.Items.Count; i++)
			{
				chlistSeries.SetItemChecked(i, true);
			}
		}

		private void OnSelectNoSeries(object sender, System.EventArgs e)
		{
			for (int i = 0; i < chlistSeries.Items.Count; i++)
			{
				chlistSeries.SetItemChecked(i, false);
			}
		}

		private void OnOK(object sender, System.EventArgs e)
		{
			m_ExportInfo.Filename = txtFilename.Text;
			// The three radio buttons share one group box, so at most one of these branches sets
			// Format.
			if (radCommaSeparated.Checked)
			{
				m_ExportInfo.Format = ExportInfo.EFormat.CSV;
			}
			if (radTabSeparated.Checked)
			{
				m_ExportInfo.Format = ExportInfo.EFormat.Tab;
			}
			if (radXML.Checked)
			{
				m_ExportInfo.Format = ExportInfo.EFormat.XML;
			}

			for (int i = 0; i < chlistSeries.Items.Count; i++)
			{
				Series pSeries = (Series)this.chlistSeries.Items[i];
				// Writes directly onto the shared Series, so unchecked series get Export set to
				// false rather than left unchanged.
				pSeries.Export = chlistSeries.GetItemChecked(i);
			}

			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
