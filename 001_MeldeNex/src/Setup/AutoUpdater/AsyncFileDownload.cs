/*
 * Downloads one URI to a local file using the asynchronous WebRequest pattern. BeginFileDownload
 * opens the output file and requests a response, WebResponseCallback starts the first read, and
 * FileStreamCallback writes each chunk and queues the next read until a read returns zero bytes.
 * Cancel and both callbacks change the shared streams and counters inside lock(this). Every path
 * ends in SignalComplete, which raises EndDownload and sets CompletedEvent for pollers and
 * waiters.
 */
using System;
using System.Net;
using System.IO;
using System.Threading;

namespace MeldeNex.Setup.AutoUpdater
{
	class AsyncFileDownload
	{
		private const int BUFFER_SIZE = 1024;

		private byte[] m_Buffer;
		private WebRequest m_Request;
		private WebResponse m_Response;
		private Stream m_ReceiveStream;
		private Uri m_uriSource;
		private Stream m_OutputFile;
		private string m_strDestinationFile;
		private int m_nDownloadedBytes;
		/// <summary>
		/// Copied from ContentLength, which is -1 when the server sends no length.
		/// </summary>
		private int m_nTotalBytes;
		/// <summary>
		/// Refreshed by WorkDone at construction, at start and in every callback, so
		/// TimeSinceLastActivity shows how long the transfer has stalled.
		/// </summary>
		private DateTime m_LastActivity;
		private ManualResetEvent m_evtError;
		private ManualResetEvent m_evtComplete;
		/// <summary>
		/// Set by Cancel and polled without blocking by both callbacks, which then stop instead of
		/// issuing further reads.
		/// </summary>
		private ManualResetEvent m_evtAbort;


		public AsyncFileDownload(Uri uriSource, string strDestination)
		{
			m_Buffer = new byte[BUFFER_SIZE];
			m_uriSource = uriSource;
			if (Path.GetFileName(strDestination) == string.Empty)
			{
				m_strDestinationFile = Path.Combine(strDestination, Path.GetFileName(uriSource.AbsolutePath));
			}
			else
			{
				m_strDestinationFile = strDestination;
			}
			m_evtAbort = new ManualResetEvent(false);
			m_evtComplete = new ManualResetEvent(false);
			m_evtError = new ManualResetEvent(false);

			m_ReceiveStream = null;
			m_Response = null;
			m_nDownloadedBytes = 0;
			m_nTotalBytes = 0;
			WorkDone();
		}

		public void BeginFileDownload()
		{
			if (BeginDownload != null)
				BeginDownload(m_uriSource, m_strDestinationFile);

			try
			{
				WorkDone();
				m_OutputFile = new FileStream(m_strDestinationFile, FileMode.Create, FileAccess.Write, FileShare.None);
				
				m_Request = WebRequest.Create(m_uriSource);

				m_Request.BeginGetResponse(new AsyncCallback(WebResponseCallback), this);
			}
			catch (Exception e)
			{
				CloseAll();
				SignalComplete(true);

				// The listed I/O, security and network exceptions go to DownloadError when it has
				// a subscriber; anything else, or any of them with no subscriber, is rethrown
				// after completion has been signalled.
				if ((DownloadError != null) &&
					((e is IOException) ||
					(e is System.Security.SecurityException) ||
					(e is DirectoryNotFoundException) ||
					(e is UnauthorizedAccessException) ||
					(e is PathTooLongException) ||
					(e is WebException) ||
					(e is ProtocolViolationException)))
				{
					DownloadError(e);
				}
				else
				{
					throw;
				}
			}
		}

		public void Cancel()
		{
			lock(this)
			{
				// The abort flag is set before the request is aborted, so the callback that the
				// abort completes sees it and stops.
				m_evtAbort.Set();
				if (m_Request != null)
				{
					m_Request.Abort();
				}

				CloseAll();
				CleanupFile();
				SignalComplete(true);
			}
		}


		public ManualResetEvent CompletedEvent
		{
			get
			{
				return m_evtComplete;
			}
		}

		public bool Completed
		{
			get
			{
				try
				{
					// A zero timeout polls the event without blocking; a disposed event reads as
					// false instead of throwing.
					return m_evtComplete.WaitOne(0, true);
				}
				catch (ObjectDisposedException)
				{
					return false;
				}
			}
		}

		public bool Error
		{
			get
			{
				try
				{
					return m_evtError.WaitOne(0, true);
				}
				catch (ObjectDisposedException)
				{
					return false;
				}
			}
		}

		public int BytesDownloaded
		{
			get
			{
				lock (this)
				{
					return m_nDownloadedBytes;
				}
			}
		}


		public int TotalBytesAnticipated
		{
			get
			{
				lock (this)
				{
					return m_nTotalBytes;
				}
			}
		}


		public TimeSpan TimeSinceLastActivity
		{
			get
			{
				lock (this)
				{
					return DateTime.Now - m_LastActivity;
				}
			}
		}

		public string FilePath
		{
			get
			{
				lock (this)
				{
					return m_strDestinationFile;
				}
			}
		}

