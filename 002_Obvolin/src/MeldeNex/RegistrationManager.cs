/*
 * Keeps a user name and serial number as two values under a "Registration" subkey of a
 * caller-given registry root, and by default under the application's per-user data key.
 * PromptForRegistration reads the stored values into a registration dialog and writes them back
 * through SetRegistration only when that dialog returns OK. ClearRegistration deletes both values
 * after a Yes confirmation, leaving the subkey in place. RegisterOnline reads an order URL from an
 * XML file beside the executable and opens it in a browser.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;

namespace MeldeNex
{
	namespace Registration
	{
		/// <summary>
		/// Low level registration code.  This code
		/// is very sensitive to change because it is stored in the users local
		/// registry.
		/// </summary>
		public class RegistrationManager
		{
			/// <summary>
			/// Every read and write looks up these exact names, so renaming one leaves
			/// registrations already stored on a machine unreadable.
			/// </summary>
			const string mc_strRegistrationValue = "SerialNumber";
			const string mc_strUserName = "RegisteredUser";
			const string mc_strRegistryKey = "Registration";

			public static string GetRegisteredUser( RegistryKey rkRoot )
			{
				return GetRegistryValue( rkRoot, mc_strUserName );
			}

			public static string GSN( RegistryKey rkRoot )
			{
				return GetRegistryValue( rkRoot, mc_strRegistrationValue );
			}

			/// <summary>
			/// Opens the subkey read-only and returns the value as text; a missing subkey, a
			/// missing value or any exception all give string.Empty, so callers see the same empty
			/// string in each case.
			/// </summary>
			private static string GetRegistryValue( RegistryKey rkRoot,
													string strValueName )
			{
				RegistryKey rkReg = null;
				try
				{
					rkReg = rkRoot.OpenSubKey( mc_strRegistryKey );
					if ( rkReg == null )
					{
						return string.Empty;
					}
					object oValue = rkReg.GetValue( strValueName );
					if ( oValue == null )
					{
						return string.Empty;
					}
					return oValue.ToString();
				}
				catch ( System.Exception )
				{
				}
				finally
				{
					// Runs on every path, including the early returns inside try, so the opened
					// key is always closed.
					if ( rkReg != null )
					{
						rkReg.Close();
					}
				}
				return string.Empty;
			}

			public static bool PromptForRegistration( int nCode )
			{
				return PromptForRegistration( Application.UserAppDataRegistry,
											  nCode );
			}

			/// <summary>
			/// CreateSubKey makes the subkey if it is absent, so an unregistered user still gets
			/// the dialog; cancelling it returns false and writes nothing.
			/// </summary>
			public static bool PromptForRegistration(
						RegistryKey rkApplicationRoot, int nCode )
			{
				string strSerial;
				RegistryKey rkReg = null;
				try
				{
					using ( rkReg = rkApplicationRoot.CreateSubKey(mc_strRegistryKey) )
					{
						if ( rkReg == null )
						{
							MessageBox.Show( "Unable to create registry entries" );
							return false;
						}
						object oSN = rkReg.GetValue( mc_strRegistrationValue );
						strSerial = ( oSN == null ) ? string.Empty: oSN.ToString();
					}
					// The using block has already closed the key here, so no registry handle stays
					// open while the modal dialog waits.
					frmRegistration frm = new frmRegistration( nCode );
					frm.UserName = GetRegisteredUser( rkApplicationRoot );
					frm.SerialNumber = strSerial;
					if ( frm.ShowDialog() == DialogResult.OK )
					{
						SetRegistration( rkApplicationRoot, frm.UserName,
										 frm.SerialNumber );
						return true;
					}
				}
				finally
				{
					if ( rkReg != null )
					{
						rkReg.Close();
					}
				}
				return false;
			}

			/// <summary>
			/// CreateSubKey opens the subkey writable, creating it if needed, and both values are
			/// overwritten.
			/// </summary>
			public static void SetRegistration( RegistryKey rkApplicationRoot,
												string strUser, string strSerial )
			{
				using ( RegistryKey rkReg = rkApplicationRoot.CreateSubKey(mc_strRegistryKey) )
				{
					rkReg.SetValue( mc_strRegistrationValue, strSerial );
					rkReg.SetValue( mc_strUserName, strUser );
				}
			}

			public static void ClearRegistration( IWin32Window wndOwner )
			{
				ClearRegistration( wndOwner, Application.UserAppDataRegistry );
			}

			public static void ClearRegistration( IWin32Window wndOwner,
												  RegistryKey rkApplicationRoot )
			{
				RegistryKey rkReg = null;

				// Button2 makes No the default, so pressing Enter does not clear anything.
				if ( MessageBox.Show( wndOwner,
					 "Clear license information on this computer?",
					 "Clear Registration",
					 MessageBoxButtons.YesNo,
					 MessageBoxIcon.Question,
					 MessageBoxDefaultButton.Button2 ) == DialogResult.Yes )
				{
					rkReg = rkApplicationRoot.OpenSubKey( mc_strRegistryKey,
													   true );
					if ( rkReg != null )
					{
						// Passing false makes an absent value a no-op instead of an exception.
						rkReg.DeleteValue( mc_strRegistrationValue, false );
						rkReg.DeleteValue( mc_strUserName, false );
					}
				}

			}

			/// <summary>
			/// Nothing happens if the XML file or the URL node is missing; for example, MyApp.exe
			/// is paired with MyApp.xml in the same folder.
			/// </summary>
			public static void RegisterOnline()
			{
				XmlDocument xd;
				string s = System.IO.Path.ChangeExtension(
									Application.ExecutablePath, "xml" );

				if ( System.IO.File.Exists( s ) )
				{
					xd = new XmlDocument();
					// A null resolver stops the loader from fetching external DTDs or entities
					// referenced by the file.
					xd.XmlResolver = null;
					xd.Load( s );
					XmlNode n = xd.SelectSingleNode(
						"/XML_DIZ_INFO/Web_Info/" + 
						"Application_URLs/Application_Order_URL/text()" );
					if ( n != null )
					{
						Shell.WebBrowser.ShowUrl( new Uri( n.Value ) );
					}
				}
			}
		}
	}

}
