/*
 * Progress callbacks for a multi-source download; the per-source methods match AsyncFileDownload's
 * event signatures one for one, and frmDownloadUpdate implements them all.
 */
using System;

namespace MeldeNex.Setup.AutoUpdater
{
    /// <summary>
    /// This is the download progress callback interface. It is an interface instead of
    /// a set of delegates, so much of this needs to have blank implementation unless
    /// implemented by the application
    /// </summary>
    public interface IMultisourceDownloadCallbacks
    {

        /// <summary>
        /// Called once before any download actually occurs
        /// </summary>
        void BeginMultisourceDownload(int nSources);


        /// <summary>
        /// Called at the beginning of every individual subdownload
        /// </summary>
        void BeginDownload(System.Uri uriSource, string strDestination);
        /// <summary>
        /// frmDownloadUpdate shows this as nTotalBytes / 1024, so an unknown length of -1 appears
        /// as 0 KB.
        /// </summary>
        void ResponseReceived(int nTotalBytes);

        /// <summary>
        /// This will be called fairly frequently as new data is added to the local file
        /// </summary>
        void BytesReceived(int nBytesReceived, int nTotalBytes);


        /// <summary>
        /// frmDownloadUpdate leaves EndDownload empty and reacts only to EndMultisourceDownload.
        /// </summary>
        void EndDownload(bool bSuccess);
        void DownloadError(Exception ex);

        /// <summary>
        /// Called once when the entire multisource dowload is completed
        /// </summary>
        void EndMultisourceDownload(bool bSuccess, string strDownloadDestination);
    }
}
