/*
 * Reads a 64-bit sort order from the Components subkey of the given registry root by joining two
 * 32-bit values into one long. Any exception is written to the debug output, and the method then
 * returns 0.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;

namespace MeldeNex.Editor.Helpers
{
	public class ComponentManager
	{
		private const string mc_strComponentsKey	= "Components";

		private const string mc_strSort1Value		= "Sort1";
		private const string mc_strSort2Value		= "Sort2";

		public static long LoadSortOrder(RegistryKey		rkRoot)
		{
			// Defaults
			RegistryKey		rkComponents	= null;
			long			lSort			= 0;

			try
			{
				rkComponents	=	rkRoot.OpenSubKey(mc_strComponentsKey);
				if	(rkComponents	!=	null)
				{
					long			lSort1;
					long			lSort2;

					// GetValue returns an object, and this cast expects a 32-bit DWORD. A missing
					// value reads as 0, while a value of another type throws and is caught below.
					lSort1			= (int)rkComponents.GetValue(mc_strSort1Value, 0);
					lSort2			= (int)rkComponents.GetValue(mc_strSort2Value, 0);
					// Sort1 fills the high 32 bits and Sort2 the low 32. The mask drops sign
					// extension, so Sort1 = 1 and Sort2 = -1 give 0x00000001FFFFFFFF.
					lSort			= (lSort1 & 0xffffffff) << 32;
					lSort			|= lSort2 & 0xffffffff;
				}
			}
			catch (System.Exception e)
			{
				System.Diagnostics.Debug.WriteLine(e.ToString());
			}
			finally
			{
				// Closing in finally releases the subkey handle on the error path too.
				if	(rkComponents !=	null)
				{
					rkComponents.Close();
				}
			}
					
			return lSort;
		}

	}
}
