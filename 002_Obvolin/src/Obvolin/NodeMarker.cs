/*
 * Static helpers that draw node markers centred on a point: a square, and a cross that gets a
 * filled circle on each corner when selected. A null pen or brush skips outlining or filling the
 * square, and a null pen skips the cross lines.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using System.Xml.Xsl;

namespace Obvolin
{
	public class NodeMarker
	{
		private const float mc_SelectionMarkerSize = 3.0f;

		public NodeMarker()
		{
		}


		/// <summary>
		/// The fill is drawn before the outline so the outline stays on top. Both use a square of
		/// fSideLength centred on pt.
		/// </summary>
		public static void DrawSquareMarker(Graphics dc, 
			PointF pt, 
			float fSideLength, 
			Pen pnOutline, 
			Brush brFill)
		{
			if(brFill != null)
			{
				dc.FillRectangle(brFill,
					pt.X - (fSideLength / 2),
					pt.Y - (fSideLength / 2),
					fSideLength, fSideLength);
			}

			if(pnOutline != null)
			{
				dc.DrawRectangle(pnOutline,
					pt.X - (fSideLength / 2),
					pt.Y - (fSideLength / 2),
					fSideLength, fSideLength);
			}
		}

		public static void DrawCross(Graphics dc,
			PointF pt,
			float fSideLength, 
			Pen pnOutline,
			Brush brFill, 
			bool bSelected)
		{
			RectangleF rc = new RectangleF(
				pt.X - (fSideLength / 2),
				pt.Y - (fSideLength / 2),
				fSideLength, fSideLength);

			// The corner circles grow with the marker but never exceed mc_SelectionMarkerSize. For
			// example, side 10 gives radius 2, and side 20 gives min(3, 4) = 3.
			float fRadius = System.Math.Min(mc_SelectionMarkerSize, fSideLength / 5.0f);
			if(pnOutline != null)
			{
				dc.DrawLine(pnOutline, rc.Left, rc.Top, rc.Right, rc.Bottom);
				dc.DrawLine(pnOutline, rc.Left, rc.Bottom, rc.Right, rc.Top);
			}

			// Selection adds a filled circle of diameter 2*fRadius centred on each corner of the
			// cross.
			if(bSelected)
			{
				// brFill is used only here, so it matters only when bSelected is true.
				dc.FillEllipse(brFill, rc.Left-fRadius, rc.Top-fRadius, 2.0f*fRadius, 2.0f*fRadius);
				dc.FillEllipse(brFill, rc.Left-fRadius, rc.Bottom-fRadius, 2.0f*fRadius, 2.0f*fRadius);
				dc.FillEllipse(brFill, rc.Right-fRadius, rc.Top-fRadius, 2.0f*fRadius, 2.0f*fRadius);
				dc.FillEllipse(brFill, rc.Right-fRadius, rc.Bottom-fRadius, 2.0f*fRadius, 2.0f*fRadius);
			}
		}
	}
}
