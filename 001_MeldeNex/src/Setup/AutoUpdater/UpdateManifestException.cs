using System;

namespace MeldeNex.Setup.AutoUpdater
{
	/// <summary>
	/// A problem with an update manifest (PAD file): it could not be read, or it lacks the
	/// version, the download URLs or the manifest URL.
	/// </summary>
	public class UpdateManifestException : ApplicationException
	{
		private string m_strFilename;

		public UpdateManifestException(string strFilename, string strMessage)
			: base(strMessage)
		{
			m_strFilename = strFilename;
		}

		public UpdateManifestException(string strFilename, string strMessage, Exception Inner)
			: base(strMessage, Inner)
		{
			m_strFilename = strFilename;
		}

		public string Filename
		{
			get { return m_strFilename; }
		}

		public override string Message
		{
			get { return string.Format("{0} ({1})", base.Message, m_strFilename); }
		}
	}
}
