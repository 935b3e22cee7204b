/*
 * Dialog that edits an AxisProperties value. The constructor loads its label, bounds, scale and
 * colour into the controls, and OnOk writes them back when OK is clicked. Every label, bound or
 * scale change re-runs UpdateControls, which enables OK only for a usable axis. On Validating, a
 * bound box whose text will not parse keeps focus and shows an error beside it. The caller reads
 * the result through the AxisProperties property.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using MeldeNex.Form.EditControls;
using Obvolin.Tracing.Axis;

namespace Obvolin
{
    public class frmAxisEditor : System.Windows.Forms.Form
    {
        private Label lblLabel;
        private TextBox txtLabel;
        private GroupBox grpScale;
        private Label label1;
        private Label label2;
        private RadioButton radLinear;
        private ColorButton.ColorButton bttnAxisColor;
        private Button bttnCancel;
        private Button bttnOK;
        private Container components;
        private ErrorProvider errInvalidValues;
        private DoubleBox dtxtMinimum;
        private DoubleBox dtxtMaximum;
        private RadioButton radLog10;
        private RadioButton radLogE;
        private AxisProperties m_apEditing;
        /// <summary>
        /// Stays false until the constructor has filled the controls, so that change events raised
        /// by InitializeComponent and by the loading itself return early from UpdateControls.
        /// </summary>
        private bool m_bInitialisationComplete;

        public AxisProperties AxisProperties
        {
            get { return m_apEditing; }
        }

        public frmAxisEditor(AxisProperties apEdit, string strAxisDescription, bool bNew)
        {
            InitializeComponent();

            // For example, bNew true with "X axis" gives the title "New X axis".
            string strPrefix = bNew ? "New " : "Edit ";
            this.Text = strPrefix + strAxisDescription;

            m_apEditing = apEdit;
            txtLabel.Text = m_apEditing.Label;
            dtxtMinimum.Value = m_apEditing.MinValue;
            dtxtMaximum.Value = m_apEditing.MaxValue;
            radLinear.Checked = m_apEditing.Scale == AxisProperties.EScale.Linear;
            radLog10.Checked = m_apEditing.Scale == AxisProperties.EScale.Log10;
            radLogE.Checked = m_apEditing.Scale == AxisProperties.EScale.LogE;
            bttnAxisColor.Color = m_apEditing.Color;

            // This is set only once every control holds the axis values; one UpdateControls call
            // then sets the starting state of OK.
            m_bInitialisationComplete = true;
            UpdateControls();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblLabel = new Label();
            this.txtLabel = new TextBox();
            this.grpScale = new GroupBox();
            this.radLinear = new RadioButton();
            this.radLog10 = new RadioButton();
            this.radLogE = new RadioButton();
            this.label1 = new Label();
            this.label2 = new Label();
            this.bttnAxisColor = new ColorButton.ColorButton();
            this.bttnCancel = new Button();
            this.bttnOK = new Button();
            this.errInvalidValues = new ErrorProvider();
            this.dtxtMinimum = new DoubleBox();
            this.dtxtMaximum = new DoubleBox();
            this.grpScale.SuspendLayout();
            this.SuspendLayout();
            //
            // lblLabel
            //
            this.lblLabel.Location = new Point(8, 8);
            this.lblLabel.Name = "lblLabel";
            this.lblLabel.Size = new Size(40, 20);
            this.lblLabel.TabIndex = 0;
            this.lblLabel.Text = "Label:";
            this.lblLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // txtLabel
            //
            this.txtLabel.Location = new Point(64, 8);
            this.txtLabel.Name = "txtLabel";
            this.txtLabel.Size = new Size(192, 20);
            this.txtLabel.TabIndex = 1;
            this.txtLabel.Text = "";
            this.txtLabel.TextChanged += new EventHandler(this.OnLabelChanged);
            //
            // grpScale
            //
            this.grpScale.Controls.Add(this.radLinear);
            this.grpScale.Controls.Add(this.radLog10);
            this.grpScale.Controls.Add(this.radLogE);
            this.grpScale.Location = new Point(8, 88);
            this.grpScale.Name = "grpScale";
            this.grpScale.Size = new Size(248, 48);
            this.grpScale.TabIndex = 2;
            this.grpScale.TabStop = false;
            this.grpScale.Text = "Scale";
            //
            // radLinear
            //
            this.radLinear.Location = new Point(8, 16);
            this.radLinear.Name = "radLinear";
            this.radLinear.Size = new Size(56, 24);
            this.radLinear.TabIndex = 2;
            this.radLinear.Text = "Linear";
            this.radLinear.CheckedChanged += new EventHandler(this.OnScaleChanged);
            //
            // radLog10
            //
            this.radLog10.Location = new Point(72, 16);
            this.radLog10.Name = "radLog10";
            this.radLog10.Size = new Size(64, 24);
            this.radLog10.TabIndex = 2;
            this.radLog10.Text = "Log 10";
            this.radLog10.CheckedChanged += new EventHandler(this.OnScaleChanged);
            //
            // radLogE
            //
            this.radLogE.Location = new Point(144, 16);
            this.radLogE.Name = "radLogE";
            this.radLogE.Size = new Size(56, 24);
            this.radLogE.TabIndex = 2;
            this.radLogE.Text = "Log e";
            this.radLogE.CheckedChanged += new EventHandler(this.OnScaleChanged);
            //
            // label1
            //
            this.label1.Location = new Point(8, 32);
            this.label1.Name = "label1";
            this.label1.Size = new Size(56, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Minimum:";
            this.label1.TextAlign = ContentAlignment.MiddleLeft;
            //
            // label2
            //
            this.label2.Location = new Point(8, 56);
            this.label2.Name = "label2";
            this.label2.Size = new Size(56, 20);
            this.label2.TabIndex = 0;
            this.label2.Text = "Maximum:";
            this.label2.TextAlign = ContentAlignment.MiddleLeft;
            //
            // bttnAxisColor
            //
            this.bttnAxisColor.Automatic = "";
            this.bttnAxisColor.Color = Color.Transparent;
            this.bttnAxisColor.Location = new Point(264, 8);
            this.bttnAxisColor.MoreColors = "More Colors...";
            this.bttnAxisColor.Name = "bttnAxisColor";
            this.bttnAxisColor.Size = new Size(45, 20);
            this.bttnAxisColor.TabIndex = 3;
            //
            // bttnCancel
            //
            this.bttnCancel.CausesValidation = false;
            this.bttnCancel.DialogResult = DialogResult.Cancel;
            this.bttnCancel.Location = new Point(240, 144);
            this.bttnCancel.Name = "bttnCancel";
            this.bttnCancel.TabIndex = 4;
            this.bttnCancel.Text = "Cancel";
            //
            // bttnOK
            //
            this.bttnOK.DialogResult = DialogResult.OK;
            this.bttnOK.Location = new Point(160, 144);
            this.bttnOK.Name = "bttnOK";
            this.bttnOK.TabIndex = 5;
            this.bttnOK.Text = "OK";
            this.bttnOK.Click += new EventHandler(this.OnOk);
            //
            // errInvalidValues
            //
            this.errInvalidValues.ContainerControl = this;
            //
            // dtxtMinimum
            //
            this.dtxtMinimum.Location = new Point(64, 32);
            this.dtxtMinimum.Name = "dtxtMinimum";
            this.dtxtMinimum.Size = new Size(192, 20);
            this.dtxtMinimum.TabIndex = 1;
            this.dtxtMinimum.Text = "0";
            this.dtxtMinimum.Validating += new CancelEventHandler(this.OnValidateScaleValue);
            this.dtxtMinimum.TextChanged += new EventHandler(this.OnMinimumChanged);
            //
            // dtxtMaximum
            //
            this.dtxtMaximum.Location = new Point(64, 56);
            this.dtxtMaximum.Name = "dtxtMaximum";
            this.dtxtMaximum.Size = new Size(192, 20);
            this.dtxtMaximum.TabIndex = 1;
            this.dtxtMaximum.Text = "0";
            this.dtxtMaximum.Validating += new CancelEventHandler(this.OnValidateScaleValue);
            this.dtxtMaximum.TextChanged += new EventHandler(this.OnMaximumChanged);
            //
            // frmAxisEditor
            //
            this.AcceptButton = this.bttnOK;
            this.AutoScaleBaseSize = new Size(5, 13);
            this.CancelButton = this.bttnCancel;
            this.ClientSize = new Size(320, 174);
            this.ControlBox = false;
            this.Controls.Add(this.bttnOK);
            this.Controls.Add(this.bttnCancel);
            this.Controls.Add(this.bttnAxisColor);
            this.Controls.Add(this.grpScale);
            this.Controls.Add(this.txtLabel);
            this.Controls.Add(this.dtxtMinimum);
            this.Controls.Add(this.dtxtMaximum);
            this.Controls.Add(this.lblLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "frmAxisEditor";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Axis Editor";
            this.grpScale.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Spaces and tabs are trimmed before parsing. A failed parse sets e.Cancel, which keeps
        /// focus in the box, and shows TextDouble's description of valid input. A good parse clears
        /// the error. Cancel has CausesValidation false, so the dialog can still be dismissed.
        /// </summary>
        private void OnValidateScaleValue(object sender, CancelEventArgs e)
        {
            DoubleBox dbox = (DoubleBox)sender;
            string strValue = dbox.Text.Trim(" \t".ToCharArray());

            e.Cancel = !TextDouble.CanParse(strValue, dbox.Style, CultureInfo.CurrentCulture);
            if (e.Cancel)
            {
                errInvalidValues.SetError(dbox, TextDouble.DescribeValid(dbox.Style, CultureInfo.CurrentCulture));
                return;
            }
            errInvalidValues.SetError(dbox, "");
        }

        /// <summary>
        /// Scale is only assigned for a checked radio button; if none is checked it keeps its
        /// previous value.
        /// </summary>
        private void OnOk(object sender, EventArgs e)
        {
            m_apEditing.Label = txtLabel.Text;
            m_apEditing.MinValue = dtxtMinimum.Value;
            m_apEditing.MaxValue = dtxtMaximum.Value;
            if (radLinear.Checked)
            {
                m_apEditing.Scale = AxisProperties.EScale.Linear;
            }
            if (radLog10.Checked)
            {
                m_apEditing.Scale = AxisProperties.EScale.Log10;
            }
            if (radLogE.Checked)
            {
                m_apEditing.Scale = AxisProperties.EScale.LogE;
            }
            m_apEditing.Color = bttnAxisColor.Color;
        }

        /// <summary>
        /// OK needs a non-empty label, two valid bounds and, unless Linear is checked, both bounds
        /// above zero. The &amp;&amp; stops Value.Value from being read when a box is invalid. For
        /// example, minimum 0 and maximum 100 enable OK under Linear but disable it under Log 10.
        /// </summary>
        private void UpdateControls()
        {
            if (!m_bInitialisationComplete)
            {
                return;
            }

            bool bEnable = txtLabel.TextLength > 0;
            bEnable &= dtxtMaximum.IsValid;
            bEnable &= dtxtMinimum.IsValid;
            bEnable = bEnable && (radLinear.Checked || (dtxtMinimum.Value.Value > 0d && dtxtMaximum.Value.Value > 0d));
            bttnOK.Enabled = bEnable;
        }

        /// <summary>
        /// Each of the four change handlers only re-evaluates the OK button.
        /// </summary>
        private void OnLabelChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void OnMinimumChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void OnMaximumChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void OnScaleChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }
    }
}
