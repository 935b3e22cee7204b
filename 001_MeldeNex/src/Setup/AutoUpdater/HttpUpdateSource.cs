/*
 * Fetches a remote PAD manifest over HTTP or HTTPS and turns it into an UpdateManifest.
 * ManifestExists downloads the text in up to five attempts with a doubling timeout and caches it
 * in a field. CreateManifest parses that cached text, so it must be called only after
 * ManifestExists has returned true.
 */
using System;
using System.Net;
using System.IO;
using log4net;
using System.Text;
using System.Xml;

namespace MeldeNex.Setup.AutoUpdater
{
	/// <summary>
	/// Provides an implementation of the IUpdateSource interface which uses
	/// an HTTP source.
	/// </summary>
	internal class HttpUpdateSource : IUpdateSource
	{
		/// <summary>
		/// Raw manifest text from the last successful ManifestExists call; CreateManifest parses
		/// it.
		/// </summary>
		private string	m_strManifest;
		private Uri		m_uriPadFile;

		public HttpUpdateSource(Uri uriPadSource, string strFilename)
		{
			if (uriPadSource == null)
			{
				throw new ArgumentNullException("uriPadSource");
			}
			try
			{
				m_uriPadFile = uriPadSource;
				// Only http and https are accepted; other schemes such as ftp or file are rejected
				// as a manifest error that names the local PAD file.
				if ((m_uriPadFile.Scheme != Uri.UriSchemeHttp) &&
					(m_uriPadFile.Scheme != Uri.UriSchemeHttps))
				{
					throw new UpdateManifestException(strFilename, 
						string.Format("Update scheme {0} is not supported", m_uriPadFile.Scheme));
				}
			}
			catch (UriFormatException ex)
			{
				throw new UpdateManifestException(strFilename, "Invalid URI for update source", ex);
			}
		}

		public bool ManifestExists(bool bSuppressTracking, ILog Log)
		{
			WebRequest req = null;
			WebResponse res = null;
			StringBuilder response = null;
			Stream rssStream = null;
			byte[] Buffer;
			int nBytesRead, nRetries;
			int nTimeout = 1000;

			// Retry with exponential back off
			nRetries = 0;

			do
			{
				try
				{
					string strFullUrl;
					if (bSuppressTracking)
					{
						UriBuilder builder = new UriBuilder(m_uriPadFile);
						// UriBuilder.Query includes the leading '?', so it is stripped before
						// appending. For example, "?lang=en" becomes "lang=en&NoTrack=1", and the
						// builder adds the '?' back.
						if ((string.IsNullOrEmpty(builder.Query) == true) || (builder.Query.Length < 1))
						{
							builder.Query = "NoTrack=1";
						}
						else
						{
							builder.Query = builder.Query.Substring(1) + "&NoTrack=1";
						}
						strFullUrl = builder.Uri.AbsoluteUri;
					}
					else
					{
						strFullUrl = m_uriPadFile.AbsoluteUri;
					}
					Log.Info(string.Format("Requesting: {0}", strFullUrl));
					req = WebRequest.Create(strFullUrl);
					// The timeout starts at 1000 ms and doubles after each retried failure, giving
					// 1000, 2000, 4000, 8000 and 16000 ms over five attempts.
					req.Timeout = nTimeout;
					res = req.GetResponse();
					rssStream = res.GetResponseStream();
					response = new StringBuilder();
					Buffer = new byte[1024];
					// One decoder for the whole stream keeps a character split between two reads whole
					System.Text.Decoder Utf8 = System.Text.Encoding.UTF8.GetDecoder();
					char[] Chars = new char[System.Text.Encoding.UTF8.GetMaxCharCount(Buffer.Length)];
					while ((nBytesRead = rssStream.Read(Buffer, 0, Buffer.Length)) != 0)
					{
						response.Append(Chars, 0, Utf8.GetChars(Buffer, 0, nBytesRead, Chars, 0));
					}
					// Remove potential BOM (UTF8) from head of response stream
					if (response.Length > 0 && response[0] == 0xfeff)
					{
						response.Remove(0, 1);
					}

					// Store the string
					m_strManifest = response.ToString();
					return true;
				}
				catch (System.Security.SecurityException ex)
				{
					// A security refusal is not retried; the manifest is simply reported as
					// unavailable.
					Log.Fatal(ex.Message);
					return false;
				}
				catch (Exception ex)
				{
					Log.Fatal(ex.Message);
					// Network and I/O failures are retried. continue jumps to the loop condition
					// after the finally block has closed the response, so after the fifth failed
					// attempt the counter reaches 5 and the method returns false. Any other
					// exception propagates at once.
					if ((ex is WebException) || (ex is ProtocolViolationException) || (ex is IOException))
					{
						if (nRetries++ > 5)
						{
							throw;
						}
						// Retry with a longer timeout
						nTimeout *= 2;
						continue;
					}

					throw;
				}
				finally
				{
					if (res != null)
					{
						res.Close();
						res = null;
					}
					if (rssStream != null)
					{
						rssStream.Close();
						rssStream = null;
					}
				}
			} while (nRetries < 5);

			return false;
		}

		public UpdateManifest CreateManifest()
		{
			// Load contents into XmlDocument for the Update handler
			try
			{
				XmlDocument docUpdateManifest = new XmlDocument();
				// With a null resolver, XmlDocument does not fetch DTDs or external entities named
				// in the downloaded text.
				docUpdateManifest.XmlResolver = null;
				docUpdateManifest.LoadXml(m_strManifest);
				// The URI's path, not a local filename, identifies this manifest in later error
				// messages.
				return new UpdateManifest(docUpdateManifest, m_uriPadFile.AbsolutePath);
			}
			catch (XmlException ex)
			{
				throw new UpdateManifestException(m_uriPadFile.AbsolutePath, 
					"Error parsing manifest file", 
					ex);
			}
		}
	}
}
