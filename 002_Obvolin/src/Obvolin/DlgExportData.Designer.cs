namespace Obvolin
{
    partial class DlgExportData
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            MeldeNex.Form.EditControls.TextDouble textDouble1 = new MeldeNex.Form.EditControls.TextDouble();
            MeldeNex.Form.EditControls.TextDouble textDouble2 = new MeldeNex.Form.EditControls.TextDouble();
            MeldeNex.Form.EditControls.TextDouble textDouble3 = new MeldeNex.Form.EditControls.TextDouble();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgExportData));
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
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.txtSubsampleDetail = new System.Windows.Forms.TextBox();
            this.numPoints = new System.Windows.Forms.NumericUpDown();
            this.radSteps = new System.Windows.Forms.RadioButton();
            this.dtxtFrom = new MeldeNex.Form.EditControls.DoubleBox();
            this.lblFrom = new System.Windows.Forms.Label();
            this.radAllData = new System.Windows.Forms.RadioButton();
            this.radBezierControlPoints = new System.Windows.Forms.RadioButton();
            this.radSubsample = new System.Windows.Forms.RadioButton();
            this.lblTo = new System.Windows.Forms.Label();
            this.dtxtTo = new MeldeNex.Form.EditControls.DoubleBox();
            this.dtxtStepSize = new MeldeNex.Form.EditControls.DoubleBox();
            this.radPoints = new System.Windows.Forms.RadioButton();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.bttnHelp = new System.Windows.Forms.Button();
            this.process1 = new System.Diagnostics.Process();
            this.epWarnLow = new System.Windows.Forms.ErrorProvider(this.components);
            this.epWarnHigh = new System.Windows.Forms.ErrorProvider(this.components);
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numPoints)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.epWarnLow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.epWarnHigh)).BeginInit();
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
            this.txtFilename.ReadOnly = true;
            this.txtFilename.Size = new System.Drawing.Size(316, 20);
            this.txtFilename.TabIndex = 1;
            // 
            // bttnBrowse
            // 
            this.bttnBrowse.Location = new System.Drawing.Point(394, 8);
            this.bttnBrowse.Name = "bttnBrowse";
            this.bttnBrowse.Size = new System.Drawing.Size(75, 23);
            this.bttnBrowse.TabIndex = 2;
            this.bttnBrowse.Text = "Browse...";
            this.bttnBrowse.Click += new System.EventHandler(this.OnBrowse);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox1.Controls.Add(this.bttnAllSeries);
            this.groupBox1.Controls.Add(this.chlistSeries);
            this.groupBox1.Controls.Add(this.bttnNoSeries);
            this.groupBox1.Location = new System.Drawing.Point(8, 40);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(200, 331);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Series";
            // 
            // bttnAllSeries
            // 
            this.bttnAllSeries.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bttnAllSeries.Location = new System.Drawing.Point(88, 299);
            this.bttnAllSeries.Name = "bttnAllSeries";
            this.bttnAllSeries.Size = new System.Drawing.Size(48, 24);
            this.bttnAllSeries.TabIndex = 1;
            this.bttnAllSeries.Text = "All";
            this.bttnAllSeries.Click += new System.EventHandler(this.OnSelectAllSeries);
            // 
            // chlistSeries
            // 
            this.chlistSeries.IntegralHeight = false;
            this.chlistSeries.Location = new System.Drawing.Point(8, 24);
            this.chlistSeries.Name = "chlistSeries";
            this.chlistSeries.Size = new System.Drawing.Size(184, 269);
            this.chlistSeries.TabIndex = 0;
            this.chlistSeries.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.OnItemCheck);
            // 
            // bttnNoSeries
            // 
            this.bttnNoSeries.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bttnNoSeries.Location = new System.Drawing.Point(144, 299);
            this.bttnNoSeries.Name = "bttnNoSeries";
            this.bttnNoSeries.Size = new System.Drawing.Size(48, 24);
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
            this.groupBox2.Size = new System.Drawing.Size(253, 96);
            this.groupBox2.TabIndex = 4;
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
            this.radTabSeparated.TabIndex = 1;
            this.radTabSeparated.Text = "Tab separated";
            // 
            // radXML
            // 
            this.radXML.Location = new System.Drawing.Point(16, 72);
            this.radXML.Name = "radXML";
            this.radXML.Size = new System.Drawing.Size(152, 16);
            this.radXML.TabIndex = 2;
            this.radXML.Text = "XML";
            this.radXML.Visible = false;
            // 
            // bttnOK
            // 
            this.bttnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bttnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bttnOK.Location = new System.Drawing.Point(309, 379);
            this.bttnOK.Name = "bttnOK";
            this.bttnOK.Size = new System.Drawing.Size(75, 24);
            this.bttnOK.TabIndex = 7;
            this.bttnOK.Text = "OK";
            this.bttnOK.Click += new System.EventHandler(this.OnOK);
            // 
            // bttnCancel
            // 
            this.bttnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bttnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bttnCancel.Location = new System.Drawing.Point(394, 379);
            this.bttnCancel.Name = "bttnCancel";
            this.bttnCancel.Size = new System.Drawing.Size(75, 24);
            this.bttnCancel.TabIndex = 8;
            this.bttnCancel.Text = "Cancel";
            // 
            // sfnBrowse
            // 
            this.sfnBrowse.DefaultExt = "txt";
            this.sfnBrowse.Filter = "Text files|*.txt;*.csv|CSV files|*.csv|XML files|*.xml|All files|*.*";
            this.sfnBrowse.RestoreDirectory = true;
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox3.Controls.Add(this.txtSubsampleDetail);
            this.groupBox3.Controls.Add(this.numPoints);
            this.groupBox3.Controls.Add(this.radSteps);
            this.groupBox3.Controls.Add(this.dtxtFrom);
            this.groupBox3.Controls.Add(this.lblFrom);
            this.groupBox3.Controls.Add(this.radAllData);
            this.groupBox3.Controls.Add(this.radBezierControlPoints);
            this.groupBox3.Controls.Add(this.radSubsample);
            this.groupBox3.Controls.Add(this.lblTo);
            this.groupBox3.Controls.Add(this.dtxtTo);
            this.groupBox3.Controls.Add(this.dtxtStepSize);
            this.groupBox3.Controls.Add(this.radPoints);
            this.groupBox3.Location = new System.Drawing.Point(216, 144);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(253, 227);
            this.groupBox3.TabIndex = 5;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Curve Export Options";
            // 
            // txtSubsampleDetail
            // 
            this.txtSubsampleDetail.Location = new System.Drawing.Point(67, 152);
            this.txtSubsampleDetail.Multiline = true;
            this.txtSubsampleDetail.Name = "txtSubsampleDetail";
            this.txtSubsampleDetail.ReadOnly = true;
            this.txtSubsampleDetail.Size = new System.Drawing.Size(173, 40);
            this.txtSubsampleDetail.TabIndex = 11;
            // 
            // numPoints
            // 
            this.numPoints.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numPoints.Location = new System.Drawing.Point(181, 99);
            this.numPoints.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numPoints.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.numPoints.Name = "numPoints";
            this.numPoints.Size = new System.Drawing.Size(59, 20);
            this.numPoints.TabIndex = 10;
            this.numPoints.ThousandsSeparator = true;
            this.numPoints.Value = new decimal(new int[] {
            101,
            0,
            0,
            0});
            this.numPoints.ValueChanged += new System.EventHandler(this.numPoints_ValueChanged);
            // 
            // radSteps
            // 
            this.radSteps.AutoCheck = false;
            this.radSteps.Checked = true;
            this.radSteps.Location = new System.Drawing.Point(67, 121);
            this.radSteps.Name = "radSteps";
            this.radSteps.Size = new System.Drawing.Size(72, 24);
            this.radSteps.TabIndex = 8;
            this.radSteps.Text = "Step size:";
            this.radSteps.Click += new System.EventHandler(this.radSteps_Click);
            // 
            // dtxtFrom
            // 
            this.dtxtFrom.Location = new System.Drawing.Point(96, 73);
            this.dtxtFrom.Name = "dtxtFrom";
            this.dtxtFrom.Size = new System.Drawing.Size(59, 20);
            this.dtxtFrom.TabIndex = 3;
            this.dtxtFrom.Text = "0";
            this.dtxtFrom.Value = textDouble1;
            this.dtxtFrom.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidateRange);
            // 
            // lblFrom
            // 
            this.lblFrom.AutoSize = true;
            this.lblFrom.Location = new System.Drawing.Point(34, 76);
            this.lblFrom.Name = "lblFrom";
            this.lblFrom.Size = new System.Drawing.Size(58, 13);
            this.lblFrom.TabIndex = 2;
            this.lblFrom.Text = "Range: X=";
            this.lblFrom.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // radAllData
            // 
            this.radAllData.Checked = true;
            this.radAllData.Location = new System.Drawing.Point(16, 24);
            this.radAllData.Name = "radAllData";
            this.radAllData.Size = new System.Drawing.Size(104, 24);
            this.radAllData.TabIndex = 0;
            this.radAllData.TabStop = true;
            this.radAllData.Text = "Flattened curve";
            this.radAllData.Click += new System.EventHandler(this.radAllData_Clicked);
            // 
            // radBezierControlPoints
            // 
            this.radBezierControlPoints.AutoSize = true;
            this.radBezierControlPoints.Location = new System.Drawing.Point(16, 198);
            this.radBezierControlPoints.Name = "radBezierControlPoints";
            this.radBezierControlPoints.Size = new System.Drawing.Size(120, 17);
            this.radBezierControlPoints.TabIndex = 1;
            this.radBezierControlPoints.Text = "Bezier control points";
            this.radBezierControlPoints.Click += new System.EventHandler(this.radSubsampleData_Clicked);
            // 
            // radSubsample
            // 
            this.radSubsample.Location = new System.Drawing.Point(16, 47);
            this.radSubsample.Name = "radSubsample";
            this.radSubsample.Size = new System.Drawing.Size(104, 24);
            this.radSubsample.TabIndex = 1;
            this.radSubsample.Text = "Subsample";
            this.radSubsample.Click += new System.EventHandler(this.radSubsampleData_Clicked);
            // 
            // lblTo
            // 
            this.lblTo.Location = new System.Drawing.Point(158, 76);
            this.lblTo.Name = "lblTo";
            this.lblTo.Size = new System.Drawing.Size(16, 16);
            this.lblTo.TabIndex = 4;
            this.lblTo.Text = "to";
            // 
            // dtxtTo
            // 
            this.dtxtTo.Location = new System.Drawing.Point(181, 73);
            this.dtxtTo.Name = "dtxtTo";
            this.dtxtTo.Size = new System.Drawing.Size(59, 20);
            this.dtxtTo.TabIndex = 5;
            this.dtxtTo.Text = "0";
            this.dtxtTo.Value = textDouble2;
            this.dtxtTo.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidateRange);
            // 
            // dtxtStepSize
            // 
            this.dtxtStepSize.Location = new System.Drawing.Point(181, 124);
            this.dtxtStepSize.Name = "dtxtStepSize";
            this.dtxtStepSize.Size = new System.Drawing.Size(59, 20);
            this.dtxtStepSize.TabIndex = 7;
            this.dtxtStepSize.Text = "0";
            this.dtxtStepSize.Value = textDouble3;
            this.dtxtStepSize.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidateStepPoint);
            // 
            // radPoints
            // 
            this.radPoints.AutoCheck = false;
            this.radPoints.AutoSize = true;
            this.radPoints.Location = new System.Drawing.Point(67, 99);
            this.radPoints.Name = "radPoints";
            this.radPoints.Size = new System.Drawing.Size(108, 17);
            this.radPoints.TabIndex = 9;
            this.radPoints.Text = "Number of points:";
            this.radPoints.Click += new System.EventHandler(this.radPoints_Clicked);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // bttnHelp
            // 
            this.bttnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bttnHelp.Location = new System.Drawing.Point(8, 379);
            this.bttnHelp.Name = "bttnHelp";
            this.bttnHelp.Size = new System.Drawing.Size(75, 24);
            this.bttnHelp.TabIndex = 6;
            this.bttnHelp.Text = "Help";
            this.bttnHelp.Click += new System.EventHandler(this.OnHelp);
            // 
            // process1
            // 
            this.process1.StartInfo.Domain = "";
            this.process1.StartInfo.LoadUserProfile = false;
            this.process1.StartInfo.Password = null;
            this.process1.StartInfo.StandardErrorEncoding = null;
            this.process1.StartInfo.StandardOutputEncoding = null;
            this.process1.StartInfo.UserName = "";
            this.process1.SynchronizingObject = this;
            // 
            // epWarnLow
            // 
            this.epWarnLow.ContainerControl = this;
            this.epWarnLow.Icon = ((System.Drawing.Icon)(resources.GetObject("epWarnLow.Icon")));
            // 
            // epWarnHigh
            // 
            this.epWarnHigh.ContainerControl = this;
            this.epWarnHigh.Icon = ((System.Drawing.Icon)(resources.GetObject("epWarnHigh.Icon")));
            // 
            // DlgExportData
            // 
            this.AcceptButton = this.bttnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.bttnCancel;
            this.ClientSize = new System.Drawing.Size(480, 415);
            this.ControlBox = false;
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.bttnOK);
            this.Controls.Add(this.bttnCancel);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.bttnBrowse);
            this.Controls.Add(this.txtFilename);
            this.Controls.Add(this.lblFilename);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.bttnHelp);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgExportData";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Export Data";
            this.Activated += new System.EventHandler(this.OnFormActivated);
            this.Shown += new System.EventHandler(this.OnFormActivated);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numPoints)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.epWarnLow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.epWarnHigh)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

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
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.RadioButton radAllData;
        private System.Windows.Forms.RadioButton radSubsample;
        private System.Windows.Forms.RadioButton radSteps;
        private System.Windows.Forms.RadioButton radPoints;
        private System.Windows.Forms.Label lblFrom;
        private System.Windows.Forms.Label lblTo;
        private MeldeNex.Form.EditControls.DoubleBox dtxtFrom;
        private MeldeNex.Form.EditControls.DoubleBox dtxtTo;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.Button bttnHelp;
        private System.Windows.Forms.RadioButton radBezierControlPoints;
        private MeldeNex.Form.EditControls.DoubleBox dtxtStepSize;
        private System.Windows.Forms.NumericUpDown numPoints;
        private System.Diagnostics.Process process1;
        private System.Windows.Forms.TextBox txtSubsampleDetail;
    }
}
