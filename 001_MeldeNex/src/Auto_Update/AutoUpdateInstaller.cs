/*
 * Runs during setup to take the CompanyRoot, AppRoot and Version parameters, check them, and make
 * sure the per-user registry path Software\<company>\<app>\<major>.0\Components exists. Into that
 * key it writes two 64-bit values, each split into two 32-bit DWORDs: the tick count captured when
 * the installer was built XORed with a fixed mask, and the same ticks unmasked. A pair is written
 * only when both of its values are absent, so a repeat install keeps the first recorded pair.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Security.Principal;
using System.Configuration.Install;
using Microsoft.Win32;

namespace Auto_Update
{
	[RunInstaller(true)]
	public class AutoUpdateInstaller : Installer
    {
        /// <summary>
        /// The stored masked ticks can only be turned back into the tick count with this same
        /// constant, since XOR is its own inverse.
        /// </summary>
        const long m_clComponentMask = 2210266366181557885L;
        const string m_cstrUpdateSection = "Update";
        const string m_cstrAvailable = "Available Components";
        const string m_cstrUpdate = "Components";
        const string m_cstrSortH = "Sort1";
        const string m_cstrSortL = "Sort2";
        long m_lComponents;
        string m_strCompanyRoot;
        string m_strAppRoot;
        string m_strVersion;
        /// <summary>
        /// This is captured once, when the installer object is constructed, so both stored pairs
        /// derive from one tick value.
        /// </summary>
        long m_lLastUpdate = System.DateTime.Now.Ticks;
        bool m_bCompanyCreated = false;
        bool m_bAppCreated = false;
        bool m_bVersionCreated = false;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

		public AutoUpdateInstaller()
		{
			// This call is required by the Designer.
			InitializeComponent();
            // This field holds the masked form, while Install keeps the unmasked ticks in its
            // local lComponents.
            m_lComponents = m_lLastUpdate;
            m_lComponents ^= m_clComponentMask;
        }

        public override void Install(IDictionary stateSaver)
        {
            RegistryKey key;
            RegistryKey parent;
            int iComponents;
            long lComponents;

            base.Install(stateSaver);

            m_strCompanyRoot = Context.Parameters["CompanyRoot"];
            m_strAppRoot = Context.Parameters["AppRoot"];
            m_strVersion = Context.Parameters["Version"];
            // The company and application names must be 1 to 100 characters long and the version
            // must not be empty; otherwise the failure is logged and the exception aborts the
            // install.
            if ( m_strCompanyRoot == null || m_strCompanyRoot.Length == 0 || m_strCompanyRoot.Length > 100 ||
                m_strAppRoot == null || m_strAppRoot.Length == 0 || m_strAppRoot.Length > 100 ||
                m_strVersion == null || m_strVersion.Length == 0 )
            {
                Context.LogMessage("Invalid data passed to AutoUpdateInstaller");
                throw new System.ApplicationException("A problem exists with the installer");
            }

            // Only the major number is kept. For example, "3.7.1" gives groups "3" and "7" and
            // becomes "3.0", so all minor releases of one major version share a key. A bare "3"
            // does not match and is rejected.
            Regex verRegex = new Regex(@"([0-9]+)\.([0-9]+)", RegexOptions.None);
            lComponents = m_lLastUpdate;
            Match m = verRegex.Match( m_strVersion );
            if ( m.Success && 3 == m.Groups.Count && m.Groups[1].Success && m.Groups[2].Success )
            {
                m_strVersion = string.Format( "{0}.{1}", m.Groups[1].Value, 0 );
            }
            else
            {
                Context.LogMessage(string.Format("Invalid version information ({0}) specified for AutoUpdateInstaller", m_strVersion));
                throw new System.ApplicationException("A problem exists with the installer");
            }

            parent = Registry.CurrentUser;
            // At this level and at each deeper one, if the key can be neither opened for writing
            // nor created, Install returns without writing any values.
            key = parent.OpenSubKey("Software", true);
            if (key == null)
                return;

            parent = key;
            key = parent.OpenSubKey(m_strCompanyRoot, true);
            if (key == null)
            {
                key = parent.CreateSubKey(m_strCompanyRoot);
                // This records that this install created the key rather than finding an existing
                // one.
                m_bCompanyCreated = (key != null);
            }
            if (key == null)
                return;

            parent = key;
            key = parent.OpenSubKey(m_strAppRoot, true);
            if (key == null)
            {
                key = parent.CreateSubKey(m_strAppRoot);
                m_bAppCreated = (key != null);
            }
            if (key == null)
                return;

            parent = key;
            key = parent.OpenSubKey(m_strVersion, true);
            if (key == null)
            {
                key = parent.CreateSubKey(m_strVersion);
                m_bVersionCreated = (key != null);
            }
            if (key == null)
                return;

            parent = key;
            key = parent.OpenSubKey(m_cstrUpdate, true);
            if (key == null)
                key = parent.CreateSubKey(m_cstrUpdate);
            if (key == null)
                return;

            // The check needs both values absent, so a reinstall leaves an existing pair
            // untouched.
            if (key.GetValue(m_cstrAvailable, null) == null &&
                key.GetValue(m_cstrUpdate, null) == null)
            {
                // The low 32 bits go under "Available Components" and the high 32 bits under
                // "Components". The int cast keeps the bit pattern, so a half can show as a
                // negative DWORD.
                iComponents = (int)(m_lComponents & 0xffffffff);
                key.SetValue(m_cstrAvailable, iComponents);
                iComponents = (int)(m_lComponents >> 32);
                key.SetValue(m_cstrUpdate, iComponents);
            }
            if (key.GetValue(m_cstrSortL, null) == null &&
                key.GetValue(m_cstrSortH, null) == null)
            {
                // The unmasked ticks are stored the same way, with the low half under Sort2 and
                // the high half under Sort1.
                iComponents = (int)(lComponents & 0xffffffff);
                key.SetValue(m_cstrSortL, iComponents);
                iComponents = (int)(lComponents >> 32);
                key.SetValue(m_cstrSortH, iComponents);
            }
            key.Close();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
