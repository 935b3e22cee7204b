/*
 * Opens a help file through Windows Forms Help, passing the same parent Form, created at
 * construction and never shown, to every call. The table of contents, a fixed index page, or a
 * caller-given keyword is opened.
 */
using System.Windows.Forms;

namespace Obvolin
{
	public class ObvolinHelp
	{
		#region Fields
		private string m_strHelpPath;
		private Form m_HelpFormParent;
		#endregion

		#region Contructor
		public ObvolinHelp(string strHelpPath)
		{
			m_strHelpPath = strHelpPath;
			m_HelpFormParent = new Form();
			m_HelpFormParent.CreateControl();
		}
		#endregion

		#region Public methods
		public void ShowContents()
		{
			System.Windows.Forms.Help.ShowHelp(
				m_HelpFormParent, m_strHelpPath);
		}

		public void ShowIndex()
		{
			// Mono's ShowHelpIndex does nothing, so the index is a topic page of its own.
			System.Windows.Forms.Help.ShowHelp(
				m_HelpFormParent, m_strHelpPath, "Index.htm");
		}

		/// <summary>
		/// The keyword is passed to ShowHelp unchanged, in the same slot where ShowIndex passes its
		/// fixed page name.
		/// </summary>
		public void ShowKeyword(string strKeyword)
		{
			System.Windows.Forms.Help.ShowHelp(
				m_HelpFormParent, m_strHelpPath, strKeyword);
		}
		#endregion
	}
}
