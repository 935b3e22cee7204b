/*
 * Creates the help object for the Contents.htm page under the program's base directory and fills
 * the Help menu. The help items call into that object, and the web items open fixed site addresses
 * in the browser.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Obvolin
{
	public partial class frmApp
	{
		// The help pages are shipped beside the program in the Help folder; Contents.htm is the
		// help file, and the other pages are its topics.
		internal ObvolinHelp m_Help;

		partial void InitializeHelpCommands()
		{
			// The AppDomain base directory is used rather than the working directory, so the path
			// does not depend on where the program was started from.
			m_Help = new ObvolinHelp(Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help"), "Contents.htm"));

			// The "-" item draws a separator between the help pages and the web links.
			mnuHelp.MenuItems.AddRange(new MenuItem[] {
				new MenuItem("&Contents", new EventHandler(OnHelpContents)),
				new MenuItem("&Index", new EventHandler(OnHelpIndex)),
				new MenuItem("&Getting Started", new EventHandler(OnHelpGettingStarted)),
				new MenuItem("&Trial Version", new EventHandler(OnHelpTrialVersion)),
				new MenuItem("-"),
				new MenuItem("&Home Page", new EventHandler(OnVisitHomePage)),
				new MenuItem("&FAQ", new EventHandler(OnVisitFAQ)),
				new MenuItem("C&ontact", new EventHandler(OnVisitContact)),
				new MenuItem("&Report a Bug", new EventHandler(OnVisitBugReport)),
				new MenuItem("&Suggest a Feature", new EventHandler(OnVisitSuggestFeature)),
				new MenuItem("&Post a Comment", new EventHandler(OnVisitPostComment)) });
		}

		internal void OnHelpTrialVersion(object sender, EventArgs e)
		{
			// Trial Version and Getting Started open one page each by keyword, while Contents and
			// Index use the help object's own views.
			m_Help.ShowKeyword("Trial_Version.htm");
		}

		internal void OnHelpGettingStarted(object sender, EventArgs e)
		{
			m_Help.ShowKeyword("Getting_Started.htm");
		}

		internal void OnHelpContents(object sender, EventArgs e)
		{
			m_Help.ShowContents();
		}

		internal void OnHelpIndex(object sender, EventArgs e)
		{
			m_Help.ShowIndex();
		}

		internal void OnVisitHomePage(object sender, EventArgs e)
		{
			// Each web handler builds a Uri from a WebsiteLinks string; the Uri constructor throws
			// if that string is not an absolute, well-formed URI.
			MeldeNex.Shell.WebBrowser.ShowUrl(new Uri(WebsiteLinks.HomePage));
		}

		internal void OnVisitFAQ(object sender, EventArgs e)
		{
			MeldeNex.Shell.WebBrowser.ShowUrl(new Uri(WebsiteLinks.FAQPage));
		}

		internal void OnVisitContact(object sender, EventArgs e)
		{
			MeldeNex.Shell.WebBrowser.ShowUrl(new Uri(WebsiteLinks.Contact));
		}

		internal void OnVisitBugReport(object sender, EventArgs e)
		{
			MeldeNex.Shell.WebBrowser.ShowUrl(new Uri(WebsiteLinks.BugReport));
		}

		internal void OnVisitSuggestFeature(object sender, EventArgs e)
		{
			MeldeNex.Shell.WebBrowser.ShowUrl(new Uri(WebsiteLinks.SuggestFeature));
		}

		internal void OnVisitPostComment(object sender, EventArgs e)
		{
			MeldeNex.Shell.WebBrowser.ShowUrl(new Uri(WebsiteLinks.PostComment));
		}
	}
}
