/*
 * Internal contract pairing a manifest existence check, given a tracking flag and a log, with
 * manifest creation.
 */
using log4net;

namespace MeldeNex.Setup.AutoUpdater
{
	/// <summary>
	/// This interface is implemented by any item in a search list that can provide
	/// an update file and manifest for an application.
	/// </summary>
	internal interface IUpdateSource
	{
        bool ManifestExists(bool bSuppressTracking, ILog Log);
        UpdateManifest CreateManifest();
	}
}
