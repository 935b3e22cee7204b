// Stand-in for NSpring.Logging.Loggers.FileLogger (see Logger.cs): a buffered text-file logger.
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace NSpring.Logging.Loggers
{
	public class FileLogger : Logger
	{
		private string m_strFilePath;
		private StringBuilder m_sbBuffer = new StringBuilder();
		private Timer m_FlushTimer;
		private bool m_bOpen;

		public FileLogger(string strFilePath)
		{
			m_strFilePath = strFilePath;
			AutoFlushInterval = 0;
			BufferSize = 0;
			MaximumFileSize = 0;
		}

		public string FilePath
		{
			get { return m_strFilePath; }
		}

		/// <summary>Milliseconds between flushes of the buffer; 0 for none.</summary>
		public int AutoFlushInterval { get; set; }
		public bool IsBufferingEnabled { get; set; }
		/// <summary>An exception entry is written at once, with the buffer before it.</summary>
		public bool IsExceptionAutoFlushEnabled { get; set; }
		/// <summary>Characters held before the buffer is written.</summary>
		public int BufferSize { get; set; }
		/// <summary>Bytes the file may reach before it starts again; 0 for no limit.</summary>
		public long MaximumFileSize { get; set; }

		public void Open()
		{
			string strFolder = Path.GetDirectoryName(m_strFilePath);
			if (strFolder.Length > 0)
				Directory.CreateDirectory(strFolder);
			m_bOpen = true;
			if (AutoFlushInterval > 0)
				m_FlushTimer = new Timer(delegate(object o) { Flush(); }, null, AutoFlushInterval, AutoFlushInterval);
		}

		public void Close()
		{
			if (m_FlushTimer != null)
				m_FlushTimer.Dispose();
			m_FlushTimer = null;
			Flush();
			m_bOpen = false;
		}

		protected override void Write(string strEntry, bool bException)
		{
			lock (m_sbBuffer)
			{
				m_sbBuffer.AppendLine(strEntry);
			}
			if (!m_bOpen || !IsBufferingEnabled || m_sbBuffer.Length >= BufferSize || (bException && IsExceptionAutoFlushEnabled))
				Flush();
		}

		public void Flush()
		{
			string strText;
			lock (m_sbBuffer)
			{
				strText = m_sbBuffer.ToString();
				m_sbBuffer.Length = 0;
			}
			if (strText.Length == 0)
				return;
			lock (this)
			{
				FileInfo fi = new FileInfo(m_strFilePath);
				bool bAppend = !(MaximumFileSize > 0 && fi.Exists && fi.Length + Encoding.UTF8.GetByteCount(strText) > MaximumFileSize);
				using (StreamWriter sw = new StreamWriter(m_strFilePath, bAppend, Encoding.UTF8))
				{
					sw.Write(strText);
				}
			}
		}
	}
}