		private void WorkDone()
		{
			lock(this)
			{
				m_LastActivity = DateTime.Now;
			}
		}

		
		protected void WebResponseCallback(IAsyncResult Result)
		{
			lock (this)
			{
				try
				{
					if (m_evtAbort.WaitOne(0, true))
					{
						CloseAll();
						// Cancelled: ends as the failure Cancel signalled
						SignalComplete(true);
						return;
					}
					WorkDone();

					m_Response = m_Request.EndGetResponse(Result);
					m_ReceiveStream = m_Response.GetResponseStream();
					// The cast keeps -1 for an unknown length, and frmDownloadUpdate then shows
					// only a byte count without a percentage.
					m_nTotalBytes = (int)m_Response.ContentLength;

					m_ReceiveStream.BeginRead(m_Buffer, 0,
						m_Buffer.Length, new AsyncCallback(FileStreamCallback), this);

					if (ResponseReceived != null)
						ResponseReceived(m_nTotalBytes);
				}
				catch (Exception e)
				{
					CloseAll();
					SignalComplete(true);
					CleanupFile();

					// Only network and I/O failures are reported through DownloadError; other
					// exceptions propagate on the callback thread after the partial file has been
					// deleted.
					if ((e is WebException) || (e is ProtocolViolationException) || (e is IOException))
					{
						if (DownloadError != null)
							DownloadError(e);
					}
					else
					{
						throw;
					}
				}
			}
		}

		protected void FileStreamCallback(IAsyncResult Result)
		{
			int nBytesRead;

			try
			{
				if (m_evtAbort.WaitOne(0, true))
				{
					CloseAll();
					// Cancelled: ends as the failure Cancel signalled
					SignalComplete(true);
					return;
				}
				lock (this)
				{
					WorkDone();

					nBytesRead = m_ReceiveStream == null ? 0 : m_ReceiveStream.EndRead(Result);
					if (nBytesRead > 0)
					{
						m_nDownloadedBytes += nBytesRead;
						m_OutputFile.Write(m_Buffer, 0, nBytesRead);
						// Every completed read queues the next one, so the chain runs until
						// EndRead returns 0.
						m_ReceiveStream.BeginRead(m_Buffer, 0, m_Buffer.Length,
							new AsyncCallback(FileStreamCallback), this);
						
						if (BytesReceived != null)
							BytesReceived(m_nDownloadedBytes, m_nTotalBytes);
					}
					else
					{
						// Zero bytes marks the end of the response, and this is the only path that
						// reports success.
						CloseAll();
						SignalComplete(false);
					}
				}
			}
			catch (Exception e)
			{
				log4net.ILog Log = log4net.LogManager.GetLogger("AsyncFileDownload");
				Log.Error("AsynchFileDownload::FileStreamCallback", e);
				try
				{
					// Cleanup has its own try so that a failure there is logged without hiding the
					// original exception; DownloadError is not raised on this path.
					lock (this)
					{
						SignalComplete(true);
						CloseAll();
						CleanupFile();
					}
				}
				catch(Exception e2)
				{
					Log.Error("AsynchFileDownload::FileStreamCallback, cleanup", e2);
				}

				if (!(e is IOException) &&
					!(e is WebException))
				{
					throw;
				}
			}
		}

		protected void SignalComplete(bool bError)
		{
			// EndDownload receives the inverse of bError and runs before the events change, so its
			// handlers finish before CompletedEvent wakes any waiter.
			if (EndDownload != null)
				EndDownload(!bError);

			if (bError)
				m_evtError.Set();
			else
				m_evtError.Reset();

			m_evtComplete.Set();
		}

		protected void CloseAll()
		{
			// Each member is nulled after closing, so when Cancel and a later callback both call
			// this, nothing is closed twice.
			if(m_ReceiveStream != null)
			{
				m_ReceiveStream.Close();
				m_ReceiveStream = null;
			}

			if(m_OutputFile != null)
			{
				m_OutputFile.Close();	
				m_OutputFile = null;
			}

			if(m_Response != null)
			{
				m_Response.Close();
				m_Response = null;
			}
		} 

		
		protected void CleanupFile()
		{
			try
			{
				if ((m_strDestinationFile != null) && File.Exists(m_strDestinationFile))
				{
					File.Delete(m_strDestinationFile);
				}
			}
			catch(Exception e)
			{
				// For the listed file-system exception types a failed delete leaves the partial
				// file in place instead of raising; other types propagate.
				if (!(e is UnauthorizedAccessException) &&
					!(e is DirectoryNotFoundException) &&
					!(e is IOException) &&
					!(e is UnauthorizedAccessException) &&
					!(e is System.NotSupportedException) &&
					!(e is ArgumentException) &&
					!(e is PathTooLongException))
				{
					throw;
				}
			}
		}

		public delegate void BeginDownloadDelegate(Uri uriSource, string strDestination);
		public event BeginDownloadDelegate BeginDownload;

		public delegate void ResponseReceivedDelegate(int nTotalBytes);
		public event ResponseReceivedDelegate ResponseReceived;

		public delegate void BytesReceivedDelegate(int nBytesReceived, int nTotalBytes);
		public event BytesReceivedDelegate BytesReceived;

		public delegate void DownloadErrorDelegate(Exception ex);
		public event DownloadErrorDelegate DownloadError;

		public delegate void EndDownloadDelegate(bool bSuccess);
		public event EndDownloadDelegate EndDownload;
	}
}
