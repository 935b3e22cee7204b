/*
 * A fixed dialog that shows the program's assembly version and the registered user. It also lets
 * the user enter registration codes or clear the registration through RegistrationManager.
 * UpdateControls fills the labels, and it runs once when the form loads and again after each
 * registration prompt.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MeldeNex;
using MeldeNex.Registration;

namespace Obvolin
{
	public class About : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox picBanner;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button bttnClose;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Button bttnRegister;
		private System.Windows.Forms.Label lblUser;
		private System.Windows.Forms.Label lblThankyou;
		private System.Windows.Forms.Button bttnClearRegistration;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public About()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(About));
			this.picBanner = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.lblUser = new System.Windows.Forms.Label();
			this.bttnClose = new System.Windows.Forms.Button();
			this.bttnRegister = new System.Windows.Forms.Button();
			this.lblThankyou = new System.Windows.Forms.Label();
			this.bttnClearRegistration = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// picBanner
			// 
			this.picBanner.Image = ((System.Drawing.Image)(resources.GetObject("picBanner.Image")));
			this.picBanner.Location = new System.Drawing.Point(0, 0);
			this.picBanner.Name = "picBanner";
			this.picBanner.Size = new System.Drawing.Size(450, 117);
			this.picBanner.TabIndex = 0;
			this.picBanner.TabStop = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 136);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(264, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "© Fernwick Labs 2006. All rights reserved";
			// 
			// lblVersion
			// 
			this.lblVersion.Location = new System.Drawing.Point(16, 152);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(264, 16);
			this.lblVersion.TabIndex = 2;
			this.lblVersion.Text = "Version ";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 176);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(368, 16);
			this.label3.TabIndex = 2;
			this.label3.Text = "This copy of Obvolin is licensed to: ";
			// 
			// lblUser
			// 
			this.lblUser.Location = new System.Drawing.Point(56, 192);
			this.lblUser.Name = "lblUser";
			this.lblUser.Size = new System.Drawing.Size(368, 16);
			this.lblUser.TabIndex = 2;
			this.lblUser.Text = "Unregistered";
			// 
			// bttnClose
			// 
			this.bttnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bttnClose.Location = new System.Drawing.Point(368, 240);
			this.bttnClose.Name = "bttnClose";
			this.bttnClose.TabIndex = 3;
			this.bttnClose.Text = "Close";
			// 
			// bttnRegister
			// 
			this.bttnRegister.Location = new System.Drawing.Point(200, 240);
			this.bttnRegister.Name = "bttnRegister";
			this.bttnRegister.Size = new System.Drawing.Size(152, 23);
			this.bttnRegister.TabIndex = 3;
			this.bttnRegister.Text = "Enter Registration Codes...";
			this.bttnRegister.Click += new System.EventHandler(this.OnRegister);
			// 
			// lblThankyou
			// 
			this.lblThankyou.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(192)));
			this.lblThankyou.Location = new System.Drawing.Point(32, 216);
			this.lblThankyou.Name = "lblThankyou";
			this.lblThankyou.Size = new System.Drawing.Size(368, 16);
			this.lblThankyou.TabIndex = 2;
			this.lblThankyou.Text = "Thank you for registering Obvolin";
			this.lblThankyou.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblThankyou.Visible = false;
			// 
			// bttnClearRegistration
			// 
			this.bttnClearRegistration.Location = new System.Drawing.Point(8, 240);
			this.bttnClearRegistration.Name = "bttnClearRegistration";
			this.bttnClearRegistration.Size = new System.Drawing.Size(112, 23);
			this.bttnClearRegistration.TabIndex = 3;
			this.bttnClearRegistration.Text = "Clear Registration";
			this.bttnClearRegistration.Click += new System.EventHandler(this.OnClearRegistration);
			// 
			// About
			// 
			this.AcceptButton = this.bttnClose;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.bttnClose;
			this.ClientSize = new System.Drawing.Size(450, 272);
			this.ControlBox = false;
			this.Controls.Add(this.bttnClose);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.picBanner);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.lblUser);
			this.Controls.Add(this.bttnRegister);
			this.Controls.Add(this.lblThankyou);
			this.Controls.Add(this.bttnClearRegistration);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MinimizeBox = false;
			this.Name = "About";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "About Obvolin";
			this.Load += new System.EventHandler(this.OnFormLoad);
			this.ResumeLayout(false);

		}
		#endregion

		private void OnFormLoad(object sender, System.EventArgs e)
		{
			UpdateControls();
		}

		private void OnRegister(object sender, System.EventArgs e)
		{
			// The thank-you label appears only when the prompt returns true, but UpdateControls
			// runs either way so any newly registered name is shown.
			if (RegistrationManager.PromptForRegistration(11))
			{
				this.lblThankyou.Visible=true;
			}
			UpdateControls();
		}

		private void UpdateControls()
		{
			string	strVersion = typeof(About).Assembly.GetName().Version.ToString();
			this.lblVersion.Text=string.Format("Version {0}", strVersion);

			string	strRegisteredUser = RegistrationManager.GetRegisteredUser(Application.UserAppDataRegistry);

			// An empty result leaves lblUser as it was, which is the designer text "Unregistered"
			// unless an earlier call set a name.
			if (strRegisteredUser != string.Empty)
			{
				lblUser.Text=strRegisteredUser;
			}
		}

		private void OnClearRegistration(object sender, System.EventArgs e)
		{
			RegistrationManager.ClearRegistration(this);
			// The owner, if any, is invalidated so it repaints after the registration is cleared;
			// the dialog itself is not refreshed here.
			if (this.Owner != null)
			{
				this.Owner.Invalidate();
			}
		}
	}
}
