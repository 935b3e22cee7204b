namespace MeldeNex.Setup.AutoUpdater
{
    /// <summary>
    /// This becomes the callback interface, implemented by the application that is requesting
    /// and update. It provides the opportunity to intervene and exit normally before a file
    /// download for updating begins.
    /// </summary>
    public interface IApplicationUpdate
    {
        /// <summary>
        /// Normally EndDownload() can be implemented by the application to
        /// execute actual call to EndDialog() to cause the dialog to exit,
        /// but if the application needs to prepare in some way before
        /// the dialog is exited, it can return false and call EndDialog()
        /// at a later time.
        /// </summary>
        /// <returns>If Download is to continue to exit normally, return true
        /// (the default behavior) otherwise return false if the actual exit
        /// will be called by the application at a later time. In this case,
        /// the application takes on the responsibility of doing so.</returns>
        bool ExitApplication();
    }
}
