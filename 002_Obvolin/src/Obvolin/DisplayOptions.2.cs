using System;
using System.Windows.Forms;

namespace Obvolin
{
	/// <summary>
	/// This class gathers all display options of program
	/// </summary>
	public class DisplayOptions
	{
		private bool m_bShowExtractedData;
		private float m_fDetailZoom;

		/// <summary>
		/// Initializes a new instance of the DisplayOptions class.
		/// </summary>
		public DisplayOptions() 
		{
			m_bShowExtractedData = false; 
			// Default when nothing is loaded; Load falls back to 5 instead.
			m_fDetailZoom = 3f;
		}
		/// <summary>
		/// Whether or not to show the extracted data.
		/// </summary>
		public bool ShowExtractedData
		{
			set { m_bShowExtractedData = value; }
			get { return m_bShowExtractedData; }
		}
		/// <summary>
		/// Detail zoom factor.
		/// </summary>
		public float DetailZoom
		{
			set { m_fDetailZoom = value; }
			get { return m_fDetailZoom; }
		}
		/// <summary>
		/// Saves all options to the registry.
		/// </summary>
		/// <param name="keyParent"></param>
		public void Save(Microsoft.Win32.RegistryKey keyParent)
		{
			Microsoft.Win32.RegistryKey key = keyParent.CreateSubKey("Display options");

			// Stored as 1 or 0; Load reads only 1 as true.
			key.SetValue("Show extracted data", m_bShowExtractedData?1:0);
			// Written as a string in the current culture's number format; Load parses it with the
			// same culture.
			key.SetValue("Detail zoom", m_fDetailZoom);

			key.Close();
		}
		/// <summary>
		/// Performs the loading.
		/// </summary>
		/// <param name="keyParent"></param>
		public void Load(Microsoft.Win32.RegistryKey keyParent)
		{
			// open display options
			Microsoft.Win32.RegistryKey key = keyParent.OpenSubKey("Display options");
			
			if(key != null)
			{
				// This is outside the try, so a value that is not an integer throws out of Load.
				int nShowExtractedData = (int)key.GetValue("Show extracted data", 0);
				m_bShowExtractedData = (nShowExtractedData==1)?true:false;

				try
				{
					// A missing value yields "1", which passes the range check below.
					string strDetailZoom = (string)key.GetValue("Detail zoom", "1");
					double dDetailZoom;

					if(Double.TryParse(
						strDetailZoom, 
						System.Globalization.NumberStyles.Float|System.Globalization.NumberStyles.AllowDecimalPoint,
						System.Globalization.NumberFormatInfo.CurrentInfo,
						out dDetailZoom))
					{
						m_fDetailZoom = (float)dDetailZoom;
					}
					else
					{
						m_fDetailZoom = 5f;
					}

					// Valid range is 1 to 20 inclusive; 0.5 or 25 becomes 5.
					if(m_fDetailZoom<1 ||
						m_fDetailZoom>20)
					{
						m_fDetailZoom = 5f;
					}
				}
				catch(Exception e)
				{
					if(e is InvalidCastException ||
						e is ArgumentNullException ||
						e is FormatException ||
						e is OverflowException )
					{
						m_fDetailZoom = 5f;
					}
					else
					{
						throw;
					}
				}

				key.Close();
			}
		}
	}
}
