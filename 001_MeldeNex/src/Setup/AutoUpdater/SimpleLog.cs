/*
 * Minimal text logger: the path constructor creates or overwrites a file, Write adds a line, and
 * Close releases it. With the parameterless constructor, or after Close, Write does nothing.
 */
using System.IO;
using System.Configuration.Install;
using System.Security.Principal;
using Microsoft.Win32;

namespace MeldeNex.Setup.AutoUpdater {
    class SimpleLog 
    {
        StreamWriter m_twLog;

        public SimpleLog() {
            m_twLog = null;
        }

        public SimpleLog( string strPath ) {
            m_twLog = System.IO.File.CreateText( strPath );
        }

        public void Close()
        {
            if ( null != m_twLog )
            {
                m_twLog.Close();
                m_twLog = null;
            }
        }

        public void Write( string strMessage ) {
            if ( null != m_twLog ) {
                m_twLog.WriteLine( strMessage );
            }
        }
    }
}
