/*
 * Routes unhandled Windows Forms UI-thread exceptions either to a bug-report dialog or to a plain
 * message box. The parameterless constructor builds its own buffered file log under the common
 * application data folder. It reads a support e-mail from an XML file beside the executable and a
 * bug-report URL from app settings, then subscribes to Application.ThreadException. ReportAsBug
 * picks the path ApplicationThreadException takes, and Dispose detaches the handler and closes the
 * log only if this object created it.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Configuration;
using System.Xml;

using NSpring.Logging;
using NSpring.Logging.Loggers;

namespace MeldeNex.ErrorHandling
{
	public class GUIThreadExceptionHandler : IDisposable
	{
		#region Data Members
			string m_strBugReportEmail;
			string m_strBugReportUrl;
			FileLogger m_ErrorLog;
			/// <summary>
			/// Stays false when the caller supplies the log, so Dispose leaves a borrowed log open;
			/// only the parameterless constructor sets it true.
			/// </summary>
			bool m_bAutoCloseLog = false;
		#endregion Data Members

		/// <summary>
		/// This overload only stores its arguments and does not subscribe to
		/// Application.ThreadException itself.
		/// </summary>
		public GUIThreadExceptionHandler(FileLogger ErrorLog, string strBugReportUrl, string strBugReportEmail)
		{
			m_ErrorLog = ErrorLog;
			m_strBugReportEmail = strBugReportEmail;
			m_strBugReportUrl = strBugReportUrl;
		}
			
		public GUIThreadExceptionHandler()
		{
			#region Create and Configure ErrorLog
				string strLogFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), string.Format("{0}\\log.txt", Application.ProductName));
				m_ErrorLog = (FileLogger) Logger.CreateFileLogger(strLogFilePath);
				m_ErrorLog.AutoFlushInterval = 10000;
				m_ErrorLog.IsBufferingEnabled = true;
				m_ErrorLog.IsExceptionAutoFlushEnabled = true;
				m_ErrorLog.BufferSize = 0x400; //1K
				m_ErrorLog.MaximumFileSize = 0x5000; //20K
				m_ErrorLog.Open();
				m_bAutoCloseLog = true;
				m_ErrorLog.Log(Level.Info, string.Format("Product: {0}", Application.ProductName));
				m_ErrorLog.Log(Level.Info, string.Format("Version: {0}", Application.ProductVersion));
			#endregion Create and Configure ErrorLog

			#region Load Email Address
				string strPADFile = Path.ChangeExtension(Application.ExecutablePath, ".xml");
				try
				{
					XmlDocument objDoc = new XmlDocument();
					// A null resolver stops the loader from fetching external DTDs or entities
					// referenced by the file.
					objDoc.XmlResolver = null;
					objDoc.Load(strPADFile);
					XmlNode objNode = objDoc.SelectSingleNode(@"/XML_DIZ_INFO/Company_Info/Support_Info/Support_Email/text()");
					// A missing node yields an empty string rather than null, so the check below
					// covers a missing node, a missing file and malformed XML alike; any other
					// exception propagates out of the constructor.
					m_strBugReportEmail = objNode != null ? objNode.InnerText : string.Empty;
				}
				catch (FileNotFoundException e)
				{
					m_strBugReportEmail = string.Empty;
					m_ErrorLog.Log(e, "GUIThreadExceptionHandler");
				}
				catch (XmlException e)
				{
					m_strBugReportEmail = string.Empty;
					m_ErrorLog.Log(e, "GUIThreadExceptionHandler");
				}
				
				if (m_strBugReportEmail == string.Empty)
				{
					m_ErrorLog.Log("No e-mail address from PAD file");
				}
			#endregion Load Email Address
			
			string[] astrBugReportURL = ConfigurationSettings.AppSettings.GetValues("MeldeNex.ErrorHandling.BugReportUrl");
			// If the key is absent GetValues returns null and the URL becomes empty; if it has
			// several values only the first is used.
			m_strBugReportUrl = astrBugReportURL != null && astrBugReportURL.Length >= 1 ? astrBugReportURL[0] : string.Empty;
			// The constructor subscribes to Application.ThreadException and Dispose unsubscribes,
			// so a disposed handler receives no more errors.
			Application.ThreadException += new ThreadExceptionEventHandler(ApplicationThreadException);
		}

		public void ApplicationThreadException(object sender, ThreadExceptionEventArgs e)
		{
			Exception ex = e.Exception;
			
			if (ReportAsBug(ex))
			{
				m_ErrorLog.Log(ex);
				// The dialog is shown modal to the active form when there is one, otherwise
				// unowned.
				Form frmActiveForm = Form.ActiveForm;
				frmReportBug frm = new frmReportBug(ex, m_ErrorLog.FilePath, m_strBugReportUrl, m_strBugReportEmail);
				if (frmActiveForm != null)
				{
					frm.ShowDialog(frmActiveForm);
				}
				else
				{
					frm.ShowDialog();
				}
				// A form shown with ShowDialog is hidden, not disposed, when it closes, so it is
				// disposed here.
				frm.Dispose();
			}
			else
			{
				// Exceptions not reported as bugs show only their message and are not written to
				// the log.
				MessageBox.Show(e.Exception.Message, "An Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		protected bool ReportAsBug(Exception ex)
		{
			// The is checks match subclasses too, so FileNotFoundException returns false as an
			// IOException, while a NullReferenceException returns true.
			if (ex is ApplicationException ||
				ex is IOException ||
				ex is System.Security.Policy.PolicyException ||
				ex is System.Security.SecurityException ||
				ex is XmlException ||
				ex is System.UnauthorizedAccessException)
			{
				return false;
			}
			return true;
		}


		public void Dispose()
		{
			// A fresh delegate removes the one added earlier because delegates compare equal by
			// target and method.
			Application.ThreadException -= new ThreadExceptionEventHandler(ApplicationThreadException);
			if (m_bAutoCloseLog)
			{
				if (m_ErrorLog != null)
				{
					m_ErrorLog.Close();
				}
			}
		}

	}
}
