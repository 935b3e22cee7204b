/*
 * Tests the trial and registration parts: the installer recording the trial start, the reminder at
 * start and after the trial, the refusal of a made-up code, and the clearing of a stored
 * registration. AnswerDialog plays the user, answering dialogs from a timer while the code under
 * test sits in its modal loop. Keys the tests write live under HKEY_CURRENT_USER with names of
 * their own, and are removed afterwards.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Threading;
using System.Windows.Forms;
using Auto_Update;
using MeldeNex.Editor.Helpers;
using MeldeNex.Registration;
using Microsoft.Win32;
using Xunit;

namespace Obvolin.Tests
{
	public class RegistrationTests
	{
		/// <summary>
		/// Answers the first dialog that bChoose picks, from inside the modal loop of the code under test.
		/// </summary>
		static System.Windows.Forms.Timer AnswerDialog(Func<Form, bool> bChoose, Action<Form> Answer)
		{
			System.Windows.Forms.Timer tmr = new System.Windows.Forms.Timer();
			// Ticks every 100 ms on the creating thread, so it fires inside a modal loop running
			// there.
			tmr.Interval = 100;
			tmr.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
				{
					// Every open form is offered to bChoose, the main window included, but only
					// visible ones count.
					if (f.Visible && bChoose(f))
					{
						// The timer is stopped before answering, so the answer runs once even if
						// it opens another modal loop.
						tmr.Stop();
						Answer(f);
						return;
					}
				}
			};
			tmr.Start();
			// The caller disposes it, which also ends it when nothing was answered.
			return tmr;
		}

		static void Install(string strCompanyRoot, string strVersion)
		{
			AutoUpdateInstaller Installer = new AutoUpdateInstaller();
			Installer.Context = new InstallContext();
			Installer.Context.Parameters["CompanyRoot"] = strCompanyRoot;
			Installer.Context.Parameters["AppRoot"] = "Obvolin";
			Installer.Context.Parameters["Version"] = strVersion;
			Installer.Install(new Hashtable());
		}

		[Fact]
		public void InstallerWritesTheTrialStartOnceWhereTheProgramReadsIt()
		{
			// A company name of the test's own, so the user's real key is untouched
			string strCompanyRoot = "Obvolin Tests " + Guid.NewGuid().ToString("N");
			try
			{
				long lBefore = DateTime.Now.Ticks;
				// Installed as 2.7 but read under 2.0 below, so the test expects the trial start
				// under the 2.0 key for either version.
				Install(strCompanyRoot, "2.7");
				long lAfter = DateTime.Now.Ticks;
				using (RegistryKey rkApp = Registry.CurrentUser.OpenSubKey(@"Software\" + strCompanyRoot + @"\Obvolin\2.0"))
				{
					// The trial start must be a tick count taken during the install.
					long lTrialStart = ComponentManager.LoadSortOrder(rkApp);
					Assert.InRange(lTrialStart, lBefore, lAfter);
					// The pause means a fresh write would give a later tick count, so an unchanged
					// value proves the second install wrote nothing.
					Thread.Sleep(20);
					Install(strCompanyRoot, "2.0");
					Assert.Equal(lTrialStart, ComponentManager.LoadSortOrder(rkApp));
				}
			}
			finally
			{
				Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + strCompanyRoot, false);
			}
		}

		[Fact]
		public void ReminderShowsWhenTheWindowFirstAppears()
		{
			bool bReminded = false;
			using (frmApp App = new frmApp(new string[0]))
			using (AnswerDialog(f => f is frmRemind, f => { bReminded = true; f.Close(); }))
			using (new Dialogs(f => f is frmRemind))
			{
				App.Show();
				// Pumps messages for up to 30 rounds of 50 ms, about 1.5 s, and stops once the
				// reminder has been seen.
				for (int n = 0; n < 30 && !bReminded; n++)
				{
					Application.DoEvents();
					Thread.Sleep(50);
				}
			}
			Assert.True(bReminded);
		}

		[Fact]
		public void MadeUpCodeIsRefusedByTheRegistrationDialog()
		{
			bool bWarned = false;
			using (frmRegistration frm = new frmRegistration(11))
			{
				frm.UserName = "Test User";
				frm.SerialNumber = "QWER-TYUP-ASDF-GHJK";
				frm.Show();
				// Any form other than the registration form, here the warning about the code,
				// counts and is answered with OK.
				using (AnswerDialog(f => f != frm, f => { bWarned = true; f.DialogResult = DialogResult.OK; }))
				{
					((Button)frm.AcceptButton).PerformClick();
				}
				Assert.True(bWarned);
				// The code is refused, so the registration form does not end with OK.
				Assert.NotEqual(DialogResult.OK, frm.DialogResult);
			}
		}

		[Fact]
		public void ClearRegistrationRemovesTheStoredEntry()
		{
			string strKey = @"Software\Obvolin Tests " + Guid.NewGuid().ToString("N");
			try
			{
				using (RegistryKey rkApp = Registry.CurrentUser.CreateSubKey(strKey))
				{
					RegistrationManager.SetRegistration(rkApp, "Test User", "QWER-TYUP-ASDF-GHJK");
					// Clearing asks first, and the answer is Yes.
					using (AnswerDialog(f => true, f => f.DialogResult = DialogResult.Yes))
					{
						RegistrationManager.ClearRegistration(null, rkApp);
					}
					// Both the user and the value from GSN read back as empty strings.
					Assert.Equal(string.Empty, RegistrationManager.GetRegisteredUser(rkApp));
					Assert.Equal(string.Empty, RegistrationManager.GSN(rkApp));
				}
			}
			finally
			{
				Registry.CurrentUser.DeleteSubKeyTree(strKey, false);
			}
		}

		[Fact]
		public void TrialStartedOver31DaysAgoShowsTheFinishedReminder()
		{
			string strButton = null;
			frmRemind.for_ = string.Empty;
			// for_ and while_ are set directly, while_ to a tick count 32 days back.
			frmRemind.while_ = DateTime.Now.AddDays(-32).Ticks;
			DialogResult Result;
			using (AnswerDialog(f => f is frmRemind, f => { Button bttn = (Button)f.Controls["bttnContinue"]; strButton = bttn.Text; bttn.PerformClick(); }))
			{
				Result = frmRemind.do_(null, null, false);
			}
			// Past the trial the continue button reads Cancel, and pressing it returns Cancel.
			Assert.Equal("Cancel", strButton);
			Assert.Equal(DialogResult.Cancel, Result);
		}
	}
}
