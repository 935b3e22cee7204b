/*
 * Tests the feedback prompt: that it is offered on the run it is due, that its don't-ask choice is
 * kept, and that the Help menu opens it. Runs are counted in the registry. The tests either
 * prepare the program's own key or use a key of their own under HKEY_CURRENT_USER, which is
 * removed afterwards. Dialogs scopes record or answer the feedback dialog.
 */
using System;
using System.Windows.Forms;
using MeldeNex.Libraries.Feedback;
using Microsoft.Win32;
using Xunit;

namespace Obvolin.Tests
{
	/// <summary>Runs alone: the feedback dialog would be seen by other tests' dialog answering.</summary>
	[CollectionDefinition("Feedback", DisableParallelization = true)]
	public class FeedbackCollection
	{
	}

	[Collection("Feedback")]
	public class FeedbackTests
	{
		/// <summary>
		/// Each call counts one run under rkRoot.
		/// </summary>
		static void DoFeedback(RegistryKey rkRoot)
		{
			FeedbackManager.DoFeedback(rkRoot, null, "Obvolin", WebsiteLinks.PostComment, WebsiteLinks.SuggestFeature, WebsiteLinks.BugReport);
		}

		[Fact]
		public void WindowAsksForFeedbackWhenShownOnTheRunItIsDue()
		{
			// The window counts its runs under the program's key: two counted, never prompted
			using (RegistryKey rkFeedback = Application.UserAppDataRegistry.CreateSubKey("Feedback"))
			{
				// With two runs counted and no don't-ask or last-prompt values, showing the window
				// counts the third run, the one the prompt is due on; DeleteValue with false
				// ignores a missing value.
				rkFeedback.SetValue("Run Count", 2);
				rkFeedback.DeleteValue("DontAsk", false);
				rkFeedback.DeleteValue("Last Prompt", false);
			}
			using (frmApp App = new frmApp(new string[0]))
			using (Dialogs d = new Dialogs(null))
			{
				App.Show();
				Assert.Contains("Feedback", d.Shown);
			}
		}

		[Fact]
		public void PromptOnTheThirdRunAndDontAskIsKept()
		{
			string strRoot = @"Software\Obvolin Tests " + Guid.NewGuid().ToString("N");
			try
			{
				using (RegistryKey rkRoot = Registry.CurrentUser.CreateSubKey(strRoot))
				{
					// The answer ticks every check box on the dialog and closes it, so whatever
					// the check box records is kept.
					using (Dialogs d = new Dialogs(f => { foreach (Control c in f.Controls) if (c is CheckBox) ((CheckBox)c).Checked = true; f.Close(); return true; }))
					{
						for (int nRun = 1; nRun <= 3; nRun++)
						{
							DoFeedback(rkRoot);
							// Runs one and two show nothing, and run three shows the dialog once.
							Assert.Equal(nRun == 3 ? 1 : 0, d.Shown.Count);
						}
					}
					// Run 10 is due again once the last prompt is over a week old
					using (RegistryKey rkFeedback = rkRoot.OpenSubKey("Feedback", true))
					{
						// With the count at 9 and the last prompt removed, the next call is run 10
						// with no recent prompt, so only the don't-ask value ticked above can keep
						// the dialog away.
						rkFeedback.SetValue("Run Count", 9);
						rkFeedback.DeleteValue("Last Prompt");
					}
					using (Dialogs d = new Dialogs(null))
					{
						DoFeedback(rkRoot);
						// DoEvents gives a posted dialog the chance to appear before the check.
						Application.DoEvents();
						Assert.Empty(d.Shown);
					}
				}
			}
			finally
			{
				// With false, the delete stays quiet when the key was never made.
				Registry.CurrentUser.DeleteSubKeyTree(strRoot, false);
			}
		}

		[Fact]
		public void HelpFeedbackOpensTheDialog()
		{
			using (frmApp App = new frmApp(new string[0]))
			using (Dialogs d = new Dialogs(null))
			{
				// The private field is read by reflection, and the item is matched by its caption
				// with the ampersand.
				MenuItem mnuHelp = (MenuItem)typeof(frmApp).GetField("mnuHelp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(App);
				foreach (MenuItem Item in mnuHelp.MenuItems)
					if (Item.Text == "Send &Feedback...")
						Item.PerformClick();
				Assert.Equal(new[] { "Feedback" }, d.Shown);
			}
		}
	}
}
