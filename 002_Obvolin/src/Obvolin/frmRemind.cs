/*
 * Decides whether the program runs silently or shows a trial reminder, and drives that reminder
 * dialog. do_ decodes the static string for_ in 6-bit groups into a running checksum. If the check
 * fails, it turns the static tick value while_ into days left and builds the form with that
 * number. The constructor maps days left to one of four full-size picture panels and to a query
 * string for the website button. Registering from the dialog shows the thank-you panel, lets
 * Continue return OK and invokes the e callback.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using MeldeNex.Registration;
using MeldeNex.Editor.Helpers;

namespace Obvolin
{
	/// <summary>
	/// Called back after the user registers from the reminder.
	/// </summary>
	internal delegate void e();

	/// <summary>
	/// Trial reminder and registration prompt.
	/// </summary>
	public class frmRemind : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pbFirst;
		private System.Windows.Forms.Button bttnContinue;
		private System.Windows.Forms.Button bttnWebsite;
		private System.Windows.Forms.PictureBox pbEnding;
		private System.Windows.Forms.PictureBox pbExpired;
		private System.Windows.Forms.PictureBox pbTrial;
		private System.Windows.Forms.Label lblCountdown;
		private System.ComponentModel.Container components = null;
		private Button bttnEnterLicense;
		private PictureBox pbThankyou;
		private string m_strUriParam;
		private int m_nRemain;
		private e m_e;

		/// <summary>
		/// n is days left: 30 or more shows pbFirst, 10 to 29 shows pbTrial, 1 to 9 shows pbEnding
		/// plus the countdown label, and 0 or less shows pbExpired; each range also sets its own
		/// query string.
		/// </summary>
		internal frmRemind(int n, e e)
		{
			InitializeComponent();

			m_nRemain = n;
			m_e = e;
			pbThankyou.Visible = false;
			pbFirst.Visible = n >= 30;
			pbTrial.Visible = n < 30 && !(n < 10);
			
			if (n > 0 && n < 10)
			{
				if (n == 1)
				{
					lblCountdown.Text = string.Format("The trial period finishes today.", n);
				}
				else
					lblCountdown.Text = string.Format("The trial period will end in {0} days.", n);

				pbEnding.Visible = true;
				lblCountdown.Visible = true;
				m_strUriParam = string.Format("?te={0}", n);
			}
			else
			{
				pbEnding.Visible = false;
				lblCountdown.Visible = false;
			}

			// With no days left the first button reads Cancel, and bttnContinue_Click then returns
			// Cancel.
			if (n <= 0)
			{
				pbExpired.Visible = true;
				bttnContinue.Text = "Cancel";
				m_strUriParam = "?tx=0";
			}
			else
			{
				pbExpired.Visible = false;
			}

			if (n >= 30)
			{
				m_strUriParam = string.Format("?tz={0}", n);
			}

			if (n < 30 && n >= 10)
			{
				m_strUriParam = string.Format("?tt={0}", n);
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmRemind));
			this.bttnContinue = new System.Windows.Forms.Button();
			this.bttnWebsite = new System.Windows.Forms.Button();
			this.pbFirst = new System.Windows.Forms.PictureBox();
			this.pbEnding = new System.Windows.Forms.PictureBox();
			this.pbExpired = new System.Windows.Forms.PictureBox();
			this.pbTrial = new System.Windows.Forms.PictureBox();
			this.lblCountdown = new System.Windows.Forms.Label();
			this.bttnEnterLicense = new System.Windows.Forms.Button();
			this.pbThankyou = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// bttnContinue
			// 
			this.bttnContinue.Location = new System.Drawing.Point(72, 320);
			this.bttnContinue.Name = "bttnContinue";
			this.bttnContinue.Size = new System.Drawing.Size(96, 23);
			this.bttnContinue.TabIndex = 0;
			this.bttnContinue.Text = "Continue Trial";
			this.bttnContinue.Click += new System.EventHandler(this.bttnContinue_Click);
			// 
			// bttnWebsite
			// 
			this.bttnWebsite.Location = new System.Drawing.Point(176, 320);
			this.bttnWebsite.Name = "bttnWebsite";
			this.bttnWebsite.Size = new System.Drawing.Size(96, 23);
			this.bttnWebsite.TabIndex = 0;
			this.bttnWebsite.Text = "Visit Website";
			this.bttnWebsite.Click += new System.EventHandler(this.bttnWebsite_Click);
			// 
			// pbFirst
			// 
			this.pbFirst.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pbFirst.Image = ((System.Drawing.Image)(resources.GetObject("pbFirst.Image")));
			this.pbFirst.Location = new System.Drawing.Point(0, 0);
			this.pbFirst.Name = "pbFirst";
			this.pbFirst.Size = new System.Drawing.Size(503, 367);
			this.pbFirst.TabIndex = 2;
			this.pbFirst.TabStop = false;
			// 
			// pbEnding
			// 
			this.pbEnding.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pbEnding.Image = ((System.Drawing.Image)(resources.GetObject("pbEnding.Image")));
			this.pbEnding.Location = new System.Drawing.Point(0, 0);
			this.pbEnding.Name = "pbEnding";
			this.pbEnding.Size = new System.Drawing.Size(503, 367);
			this.pbEnding.TabIndex = 3;
			this.pbEnding.TabStop = false;
			// 
			// pbExpired
			// 
			this.pbExpired.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pbExpired.Image = ((System.Drawing.Image)(resources.GetObject("pbExpired.Image")));
			this.pbExpired.Location = new System.Drawing.Point(0, 0);
			this.pbExpired.Name = "pbExpired";
			this.pbExpired.Size = new System.Drawing.Size(503, 367);
			this.pbExpired.TabIndex = 3;
			this.pbExpired.TabStop = false;
			// 
			// pbTrial
			// 
			this.pbTrial.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pbTrial.Image = ((System.Drawing.Image)(resources.GetObject("pbTrial.Image")));
			this.pbTrial.Location = new System.Drawing.Point(0, 0);
			this.pbTrial.Name = "pbTrial";
			this.pbTrial.Size = new System.Drawing.Size(503, 367);
			this.pbTrial.TabIndex = 3;
			this.pbTrial.TabStop = false;
			// 
			// lblCountdown
			// 
			this.lblCountdown.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(102)))));
			this.lblCountdown.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblCountdown.ForeColor = System.Drawing.Color.White;
			this.lblCountdown.Location = new System.Drawing.Point(88, 156);
			this.lblCountdown.Name = "lblCountdown";
			this.lblCountdown.Size = new System.Drawing.Size(264, 32);
			this.lblCountdown.TabIndex = 4;
			this.lblCountdown.Text = "The trial period will end in 99 days.";
			this.lblCountdown.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// bttnEnterLicense
			// 
			this.bttnEnterLicense.Location = new System.Drawing.Point(280, 320);
			this.bttnEnterLicense.Name = "bttnEnterLicense";
			this.bttnEnterLicense.Size = new System.Drawing.Size(96, 23);
			this.bttnEnterLicense.TabIndex = 0;
			this.bttnEnterLicense.Text = "Enter License";
			this.bttnEnterLicense.Click += new System.EventHandler(this.bttnEnterLicense_Click);
			// 
			// pbThankyou
			// 
			this.pbThankyou.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pbThankyou.Image = ((System.Drawing.Image)(resources.GetObject("pbThankyou.Image")));
			this.pbThankyou.Location = new System.Drawing.Point(0, 0);
			this.pbThankyou.Name = "pbThankyou";
			this.pbThankyou.Size = new System.Drawing.Size(503, 367);
			this.pbThankyou.TabIndex = 5;
			this.pbThankyou.TabStop = false;
			// 
			// frmRemind
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(503, 367);
			this.ControlBox = false;
			this.Controls.Add(this.bttnEnterLicense);
			this.Controls.Add(this.lblCountdown);
			this.Controls.Add(this.bttnContinue);
			this.Controls.Add(this.bttnWebsite);
			this.Controls.Add(this.pbEnding);
			this.Controls.Add(this.pbFirst);
			this.Controls.Add(this.pbExpired);
			this.Controls.Add(this.pbTrial);
			this.Controls.Add(this.pbThankyou);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "frmRemind";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Please Register Obvolin";
			this.ResumeLayout(false);

		}
		#endregion

		private void bttnWebsite_Click(object sender, EventArgs e)
		{
			MeldeNex.Shell.WebBrowser.ShowUrl(new Uri("http://www.vendor.example/Products/Obvolin/Trial.php" + m_strUriParam));
		}

		private void bttnContinue_Click(object sender, EventArgs e)
		{
			// OK only while days remain; after a registration m_nRemain is 99, so this returns OK.
			DialogResult = m_nRemain > 0 ? DialogResult.OK : DialogResult.Cancel;
			Close();
		}

		internal static DialogResult do_(IWin32Window wndParent, e e, bool bStartup)
		{
			long time_now;
			int t;
			bool match = false;
			if (frmRemind.m_auDecoder == null)
				frmRemind.m_auDecoder = RV.BuildDecoder();
			
			char c1, c2, c3, c4;
			uint item32;
			int key = 11;
			var l = for_ == null ? 0 : for_.Length;
			int n = l * 6;
			// n is the decoded byte count, rounded up: 10 characters give 60 bits, so n is 8.
			n = n / 8 + (n % 8 == 0 ? 0 : 1);
			int start = 0;
			int write = 0;
			time_now = DateTime.Now.Ticks;
			do
			{
				// Positions past the end, and characters outside the decoder table, read as '\0',
				// so short input is padded with table entry 0.
				c1 = start < l && for_[start] < m_auDecoder.Length ? for_[start] : '\0'; 
				start++; 
				c2 = start < l && for_[start] < m_auDecoder.Length ? for_[start] : '\0'; 
				start++;
				c3 = start < l && for_[start] < m_auDecoder.Length ? for_[start] : '\0'; 
				start++;
				c4 = start < l && for_[start] < m_auDecoder.Length ? for_[start] : '\0'; 
				start++;
				
				// Each group of four characters yields three bytes; every byte before the last is
				// added to key when its index is even and subtracted when it is odd.
				item32 = (m_auDecoder[c1] << 18) + (m_auDecoder[c2] << 12) + (m_auDecoder[c3] << 6) + m_auDecoder[c4];
				// Decode the next 3 bytes
				if (write < n - 1)
					key += (int)((item32 >> 16) & 255) * (1 - (write & 1) * 2);
				else
				{
					// The check runs only when the last byte starts a group, or when nothing was
					// decoded; any other length leaves the loop and returns Cancel.
					if (write == n - 1 || n == 0)
					{
						// Days left is 31 minus whole days since while_: 5 days elapsed gives 26,
						// which shows pbTrial only when bStartup is set.
						t = (int)(31L - (time_now - while_) / TimeSpan.TicksPerDay);

						match = ((key & 63) == (n > 0 ? ((item32 >> 18) & 63) : 0));

						if (match)
							return DialogResult.OK;  // "it's registered"

						// A failed check on a non-empty string, or a clock earlier than while_,
						// shows the expired screen.
						if (t < 0 || time_now < while_ || n > 0) // unregistered, fudged or out-of-date data
						{
							return new frmRemind(-1, e).ShowDialog(wndParent);
						}
						else if (bStartup || t < 10)
						{
							return new frmRemind(t, e).ShowDialog(wndParent);
						}
						else
							return DialogResult.OK;
					}
				}

				write++;

				if (write < n)
					key += (int)((item32 >> 8) & 255) * (1 - (write & 1) * 2);
				write++;

				if (write < n)
					key += (int)(item32 & 255) * (1 - (write & 1) * 2);
				write++;

			} while (start < l && write < n);
			return DialogResult.Cancel;
		}

		static uint[] m_auDecoder = null;

		private void bttnEnterLicense_Click(object sender, EventArgs e)
		{
			// On success the dialog switches to the thank-you panel and hides the other choices.
			if (RegistrationManager.PromptForRegistration(11))
			{
				pbEnding.Visible = false;
				pbExpired.Visible = false;
				pbFirst.Visible = false;
				pbTrial.Visible = false;
				lblCountdown.Visible = false;
				bttnContinue.Text = "Continue";
				bttnEnterLicense.Visible = false;
				bttnWebsite.Visible = false;
				m_nRemain = 99;
				pbThankyou.Visible = true;
				// m_e may be null, and then no callback runs.
				if (m_e != null)
					m_e();
			}
		}

		internal static string for_;
		internal static long while_;
	}
}
