/*
 * Position access for a point of a Series: ValidatePosition can be checked before SetPosition, and
 * it also supplies a cursor and parent bounds.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Obvolin
{
	public interface INode
	{
		bool ValidatePosition (PointF pt);
		bool SetPosition (PointF pt);
		PointF GetPosition ();
		void SetInitialPosition (PointF pt);
		void GetCursor (ref Cursor NewCursor);
		Series GetSeries ();
		RectangleF GetParentBoundingRectangle ();
	}
}
