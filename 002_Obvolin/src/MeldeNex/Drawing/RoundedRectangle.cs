/*
 * Traces a closed figure clockwise from the top-left corner. For each corner it adds either a
 * quarter arc or, for a square corner, a zero-length line at the corner point. GraphicsPath joins
 * consecutive segments with straight lines, and those lines form the sides. The caller owns and
 * disposes the returned path.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace MeldeNex.Drawing
{
	/// <summary>
	/// Builds the outline of a rectangle whose chosen corners are rounded with a given radius.
	/// </summary>
	public class RoundedRectangle
	{
		[Flags]
		public enum RectangleCorners
		{
			None = 0,
			TopLeft = 1,
			TopRight = 2,
			BottomLeft = 4,
			BottomRight = 8,
			All = TopLeft | TopRight | BottomLeft | BottomRight
		}

		public static GraphicsPath Create(Rectangle rc, int nRadius)
		{
			return Create(rc, nRadius, RectangleCorners.All);
		}

		public static GraphicsPath Create(Rectangle rc, int nRadius, RectangleCorners Corners)
		{
			// Each arc lies in a square of side 2 × nRadius set in its corner. For example, rc (0,
			// 0, 100, 50) with radius 10 puts the top-right arc in the box x 80 to 100, y 0 to 20,
			// sweeping from 270° to 360°.
			int nDiameter = nRadius * 2;
			GraphicsPath gp = new GraphicsPath();

			if ((Corners & RectangleCorners.TopLeft) != 0)
				gp.AddArc(rc.Left, rc.Top, nDiameter, nDiameter, 180f, 90f);
			else
				gp.AddLine(rc.Left, rc.Top, rc.Left, rc.Top);

			if ((Corners & RectangleCorners.TopRight) != 0)
				gp.AddArc(rc.Right - nDiameter, rc.Top, nDiameter, nDiameter, 270f, 90f);
			else
				gp.AddLine(rc.Right, rc.Top, rc.Right, rc.Top);

			if ((Corners & RectangleCorners.BottomRight) != 0)
				gp.AddArc(rc.Right - nDiameter, rc.Bottom - nDiameter, nDiameter, nDiameter, 0f, 90f);
			else
				gp.AddLine(rc.Right, rc.Bottom, rc.Right, rc.Bottom);

			if ((Corners & RectangleCorners.BottomLeft) != 0)
				gp.AddArc(rc.Left, rc.Bottom - nDiameter, nDiameter, nDiameter, 90f, 90f);
			else
				gp.AddLine(rc.Left, rc.Bottom, rc.Left, rc.Bottom);

			// Closing the figure adds the left side, from the bottom-left corner back to the
			// starting point.
			gp.CloseFigure();
			return gp;
		}
	}
}
