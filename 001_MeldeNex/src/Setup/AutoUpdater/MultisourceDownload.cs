/*
 * Fetches one file by trying a list of source URLs in order on a background thread. Each source
 * gets up to three attempts before the next one is tried. Progress goes to an
 * IMultisourceDownloadCallbacks target, with each call posted to a WinForms control's thread
 * through BeginInvoke. BeginDownload starts the single worker, and Cancel signals an abort event
 * that the worker waits on together with the current transfer's completion event. The worker ends
 * with one EndMultisourceDownload call carrying the overall result and the destination path.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Specialized;

namespace MeldeNex.Setup.AutoUpdater
{
	/// <summary>
	/// Downloads a file from the first of several sources that succeeds.
	/// </summary>
	internal class MultisourceDownload : IAbortableOperation
	{
		// Delegates for method calls across threads
		private delegate void BeginDownloadDelegate(Uri uriSource,string strDestination);
		private delegate void BeginMultisourceDownloadDelegate(int nSources);
		private delegate void BytesReceivedDelegate(int nBytesReceived, int nTotalBytes);
		private delegate void DownloadErrorDelegate(System.Exception ex);
		private delegate void EndDownloadDelegate(bool bSuccess);
		private delegate void EndMultisourceDownloadDelegate(bool bSuccess,string strDownloadDestination);
		private delegate void ResponseReceivedDelegate(int nTotalBytes);
		
		private StringCollection m_scSources;
		private string m_strDestination;
		private Control m_CallbackControl;
		private IMultisourceDownloadCallbacks m_Callbacks;

		/// <summary>
		/// Starting inactivity timeout in milliseconds. It doubles on each attempt at the same
		/// source, so the three tries wait 1000, 2000 and 4000 ms before that source is given up.
		/// </summary>
		private const int mc_nInitialTimeOut=1000;
		private const int mc_nRetryCount=3;

		private bool m_bDownloading;
		/// <summary>
		/// This is a manual-reset event, so once Cancel sets it, it stays signalled and every later
		/// wait by the worker returns at once.
		/// </summary>
		private ManualResetEvent m_evtAbort;

		public string FilePath
		{
			get { return m_strDestination; }
		}

		public MultisourceDownload(StringCollection scSources,string strDestination,Control CallbackControl,
			IMultisourceDownloadCallbacks Callbacks)
		{
			if(scSources==null) throw new ArgumentNullException("scSources");
			if(strDestination==null) throw new ArgumentNullException("strDestination");
			if(CallbackControl==null) throw new ArgumentNullException("CallbackControl");
			if(Callbacks==null) throw new ArgumentNullException("Callbacks");
			if(scSources.Count==0) throw new ArgumentException("No download sources specified","scSources");
			if(strDestination==string.Empty) throw new ArgumentException("No download destination specified",
				"strDestination");

			m_scSources=scSources;
			m_strDestination=strDestination;
			m_evtAbort=new ManualResetEvent(false);
			m_CallbackControl=CallbackControl;
			m_Callbacks=Callbacks;
			m_bDownloading=false;
		}

		/// <summary>
		/// Starts the worker only on the first call. m_bDownloading is never cleared, so a second
		/// call on the same instance does nothing.
		/// </summary>
		public void BeginDownload()
		{
			if(!m_bDownloading)
			{
				m_bDownloading=true;
				Thread thrWorker=new Thread(new ThreadStart(WorkerThread));
				thrWorker.Start();
			}
		}

		public void Cancel()
		{
			// Only signals the event. The worker sees it at its next wait, cancels the transfer
			// and returns without posting EndMultisourceDownload.
			m_evtAbort.Set();
		}

		private void WorkerThread()
		{
			// Keep going until we run out of either sources or retries	
			string strUrl;
			string strFilepath;
			int nIndex=0;
			int nSources;

			// Lock access to shared variables before copying
			lock(this)
			{
				nSources=m_scSources.Count;
				strFilepath=m_strDestination;
			}

			// Index 0 holds the current transfer's completion event and index 1 the abort event,
			// so WaitAny's result shows which one happened.
			WaitHandle[] aWhs=new WaitHandle[2];
			// Leave the first one free to be the download complete event
			aWhs[1]=m_evtAbort;
			int nAgeOut=mc_nInitialTimeOut;
			bool bRetryDownload;

			int nRetry=0;
			do
			{
				// Lock access to shared variables before copying
				lock(this)
				{
					nSources=m_scSources.Count;
                    // Running past the end of the list yields an empty URL, which is treated below
                    // as a failed attempt.
                    strUrl = (nIndex < nSources) ? m_scSources[nIndex] : string.Empty;
				}

				// Tell the control that we're going to try and download the document
				if(m_CallbackControl!=null && m_CallbackControl.Created) 
					m_CallbackControl.BeginInvoke(
						new BeginMultisourceDownloadDelegate(m_Callbacks.BeginMultisourceDownload),
						new object[]{nSources});


				if(strUrl!=string.Empty)
				{
					try
					{
						// Create the thread objects and register event handlers
						Uri uriSource=new Uri(strUrl);
						AsyncFileDownload FileDownload=new AsyncFileDownload(uriSource,strFilepath);

						FileDownload.BeginDownload+=new AsyncFileDownload.BeginDownloadDelegate(OnBeginDownload);
						FileDownload.BytesReceived+=new AsyncFileDownload.BytesReceivedDelegate(OnBytesReceived);
						FileDownload.ResponseReceived+=new AsyncFileDownload.ResponseReceivedDelegate(OnDownloadResponseReceived);
						FileDownload.DownloadError+=new AsyncFileDownload.DownloadErrorDelegate(OnDownloadError);
						FileDownload.EndDownload+=new AsyncFileDownload.EndDownloadDelegate(OnEndDownload);
						// This is replaced on each attempt so the wait watches the transfer that
						// was just started.
						aWhs[0]=FileDownload.CompletedEvent;

						FileDownload.BeginFileDownload();

						bRetryDownload=false;
						int nWait;
						do
						{
							// WaitAny returns the index of the signalled handle or WaitTimeout
							nWait=WaitHandle.WaitAny(aWhs,nAgeOut,true);

							// Check if we just timed out
							if(nWait==WaitHandle.WaitTimeout)
							{
								// Make sure we haven't been updated since the last timeout
								if(FileDownload.TimeSinceLastActivity.TotalMilliseconds>nAgeOut)
								{
									FileDownload.Cancel();
									bRetryDownload=true;
								}
							}

							// Chop off the bits, we're only interested in knowing the handle index
							if(nWait>=128) nWait-=128;

							// Check for the abort
							if(nWait==1)
							{
								FileDownload.Cancel();
								// Don't try and download any more
								return;
							}

							// Keep going until we were successful
						}
						while(!bRetryDownload && nWait!=0);

						// If we didn't alreeady retry then check it
						bRetryDownload|=FileDownload.Error;
					}
		
					catch(System.Exception ex)
					{
						// Tell the control why, as a failed download does
						OnDownloadError(ex);
						// Construction errors, such as a malformed URL, are reported the same way
						// as a transfer error and then count as a failed attempt.
						bRetryDownload=true;
					}
				}
				else bRetryDownload=true;

				// Example with two sources that always fail: index 0 is tried with timeouts 1000,
				// 2000 and 4000. Then the counter and timeout reset and index 1 gets the same
				// three tries. The loop then ends with the retry flag still set.
				nRetry++;
				nAgeOut*=2;
				if(nRetry>=mc_nRetryCount)
				{
					nRetry=0;
					nAgeOut=mc_nInitialTimeOut;
					nIndex++;
				}
			}
			while(nIndex<nSources && bRetryDownload!=false);

			// Tell the control that we're done
			if(m_CallbackControl!=null && m_CallbackControl.Created) 
				m_CallbackControl.BeginInvoke(
					new EndMultisourceDownloadDelegate(m_Callbacks.EndMultisourceDownload),
					new object[]{!bRetryDownload,m_strDestination});
		}

		// ---------------------------------------------------------------------
		// Switch redirection methods for callbacks

		private void OnBeginDownload(Uri uriSource,string strDestination)
		{
			// The forwarding handlers run on the transfer's thread and post rather than call. They
			// drop the event when the control's handle has not been created or no longer exists.
			if(m_CallbackControl!=null && m_CallbackControl.Created) 
				m_CallbackControl.BeginInvoke(
					new BeginDownloadDelegate(m_Callbacks.BeginDownload),
					new object[]{uriSource,strDestination});
		}

		private void OnDownloadError(System.Exception ex)
		{
			if(m_CallbackControl!=null && m_CallbackControl.Created) 
				m_CallbackControl.BeginInvoke(
					new DownloadErrorDelegate(m_Callbacks.DownloadError),
					new object[]{ex});
		}

		private void OnEndDownload(bool bSuccess)
		{
			if(m_CallbackControl!=null && m_CallbackControl.Created) 
				m_CallbackControl.BeginInvoke(
					new EndDownloadDelegate(m_Callbacks.EndDownload),
					new object[]{bSuccess});
		}

		private void OnDownloadResponseReceived(int nTotalBytes)
		{
			if(m_CallbackControl!=null && m_CallbackControl.Created) 
				m_CallbackControl.BeginInvoke(
					new ResponseReceivedDelegate(m_Callbacks.ResponseReceived),
					new object[]{nTotalBytes});
		}

		private void OnBytesReceived(int nBytesReceived, int nTotalBytes)
		{
			if(m_CallbackControl!=null && m_CallbackControl.Created) 
				m_CallbackControl.BeginInvoke(
					new BytesReceivedDelegate(m_Callbacks.BytesReceived),
					new object[]{nBytesReceived,nTotalBytes});
		}
	}
}
