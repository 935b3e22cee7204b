/*
 * Collects a name and a licence code in a fixed dialog. The dialog stays open until the check in
 * OnOK succeeds or the user cancels. OK has no DialogResult of its own, so its click handler
 * decides whether the form closes. The property setters let the caller prefill both boxes, and the
 * getters read them back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MeldeNex.Editor.Helpers;

namespace MeldeNex.Registration
{
	/// <summary>
	/// Asks for the registered user's name and the licence code. OK is accepted only for a code
	/// that passes RV.IsValidCode with the product's seed; the caller stores the entry.
	/// </summary>
	public class frmRegistration : System.Windows.Forms.Form
	{
		private Label lblUserName;
		private TextBox txtUserName;
		private Label lblSerialNumber;
		private TextBox txtSerialNumber;
		private Button bttnOK;
		private Button bttnCancel;
		/// <summary>
		/// The nCode given to the constructor, passed unchanged with the entered code to every
		/// check.
		/// </summary>
		private int m_nCode;

		public frmRegistration(int nCode)
		{
			m_nCode = nCode;

			lblUserName = new Label();
			txtUserName = new TextBox();
			lblSerialNumber = new Label();
			txtSerialNumber = new TextBox();
			bttnOK = new Button();
			bttnCancel = new Button();

			lblUserName.Location = new Point(12, 15);
			lblUserName.Size = new Size(90, 16);
			lblUserName.Text = "&Name:";
			txtUserName.Location = new Point(108, 12);
			txtUserName.Size = new Size(220, 20);

			lblSerialNumber.Location = new Point(12, 45);
			lblSerialNumber.Size = new Size(90, 16);
			lblSerialNumber.Text = "&License code:";
			txtSerialNumber.Location = new Point(108, 42);
			txtSerialNumber.Size = new Size(220, 20);

			bttnOK.Location = new Point(172, 76);
			bttnOK.Size = new Size(75, 23);
			bttnOK.Text = "OK";
			bttnOK.Click += new EventHandler(OnOK);

			bttnCancel.Location = new Point(253, 76);
			bttnCancel.Size = new Size(75, 23);
			bttnCancel.Text = "Cancel";
			bttnCancel.DialogResult = DialogResult.Cancel;

			this.Text = "Enter License Code";
			this.ClientSize = new Size(340, 111);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			// Enter runs OnOK through the accept button, so keyboard submission passes the same
			// check.
			this.AcceptButton = bttnOK;
			this.CancelButton = bttnCancel;
			this.Controls.AddRange(new Control[] { lblUserName, txtUserName, lblSerialNumber, txtSerialNumber, bttnOK, bttnCancel });
		}

		public string UserName
		{
			get { return txtUserName.Text; }
			set { txtUserName.Text = value; }
		}

		public string SerialNumber
		{
			// Leading and trailing spaces are removed before the code is checked or returned;
			// UserName, by contrast, is returned untrimmed.
			get { return txtSerialNumber.Text.Trim(); }
			set { txtSerialNumber.Text = value; }
		}

		private void OnOK(object sender, EventArgs e)
		{
			if (!RV.IsValidCode(SerialNumber, m_nCode))
			{
				// On failure the dialog stays open with the entry kept, so the user can correct
				// it.
				MessageBox.Show(this, "The license code is not valid.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// Setting DialogResult closes the modal dialog with OK.
			this.DialogResult = DialogResult.OK;
		}
	}
}
