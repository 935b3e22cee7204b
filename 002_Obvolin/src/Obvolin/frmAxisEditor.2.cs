/*
 * Dialog that lets the user edit an axis's label, minimum, maximum, scale and colour. The
 * constructor copies the given AxisProperties into the controls, and the values are written back
 * only when OK is clicked. Every edit calls UpdateControls, which enables OK only while the input
 * is usable, including positive bounds for logarithmic scales. The two bound boxes also check
 * their text on validation and show an error icon when it cannot be parsed.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obvolin {
  /// <summary>
  /// Dialog for editing the label, range, scale and colour of an axis.
  /// </summary>
  public class frmAxisEditor : System.Windows.Forms.Form {
    private System.Windows.Forms.Label lblLabel;
    private System.Windows.Forms.TextBox txtLabel;
    private System.Windows.Forms.GroupBox grpScale;
    private System.Windows.Forms.RadioButton radLinear;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.RadioButton radLog10;
    private System.Windows.Forms.RadioButton radLogE;
    private ColorButton.ColorButton bttnAxisColor;
    private System.Windows.Forms.Button bttnCancel;
    private System.Windows.Forms.Button bttnOK;
    private System.Windows.Forms.ErrorProvider errInvalidValues;
    private MeldeNex.Form.EditControls.DoubleBox dtxtMinimum;
    private MeldeNex.Form.EditControls.DoubleBox dtxtMaximum;

    private AxisProperties m_apEditing;

    public AxisProperties AxisProperties {
      get {
        return m_apEditing;
      }
    }

    private System.ComponentModel.Container components = null;

    private bool m_bInitialisationComplete =false;

    public frmAxisEditor(AxisProperties apEdit,
                 string strAxisDescription,
                 bool bNew) {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      // Customise the form
      string strAction =(bNew? "New ": "Edit ");
      // Title reads, for example, "New " plus the description when bNew is true, otherwise "Edit "
      // plus it.
      Text = strAction +strAxisDescription;

      // Initialise the form's data
      m_apEditing =apEdit;
      // Setting these controls fires their change handlers; the initialisation flag is still
      // false, so UpdateControls returns early until every control holds its value.
      txtLabel.Text =m_apEditing.Label;
      dtxtMinimum.Value =m_apEditing.MinValue;
      dtxtMaximum.Value =m_apEditing.MaxValue;
      // If Scale matches none of the three options, no button is checked and OnOk leaves Scale as
      // it was.
      radLinear.Checked =(m_apEditing.Scale==AxisProperties.EScale.Linear);
      radLog10.Checked =(m_apEditing.Scale==AxisProperties.EScale.Log10);
      radLogE.Checked =(m_apEditing.Scale==AxisProperties.EScale.LogE);
      bttnAxisColor.Color =m_apEditing.Color;

      m_bInitialisationComplete =true;

      // Run once after loading so the OK button reflects the values just filled in.
      UpdateControls();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing ) {
      if( disposing ) {
        if(components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.lblLabel = new System.Windows.Forms.Label();
      this.txtLabel = new System.Windows.Forms.TextBox();
      this.grpScale = new System.Windows.Forms.GroupBox();
      this.radLinear = new System.Windows.Forms.RadioButton();
      this.radLog10 = new System.Windows.Forms.RadioButton();
      this.radLogE = new System.Windows.Forms.RadioButton();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.bttnAxisColor = new ColorButton.ColorButton();
      this.bttnCancel = new System.Windows.Forms.Button();
      this.bttnOK = new System.Windows.Forms.Button();
      this.errInvalidValues = new System.Windows.Forms.ErrorProvider();
      this.dtxtMinimum = new MeldeNex.Form.EditControls.DoubleBox();
      this.dtxtMaximum = new MeldeNex.Form.EditControls.DoubleBox();
      this.grpScale.SuspendLayout();
      this.SuspendLayout();
      // 
      // lblLabel
      // 
      this.lblLabel.Location = new System.Drawing.Point(8, 8);
      this.lblLabel.Name = "lblLabel";
      this.lblLabel.Size = new System.Drawing.Size(40, 20);
      this.lblLabel.TabIndex = 0;
      this.lblLabel.Text = "Label:";
      this.lblLabel.TextAlign = ((System.Drawing.ContentAlignment)(System.Drawing.ContentAlignment.MiddleLeft));
      // 
      // txtLabel
      // 
      this.txtLabel.Location = new System.Drawing.Point(64, 8);
      this.txtLabel.Name = "txtLabel";
      this.txtLabel.Size = new System.Drawing.Size(192, 20);
      this.txtLabel.TabIndex = 1;
      this.txtLabel.Text = "";
      this.txtLabel.TextChanged += new System.EventHandler(this.OnLabelChanged);
      // 
      // grpScale
      // 
      this.grpScale.Controls.Add(this.radLinear);
      this.grpScale.Controls.Add(this.radLog10);
      this.grpScale.Controls.Add(this.radLogE);
      this.grpScale.Location = new System.Drawing.Point(8, 88);
      this.grpScale.Name = "grpScale";
      this.grpScale.Size = new System.Drawing.Size(248, 48);
      this.grpScale.TabIndex = 2;
      this.grpScale.TabStop = false;
      this.grpScale.Text = "Scale";
      // 
      // radLinear
      // 
      this.radLinear.Location = new System.Drawing.Point(8, 16);
      this.radLinear.Name = "radLinear";
      this.radLinear.Size = new System.Drawing.Size(56, 24);
      this.radLinear.TabIndex = 2;
      this.radLinear.Text = "Linear";
      this.radLinear.CheckedChanged += new System.EventHandler(this.OnScaleChanged);
      // 
      // radLog10
      // 
      this.radLog10.Location = new System.Drawing.Point(72, 16);
      this.radLog10.Name = "radLog10";
      this.radLog10.Size = new System.Drawing.Size(64, 24);
      this.radLog10.TabIndex = 2;
      this.radLog10.Text = "Log 10";
      // 
      // radLogE
      // 
      this.radLogE.Location = new System.Drawing.Point(144, 16);
      this.radLogE.Name = "radLogE";
      this.radLogE.Size = new System.Drawing.Size(56, 24);
      this.radLogE.TabIndex = 2;
      this.radLogE.Text = "Log e";
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(8, 32);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(56, 20);
      this.label1.TabIndex = 0;
      this.label1.Text = "Minimum:";
      this.label1.TextAlign = ((System.Drawing.ContentAlignment)(System.Drawing.ContentAlignment.MiddleLeft));
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(8, 56);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(56, 20);
      this.label2.TabIndex = 0;
      this.label2.Text = "Maximum:";
      this.label2.TextAlign = ((System.Drawing.ContentAlignment)(System.Drawing.ContentAlignment.MiddleLeft));
      // 
      // bttnAxisColor
      // 
      this.bttnAxisColor.Automatic = "";
      this.bttnAxisColor.Color = System.Drawing.Color.Transparent;
      this.bttnAxisColor.Location = new System.Drawing.Point(264, 8);
      this.bttnAxisColor.MoreColors = "More Colors...";
      this.bttnAxisColor.Name = "bttnAxisColor";
      this.bttnAxisColor.Size = new System.Drawing.Size(45, 20);
      this.bttnAxisColor.TabIndex = 3;
      // 
      // bttnCancel
      // 
      this.bttnCancel.CausesValidation = false;
      this.bttnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.bttnCancel.Location = new System.Drawing.Point(240, 144);
      this.bttnCancel.Name = "bttnCancel";
      this.bttnCancel.TabIndex = 4;
      this.bttnCancel.Text = "Cancel";
      // 
      // bttnOK
      // 
      this.bttnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.bttnOK.Location = new System.Drawing.Point(160, 144);
      this.bttnOK.Name = "bttnOK";
      this.bttnOK.TabIndex = 5;
      this.bttnOK.Text = "OK";
      this.bttnOK.Click += new System.EventHandler(this.OnOk);
      // 
      // errInvalidValues
      // 
      this.errInvalidValues.ContainerControl = this;
      // 
      // dtxtMinimum
      // 
      this.dtxtMinimum.Location = new System.Drawing.Point(64, 32);
      this.dtxtMinimum.Name = "dtxtMinimum";
      this.dtxtMinimum.Size = new System.Drawing.Size(192, 20);
      this.dtxtMinimum.TabIndex = 1;
      this.dtxtMinimum.Text = "0";
      this.dtxtMinimum.Validating += new CancelEventHandler(this.OnValidateScaleValue);
      this.dtxtMinimum.TextChanged += new System.EventHandler(this.OnMinimumChanged);
      // 
      // dtxtMaximum
      // 
      this.dtxtMaximum.Location = new System.Drawing.Point(64, 56);
      this.dtxtMaximum.Name = "dtxtMaximum";
      this.dtxtMaximum.Size = new System.Drawing.Size(192, 20);
      this.dtxtMaximum.TabIndex = 1;
      this.dtxtMaximum.Text = "0";
      this.dtxtMaximum.Validating += new CancelEventHandler(this.OnValidateScaleValue);
      this.dtxtMaximum.TextChanged += new System.EventHandler(this.OnMaximumChanged);
      // 
      // frmAxisEditor
      // 
      this.AcceptButton = this.bttnOK;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.bttnCancel;
      this.ClientSize = new System.Drawing.Size(320, 174);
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
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.Name = "frmAxisEditor";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Axis Editor";
      this.grpScale.ResumeLayout(false);
      this.ResumeLayout(false);
    }
    #endregion

    private void OnValidateScaleValue(object sender, CancelEventArgs e) {
      MeldeNex.Form.EditControls.DoubleBox dbxValid =(MeldeNex.Form.EditControls.DoubleBox)sender;
      // Spaces and tabs are trimmed first, so surrounding whitespace alone never fails the parse
      // against the box's style and the current culture.
      string strText =dbxValid.Text.Trim(" \t".ToCharArray());
      // Cancelling the Validating event keeps focus in the box until the text parses; the Cancel
      // button does not cause validation, so it can still close the dialog.
      e.Cancel = !MeldeNex.Form.EditControls.TextDouble.CanParse(strText, dbxValid.Style,
                    System.Globalization.CultureInfo.CurrentCulture);
      if(e.Cancel) {
        errInvalidValues.SetError(dbxValid, MeldeNex.Form.EditControls.TextDouble.DescribeValid(dbxValid.Style, System.Globalization.CultureInfo.CurrentCulture));
      } else {
        // An empty string clears the error icon once the value is valid.
        errInvalidValues.SetError(dbxValid, "");
      }
    }

    #region Event Handlers

    private void OnOk(object sender, System.EventArgs e) {
      // The edited values reach the caller only here, when OK is clicked, through the
      // AxisProperties property.
      m_apEditing.Label =txtLabel.Text;
      m_apEditing.MinValue =dtxtMinimum.Value;
      m_apEditing.MaxValue =dtxtMaximum.Value;
      if(radLinear.Checked) m_apEditing.Scale =AxisProperties.EScale.Linear;
      if(radLog10.Checked) m_apEditing.Scale =AxisProperties.EScale.Log10;
      if(radLogE.Checked) m_apEditing.Scale =AxisProperties.EScale.LogE;
      m_apEditing.Color =bttnAxisColor.Color;
    }

    #endregion

    private void UpdateControls() {
      if(!m_bInitialisationComplete) return;

      // OK needs a non-empty label and two valid bound boxes.
      bool bOkEnable =txtLabel.TextLength>0;
      bOkEnable &=dtxtMaximum.IsValid;
      bOkEnable &=dtxtMinimum.IsValid;
      // Because of the short-circuit, bounds are read only after both boxes passed. Example:
      // minimum 0 with Log 10 leaves OK disabled, while minimum 0 with Linear allows it.
      bOkEnable =bOkEnable &&(radLinear.Checked ||
           (dtxtMinimum.Value.Value>0.0 && dtxtMaximum.Value.Value>0.0)); // Logs can't handle zeros!
      bttnOK.Enabled =bOkEnable;
    }

    private void OnLabelChanged(object sender, System.EventArgs e) {
      UpdateControls();
    }

    private void OnMinimumChanged(object sender, System.EventArgs e) {
      UpdateControls();
    }

    private void OnMaximumChanged(object sender, System.EventArgs e) {
      UpdateControls();
    }

    /// <summary>
    /// Wired only to the Linear button; switching between the two log options keeps the same rule,
    /// and any change to or from Linear changes radLinear.Checked.
    /// </summary>
    private void OnScaleChanged(object sender, System.EventArgs e) {
      UpdateControls();
    }
  }
}
