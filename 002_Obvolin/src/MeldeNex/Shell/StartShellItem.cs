using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;

namespace MeldeNex.Shell
{
	using Form = System.Windows.Forms.Form;

	/// <summary>
	/// Implements a mechanism for starting an executable or application.
	/// </summary>
	public class StartShellItem
	{
		#region Member Variables

		// This is the parent object - we need it to marshal back to the main thread
		private Form m_Parent;
		// These are the actual parameters we need to start the program
		private string m_strPath;
		/// <summary>
		/// When false, the whole string goes to Process.Start as one item.
		/// </summary>
		private bool m_bParseParameters;

		#endregion

		#region Constructors

		protected StartShellItem(Form Parent, string strPath, bool bParseParameters)
		{
			m_strPath = strPath;
			m_Parent = Parent;
			m_bParseParameters = bParseParameters;

			System.Threading.Thread tWorker = new System.Threading.Thread(StartItem);
			tWorker.TrySetApartmentState(System.Threading.ApartmentState.STA);
			tWorker.Start();
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Start something that's been defined in the Registry - for example, "StartMenuInternet"
		/// </summary>
		public static void Start(Form Parent, string strPath, bool bParseParameters)
		{
			// Paths shorter than two characters are rejected here, on the caller's thread, so the
			// worker can read m_strPath[0] without a length check.
			if (string.IsNullOrEmpty(strPath) || strPath.Length < 2)
				throw new InvalidDataException("Path is empty or invalid");

			StartShellItem App = new StartShellItem(Parent, strPath, bParseParameters);
		}
		#endregion

		#region Protected Methods

		protected void StartItem()
		{
			try
			{
				if (m_bParseParameters)
				{
					string strProgram;
					string strParams;

					// Some parameters come in surrounded by quotes - we have to anticipate this
					bool bQuotesUsed = m_strPath[0] == '"';

					int nParamPos;
					// With a leading quote, the program ends at the next quote; otherwise it ends
					// at the first space. For example, "C:\A B\x.exe" -y gives the program C:\A
					// B\x.exe and the params " -y", with a leading space.
					if (bQuotesUsed)
						nParamPos = m_strPath.IndexOf('"', 1);
					else
						nParamPos = m_strPath.IndexOf(' ');

					// A quoted path with no closing quote also lands here and is started with its
					// opening quote still in place.
					if (nParamPos == -1)
					{
						// There's no command-line - just the path		
						strProgram = m_strPath;
						strParams = String.Empty;
					}
					else if (bQuotesUsed)
					{
						strProgram = m_strPath.Substring(1, nParamPos - 1);
						strParams = m_strPath.Substring(nParamPos + 1);
					}
					else
					{
						strProgram = m_strPath.Substring(0, nParamPos);
						strParams = m_strPath.Substring(nParamPos + 1);
					}

					Process.Start(strProgram, strParams);
				}
				else
					Process.Start(m_strPath);
			}
			catch (System.Exception ex)
			{
				ReportError(ex);
			}
		}

		private void ReportError(System.Exception ex)
		{
			// StartItem runs on a worker thread, but the message box must be shown on the form's
			// UI thread. Invoke re-enters this method there and blocks until the box is dismissed.
			if (m_Parent.InvokeRequired)
			{
				// Calling the error reporting function recursively
				m_Parent.Invoke(new Action<System.Exception>(ReportError), ex);
				return;
			}

			System.Windows.Forms.MessageBox.Show(m_Parent, ex.Message, "Error Starting Program", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
		}


		#endregion
	}
}
