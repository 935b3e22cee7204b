using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace MRUManager
{
	/// <summary>
	/// Keeps the most recently used files, newest first, in the registry and in a Recent Files
	/// menu. Choosing one hands it to the client through IMRUClient.OpenMRUFile.
	/// </summary>
	public class MRUManager : IEnumerable
	{
		private const string mc_strRegistryKey = "Recent File List";
		private const string mc_strValuePrefix = "File";
		private const int mc_nMaxFiles = 5;

		private IMRUClient m_Client;
		private MenuItem m_mnuRecent;
		private RegistryKey m_rkParent;
		private ArrayList m_alFiles = new ArrayList();

		public MRUManager(IMRUClient Client, MenuItem mnuRecent, RegistryKey rkParent)
		{
			m_Client = Client;
			m_mnuRecent = mnuRecent;
			m_rkParent = rkParent;

			using (RegistryKey rkList = m_rkParent.OpenSubKey(mc_strRegistryKey))
			{
				for (int nFile = 1; rkList != null && nFile <= mc_nMaxFiles; nFile++)
				{
					string strFile = rkList.GetValue(mc_strValuePrefix + nFile) as string;
					if (strFile != null && strFile.Length > 0)
						m_alFiles.Add(strFile);
				}
			}
			UpdateMenu();
		}

		/// <summary>
		/// Puts the file at the top of the list.
		/// </summary>
		public void Add(string strFile)
		{
			strFile = Path.GetFullPath(strFile);
			Remove(strFile);
			m_alFiles.Insert(0, strFile);
			if (m_alFiles.Count > mc_nMaxFiles)
				m_alFiles.RemoveAt(mc_nMaxFiles);
			Save();
		}

		public void Remove(string strFile)
		{
			for (int nFile = m_alFiles.Count - 1; nFile >= 0; nFile--)
			{
				if (string.Compare((string)m_alFiles[nFile], strFile, true) == 0)
					m_alFiles.RemoveAt(nFile);
			}
			Save();
		}

		public IEnumerator GetEnumerator()
		{
			return m_alFiles.GetEnumerator();
		}

		/// <summary>
		/// The path shortened to at most nMaxChars characters by replacing folders in its middle
		/// with "...", keeping the file name.
		/// </summary>
		public string GetDisplayName(string strFile, int nMaxChars)
		{
			if (strFile.Length <= nMaxChars)
				return strFile;
			string strName = Path.GetFileName(strFile);
			string strRoot = strFile.Substring(0, strFile.Length - strName.Length);
			int nKeep = nMaxChars - strName.Length - 3;
			if (nKeep <= 0)
				return strName;
			return strRoot.Substring(0, nKeep) + "..." + Path.DirectorySeparatorChar + strName;
		}

		public void OpenFile(string strFile)
		{
			m_Client.OpenMRUFile(strFile);
		}

		private void Save()
		{
			using (RegistryKey rkList = m_rkParent.CreateSubKey(mc_strRegistryKey))
			{
				for (int nFile = 1; nFile <= mc_nMaxFiles; nFile++)
				{
					if (nFile <= m_alFiles.Count)
						rkList.SetValue(mc_strValuePrefix + nFile, m_alFiles[nFile - 1]);
					else
						rkList.DeleteValue(mc_strValuePrefix + nFile, false);
				}
			}
			UpdateMenu();
		}

		private void UpdateMenu()
		{
			if (m_mnuRecent == null)
				return;
			m_mnuRecent.MenuItems.Clear();
			for (int nFile = 0; nFile < m_alFiles.Count; nFile++)
			{
				string strFile = (string)m_alFiles[nFile];
				MenuItem mi = new MenuItem(string.Format("&{0} {1}", nFile + 1, GetDisplayName(strFile, 60)));
				mi.Click += delegate(object sender, EventArgs e) { OpenFile(strFile); };
				m_mnuRecent.MenuItems.Add(mi);
			}
			m_mnuRecent.Enabled = m_alFiles.Count > 0;
		}
	}
}
