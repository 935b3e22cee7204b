/*
 * Holds the parsed contents of a PAD manifest: a three-part version, change text, an ordered list
 * of installer download URLs and the update sources that locate a newer manifest. Both
 * constructors go through Init, which throws UpdateManifestException when the version, the
 * download URLs or the manifest URL are missing, so every constructed instance has a version and
 * at least one URL. A local instance finds its remote counterpart through
 * GetFirstReferencedUpdateManifest, and versions are compared with IsNewerThan. The download
 * methods hand the URL list either to a modal download dialog or to a background
 * MultisourceDownload.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Text.RegularExpressions;

using System.Collections;
using System.Collections.Specialized;

using System.Windows.Forms;
using log4net;

namespace MeldeNex.Setup.AutoUpdater
{
	/// <summary>
	/// Manages the update manifest file. Files are loaded into the class and the data can be viewed
	/// as properties.
	/// </summary>
	internal class UpdateManifest
	{
		/// <summary>
		/// Major, minor and build parts of the version; any part absent from the text stays 0.
		/// </summary>
		protected int				m_nVersionA;
		protected int				m_nVersionB;
		protected int				m_nVersionC;

		/// <summary>
		/// IUpdateSource objects that GetFirstReferencedUpdateManifest tries in order; Init adds
		/// exactly one HTTP source.
		/// </summary>
		protected ArrayList				m_UpdateSources;
		/// <summary>
		/// Installer URLs in manifest order, with empty entries skipped; never empty once Init has
		/// succeeded.
		/// </summary>
		protected StringCollection		m_DownloadUrls;
		protected string				m_strProgramChangeInfo;

		/// <summary>
		/// Constructs a new instance of UpdateManifest using the supplied XML manifest file.
		/// </summary>
		/// <param name="strFilename">Path to a valid update manifest file.</param>
		/// <exception cref="UpdateManifestException">If an error occurs opening the file or parsing the XML.</exception>
		public UpdateManifest(string strFilename)
		{
			XmlDocument xmlManifest = new XmlDocument();
			// With no resolver, loading does not fetch DTDs or external entities.
			xmlManifest.XmlResolver = null;
			try
			{
				xmlManifest.Load(strFilename);
				// XmlException from loading becomes UpdateManifestException naming the file; the
				// UpdateManifestException errors that Init throws pass through unchanged.
				Init(xmlManifest, strFilename);
			}
			catch (XmlException ex)
			{
				throw new UpdateManifestException(strFilename, "Error loading manifest", ex);
			}
		}

		/// <summary>
		/// Initializes a new instance of UpdateManifest using the XML supplied in the parameter.
		/// </summary>
		/// <param name="xmlManifest">An XmlDocument which containst the manifest</param>
		/// <param name="strFilename"></param>
		public UpdateManifest(XmlDocument xmlManifest, string strFilename)
		{
			Init(xmlManifest, strFilename);
		}

		/// <summary>
		/// Called by the constructor to initialize the structure.
		/// </summary>
		private void Init(XmlDocument xmlManifest, string strFilename)
		{
			// Reset so that a missing minor or build part reads as 0.
			m_nVersionA = 0;
			m_nVersionB = 0;
			m_nVersionC = 0;

			// Parse and set the version string based on the PAD file - I haven't decided
			// whether this should use the Version class instead
			XmlNode node = xmlManifest.SelectSingleNode("/XML_DIZ_INFO/Program_Info/Program_Version/text()");
			if (node == null)
			{
				throw new UpdateManifestException(strFilename, "Version information is missing");
			}

			// With ExplicitCapture only the named groups capture, numbered 1 to 3 for A, B and C.
			// The pattern is unanchored, so the first run of digits is used: "Version 2.10 beta"
			// gives A=2, B=10 and no C, i.e. 2.10.0. Each part has at most five digits, so
			// Int32.Parse cannot overflow.
			Regex rgVersion = new Regex(@"\s?(?'A'[0-9]{1,5})(\.(?'B'[0-9]{1,5})(\.(?'C'[0-9]{1,5}))?)?\s?",
				RegexOptions.ExplicitCapture);
			Match matchVersion = rgVersion.Match(node.InnerText);

			// Attempts to parse the version number
			if (matchVersion.Success)
			{
				if ((matchVersion.Groups.Count > 1) && matchVersion.Groups[1].Success)
				{
					m_nVersionA = Int32.Parse(matchVersion.Groups[1].Value);
				}
				else
				{
					throw new UpdateManifestException(strFilename, "Version information is invalid");
				}
				// Minor and build are optional groups; when they do not match, the fields keep 0.
				if ((matchVersion.Groups.Count > 2) && matchVersion.Groups[2].Success)
				{
					m_nVersionB = Int32.Parse(matchVersion.Groups[2].Value);
				}
				if ((matchVersion.Groups.Count > 3) && matchVersion.Groups[3].Success)
				{
					m_nVersionC = Int32.Parse(matchVersion.Groups[3].Value);
				}

				// Version is set
			}
			else
			{
				throw new UpdateManifestException(strFilename, "Version number could not be deciphered");
			}

			// Set the change info
			node = xmlManifest.SelectSingleNode("/XML_DIZ_INFO/Program_Info/Program_Change_Info/text()");
			// Change text is optional and becomes an empty string when it is missing.
			m_strProgramChangeInfo = ((node != null) ? node.InnerText : string.Empty);

			// Primary, secondary, and additional download URLs
			m_DownloadUrls = new StringCollection();
			XmlNode nodeDownloadUrls = xmlManifest.SelectSingleNode("/XML_DIZ_INFO/Web_Info/Download_URLs");
			if (nodeDownloadUrls != null)
			{
				// URLs are collected in a fixed priority order, primary first, and blank entries
				// are skipped; NewFilename later takes its name from whichever URL comes first.
				node = nodeDownloadUrls.SelectSingleNode("Primary_Download_URL");
				if ((node != null) && (node.InnerText != String.Empty))
					m_DownloadUrls.Add(node.InnerText);
			
				node = nodeDownloadUrls.SelectSingleNode("Secondary_Download_URL");
				if ((node != null) && (node.InnerText != String.Empty))
					m_DownloadUrls.Add(node.InnerText);

				node = nodeDownloadUrls.SelectSingleNode("Additional_Download_URL_1");
				if ((node != null) && (node.InnerText != String.Empty))
					m_DownloadUrls.Add(node.InnerText);

				node = nodeDownloadUrls.SelectSingleNode("Additional_Download_URL_2");
				if ((node != null) && (node.InnerText != String.Empty))
					m_DownloadUrls.Add(node.InnerText);
			}
			// At least one URL is required, because every download path reads this list.
			if (m_DownloadUrls.Count == 0)
			{
				throw new UpdateManifestException(strFilename, "No URLs to download the source file were found");
			}

			m_UpdateSources = new ArrayList();

			// HTTP update source
			node = xmlManifest.SelectSingleNode("/XML_DIZ_INFO/Web_Info/Application_URLs/Application_XML_File_URL");
			if (node == null)
			{
				throw new UpdateManifestException(strFilename, "Update manifest is missing");
			}
			// The manifest URL must be absolute to parse here; HttpUpdateSource then rejects any
			// scheme other than http or https.
			Uri uriUpdateManifest = new Uri(node.InnerText);
			m_UpdateSources.Add(new HttpUpdateSource(uriUpdateManifest, strFilename));
		}

		public UpdateManifest GetFirstReferencedUpdateManifest(bool bSuppressTracking, ILog Log)
		{
			// Sources are tried in list order and the first one that downloads successfully is
			// parsed. A parse failure throws instead of moving on to the next source.
			foreach (IUpdateSource updateSource in m_UpdateSources)
			{
				if (updateSource.ManifestExists(bSuppressTracking, Log))
				{
					return updateSource.CreateManifest();
				}
			}

			return null;
		}

		public string DownloadUpdate(IWin32Window owner)
		{
			// Downloads into the user's temporary folder and returns the dialog's FileName only
			// when the dialog closes with OK; otherwise returns null.
			string strDestination = Path.GetTempPath();
			using (frmDownloadUpdate frmDownload = new frmDownloadUpdate(m_DownloadUrls, strDestination))
			{
				if (frmDownload.ShowDialog() == DialogResult.OK)
				{
					return frmDownload.FileName;
				}
			}
			return null;
		}

		public bool DownloadUpdate(IWin32Window owner, string strDestination)
		{
			// Blocks until the modal dialog, owned by the given window, closes; only an OK result
			// counts as success.
			using (frmDownloadUpdate frmDownload = new frmDownloadUpdate(m_DownloadUrls, strDestination))
				return frmDownload.ShowDialog(owner) == DialogResult.OK;
		}

		/// <summary>
		/// Starts downloading the update for the application. The download begins in the background.
		/// </summary>
		/// <param name="strDestination">The path to store the downloaded file</param>
		/// <param name="CallbackControl">The control to use to callback into the UI thread. This needs to be a Control which is the parent window of the current UI.</param>
		/// <param name="Callbacks">Instance of IMultisourceDownloadCallbacks</param>
		/// <returns>An IAbortableOperation instance with which can be used to track state or abort the update.</returns>
		public IAbortableOperation BeginUpdateDownload(string strDestination, Control CallbackControl, 
			IMultisourceDownloadCallbacks Callbacks)
		{
			if (strDestination == null)
			{
				throw new ArgumentNullException("strDestination");
			}
			if (CallbackControl == null)
			{
				throw new ArgumentNullException("CallbackControl");
			}
			if (Callbacks == null)
			{
				throw new ArgumentNullException("Callbacks");
			}
			// Checked here so that an invalid destination fails at once rather than inside the
			// background download.
			if (strDestination.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
			{
				throw new ArgumentException("Download path contains invalid characters", "strDestination");
			}

			// The download is already running when the object is returned; the caller uses the
			// returned IAbortableOperation to track or cancel it.
			MultisourceDownload download = new MultisourceDownload(m_DownloadUrls, 
				strDestination, CallbackControl, Callbacks);
			download.BeginDownload();
			return download;
		}

		/// <summary>
		/// Returns a debug dump of the info contained in this instance of UpdateManifest.
		/// </summary>
		/// <returns>Debug dump of state.</returns>
		public override string ToString()
		{
			string strRet = "Update Manifest:\n";
			strRet += string.Format("  Version: {0}.{1}.{2}\n", m_nVersionA, m_nVersionB, m_nVersionC);
			strRet += string.Format("  Change info: {0}\n", m_strProgramChangeInfo);
			strRet += string.Format("  Number of sources: {0}\n", m_UpdateSources.Count);
			for (int i = 0; i < m_UpdateSources.Count; i++)
			{
				strRet += string.Format("    {0}. {1}", i, m_UpdateSources[i]);
			}
			strRet += string.Format("  Number of Urls: {0}\n", m_DownloadUrls.Count);
			for (int i = 0; i < m_DownloadUrls.Count; i++)
			{
				strRet += string.Format("    {0}. {1}", i, m_DownloadUrls[i]);
			}

			return strRet;
		}

		/// <summary>
		/// Provides access to the version number of this manifest file.
		/// </summary>
		public string Version
		{
			get
			{
				// Always three parts; for example, "2" in the manifest yields "2.0.0".
				return string.Format("{0}.{1}.{2}", m_nVersionA, m_nVersionB, m_nVersionC);
			}
		}

		/// <summary>
		/// The filename, as given by the manifest, of the new update file. *This contains
		/// the filename only, *not* the complete URL.*
		/// </summary>
		public string NewFilename
		{
			get
			{
				try
				{
					if (m_DownloadUrls.Count == 0)
					{
						return string.Empty;
					}
					return Path.GetFileName(m_DownloadUrls[0]);
				}
				catch(ArgumentException)
				{
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Provides access to the information about changes made to the program contained in this version.
		/// This information is not constrained by length, and could potentially contain multiple paragraphs.
		/// </summary>
		public string ProgramChangeInfo
		{
			get
			{
				return m_strProgramChangeInfo;
			}
		}

		/// <summary>
		/// Tests if the UpdateManifest instance has a higher version number than the one contained
		/// in the supplied parameter.
		/// </summary>
		/// <param name="test">The manifest to test to</param>
		/// <returns></returns>
		public bool IsNewerThan(UpdateManifest test)
		{
			// Compares part by part and stops at the first difference: 1.4.0 is newer than 1.3.9
			// at the minor part, while 1.3.9 is not newer than 1.3.9.
			if (m_nVersionA > test.m_nVersionA)
			{
				return true;
			}
			if (m_nVersionA < test.m_nVersionA)
			{
				return false;
			}
			if (m_nVersionB > test.m_nVersionB)
			{
				return true;
			}
			if (m_nVersionB < test.m_nVersionB)
			{
				return false;
			}
			return m_nVersionC > test.m_nVersionC;
		}
	}
}
