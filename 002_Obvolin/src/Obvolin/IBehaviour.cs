/*
 * Tests whether an object lies at an image-space point, filling Result, and supplies an editor for
 * a hit.
 */
using System.Drawing;

namespace Obvolin
{
	public interface IBehaviour
	{
		bool HitTest (object oTestObject, PointF ptCursor, ref HitResult Result);
		IEditor GetEditor (HitResult Hit, UndoManager UndoEngine);
	}

}
