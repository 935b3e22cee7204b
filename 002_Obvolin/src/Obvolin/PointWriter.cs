/*
 * Writes a PointF as "x" and "y" attributes in XmlConvert's culture-invariant number format, so an
 * element must already be open on xmlDoc.
 */
using System.Drawing;
using System.Xml;

namespace Obvolin
{
	public class PointWriter
	{
		public PointWriter ()
		{
		}

		public static void WritePointAsAttribute (XmlTextWriter xmlDoc, PointF pt)
		{
			xmlDoc.WriteAttributeString ("x", XmlConvert.ToString(pt.X));
			xmlDoc.WriteAttributeString ("y", XmlConvert.ToString(pt.Y));
		}
	}
}
