using System;

namespace Obvolin.Exceptions
{
	/// <summary>
	/// A saved document could not be read: a section is missing or holds a value that does not
	/// parse.
	/// </summary>
	public class DocumentParseException : ApplicationException
	{
		public DocumentParseException(string strMessage)
			: base(strMessage)
		{
		}

		public DocumentParseException(string strSection, string strMessage)
			: base(string.Format("{0}: {1}", strSection, strMessage))
		{
		}

		public DocumentParseException(string strMessage, Exception Inner)
			: base(strMessage, Inner)
		{
		}
	}
}
