/*
 * Draws a square node marker centred on a point, with an optional outline and an optional fill.
 */
using System.Drawing;

namespace Obvolin
{
	/// <summary>
	/// Summary description for NodeMarker.
	/// </summary>
	public class NodeMarker
	{
		public NodeMarker()
		{
		}



		//*********************************************************************
		//
		//								NodeMarker::DrawSquareMarker()
		//
		//*********************************************************************
		public static void DrawSquareMarker( Graphics dc, PointF pt, float fSideLength, Pen pnOutline, Brush brFill )
		{
			// The top-left corner is offset by half the side, so a side of 6 at (10,10) spans 7 to
			// 13; a null pen skips the outline.
			if( pnOutline != null ) dc.DrawRectangle( pnOutline, pt.X - fSideLength / 2, pt.Y - fSideLength / 2, fSideLength, fSideLength );
			// The fill is drawn after the outline, so where they overlap the fill covers it; a
			// null brush skips it.
			if( brFill != null ) dc.FillRectangle( brFill, pt.X - fSideLength / 2, pt.Y - fSideLength / 2, fSideLength, fSideLength );
		}
	}
}
