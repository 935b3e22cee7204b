/*
 * AsyncFileDownload has a matching public Cancel, though the shown class does not declare this
 * interface.
 */
namespace MeldeNex.Setup.AutoUpdater
{
    /// <summary>
    /// This interface is the common interface implemented by an abortable operation.
    /// This could be something on the local computer, or through a remote Web service
    /// </summary>
    public interface IAbortableOperation
    {
        void Cancel();
    }
}
