/*
 * Holds two display settings, which default to hidden extracted data and a zoom of 3. Save and
 * Load store and read them under a "Display options" registry subkey.
 */
using System;
using Microsoft.Win32;

namespace Obvolin
{
	/// <summary>
	/// Summary description for DisplayOptions.
	/// </summary>
	public class DisplayOptions
	{
		bool m_bShowExtractedData;
		float m_fDetailZoom;
		public DisplayOptions() {
			m_bShowExtractedData = false;
			m_fDetailZoom = 3.0f;
		}
        
		public bool ShowExtractedData
		{
			get { return m_bShowExtractedData; }
			set { m_bShowExtractedData = value; }
		}
		public float DetailZoom
		{
			get { return m_fDetailZoom; }
			set { m_fDetailZoom = value; }
		}

		public void Save( RegistryKey keyParent ) {
			RegistryKey key = keyParent.CreateSubKey( "Display options" );
			key.SetValue( "Show extracted data", (m_bShowExtractedData) ? 1 : 0 );
			// A float is neither an int nor a string, so the registry stores it as text, and Load
			// reads it back as a string.
			key.SetValue( "Detail zoom", m_fDetailZoom );
			key.Close();
		}
		public void Load( RegistryKey keyParent ) {
			// If the subkey is missing, the constructor defaults stay.
			RegistryKey key = keyParent.OpenSubKey( "Display options" );
			if (key != null)
			{
				int nShowExtractedData;
				nShowExtractedData = (int)key.GetValue( "Show extracted data", 0 );
				m_bShowExtractedData = ( nShowExtractedData == 1 );
				try
				{
					// A missing value reads as "1". Parsing uses the current culture, which
					// matches the ToString used when saving.
					string strDetailZoomTry = (string)key.GetValue( "Detail zoom", "1" );
					
					double dDetailZoomTry;
					if (double.TryParse( strDetailZoomTry, 
						System.Globalization.NumberStyles.Float, 
						System.Globalization.NumberFormatInfo.CurrentInfo, 
						out dDetailZoomTry ) ) {
						m_fDetailZoom = (float)dDetailZoomTry;
					}
					else
					{
						m_fDetailZoom = 5f; //default detail zoom value
					}

					// A zoom outside 1 to 20 falls back to 5, just as an unparseable one does.
					if( m_fDetailZoom < 1 || m_fDetailZoom > 20 ) {
						m_fDetailZoom = 5f; //default detail zoom value
					}
				}
				catch (Exception ex) //InvalidCast, FormatException
				{
					// Only these conversion errors reset the zoom. Anything else is rethrown.
					if (ex is InvalidCastException
						|| ex is ArgumentNullException
						|| ex is FormatException
						|| ex is OverflowException)
						m_fDetailZoom = 5f; //default detail zoom value
					else
					// this is really an error and should fall through
						throw;
				}

				key.Close();
			}
		}
	}
}
