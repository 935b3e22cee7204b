// Stand-in for the NSpring.Logging library (no package registry serves it): only the members
// that 004_MeldeNexErrorHandling calls, written from those calls. It writes real log files.
using System;
using NSpring.Logging.Loggers;

namespace NSpring.Logging
{
	/// <summary>
	/// Severity of a log entry.
	/// </summary>
	public sealed class Level
	{
		public static readonly Level Info = new Level("INFO");
		public static readonly Level Exception = new Level("EXCEPTION");

		private string m_strName;

		private Level(string strName)
		{
			m_strName = strName;
		}

		public override string ToString()
		{
			return m_strName;
		}
	}

	/// <summary>
	/// Base of the loggers: formats entries and hands them to Write.
	/// </summary>
	public abstract class Logger
	{
		public static Logger CreateFileLogger(string strFilePath)
		{
			return new FileLogger(strFilePath);
		}

		public void Log(string strMessage)
		{
			Log(Level.Info, strMessage);
		}

		public void Log(Level EntryLevel, string strMessage)
		{
			Write(string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}", DateTime.Now, EntryLevel, strMessage), false);
		}

		public void Log(Exception ex)
		{
			Log(ex, string.Empty);
		}

		public void Log(Exception ex, string strCategory)
		{
			Write(string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}{3}{4}", DateTime.Now, Level.Exception,
				strCategory, strCategory.Length > 0 ? ": " : string.Empty, ex), true);
		}

		protected abstract void Write(string strEntry, bool bException);
	}
}
