/*
 * Declares two ways to report an error: message with caption, or exception.
 */
using System;

namespace MeldeNex.Shell
{
	public interface IShellViewerErrorReporter
	{
		void ReportError( string strMessage, string strCaption );
		void ReportError( Exception ex );
	}

}
