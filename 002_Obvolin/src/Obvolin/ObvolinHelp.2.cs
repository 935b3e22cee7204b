using System.Windows.Forms;

namespace Obvolin
{
	/// <summary>
	/// Executes all the needed tasks to show the HTML-help pages.
	/// </summary>
	public class ObvolinHelp
	{
		string m_strHelpPath;
		Form m_HelpFormParent;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="strHelpPath">Path to the HTML files</param>
		public ObvolinHelp(string strHelpPath)
		{
			m_strHelpPath = strHelpPath;
			// The help calls use this form, which is never shown, as their parent window.
			m_HelpFormParent = new Form();
			m_HelpFormParent.CreateControl();
		}

		/// <summary>
		/// Displays the contents help page.
		/// </summary>
		public void ShowContents()
		{
			// Without a keyword this opens the help file at its default page.
			Help.ShowHelp(m_HelpFormParent, m_strHelpPath);
		}

		/// <summary>
		/// Displays the index help page.
		/// </summary>
		public void ShowIndex()
		{
			Help.ShowHelpIndex(m_HelpFormParent, m_strHelpPath);
		}

		/// <summary>
		/// Displays the page corresponding to the given keyword.
		/// </summary>
		/// <param name="strKeyword"></param>
		public void ShowKeyword(string strKeyword)
		{
			Help.ShowHelp(m_HelpFormParent, m_strHelpPath, strKeyword);
		}
	}
}
