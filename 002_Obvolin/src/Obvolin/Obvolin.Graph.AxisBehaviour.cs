/*
 * Decides whether the cursor is over an axis and which part, then supplies an editor to drag that
 * part. HitTest fills a HitResult with the axis, a priority and an Axis.EParts value; GetEditor
 * reads that value back and wraps the axis in an AxisNode driven by a NodeEditor.
 */
namespace Obvolin
{
    using System;
    using System.Drawing;
	using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    public class AxisBehaviour : IBehaviour
    {
		public const double dHitRange = 4;

		public AxisBehaviour()
		{}

		#region IBehaviour Members

		/// <summary>
		/// Hit Test procedure for checking before-hand the hit test for any axis before 
		/// creating a new axis. 
		/// </summary>
		/// <param name="oTestObject"></param>
		/// <param name="ptCursor"></param>
		/// <param name="Result"></param>
		/// <returns></returns>
		public bool HitTest(object oTestObject, PointF ptCursor, ref HitResult Result)
		{
			Axis ax = (Axis)oTestObject;

			// measure the dX and dy of the known pounts
			PointF	ptKnownPoint;

			ptKnownPoint	= ax.MinPoint;
			// End points are tested first, within a square reaching just under 4 units each way,
			// so a click near an end grabs that point rather than the line.
			if (Math.Abs(ptKnownPoint.X - ptCursor.X) < dHitRange && Math.Abs(ptKnownPoint.Y - ptCursor.Y) < dHitRange)
			{
				Result = new HitResult(ax, HitResult.nPr_AxisTick, Axis.EParts.MinKnownPoint, @"Cursors.Node.cur");
				return true;
			}

			ptKnownPoint	= ax.MaxPoint;
			if (Math.Abs(ptKnownPoint.X - ptCursor.X) < dHitRange && Math.Abs(ptKnownPoint.Y - ptCursor.Y) < dHitRange)
			{
				Result = new HitResult(ax, HitResult.nPr_AxisTick, Axis.EParts.MaxKnownPoint, @"Cursors.Node.cur");
				return true;
			}

			RectangleF rcBounding = ax.BoundingRectangle;

			// PerpendicularDistance measures to the infinite line through both points, so this
			// check keeps hits within the segment's extent.
			if (false == rcBounding.Contains(ptCursor))
				return false;
			
			// Calculate distance from point to axis
			double dist = ax.PerpendicularDistance(ptCursor);
			if (dist <= dHitRange)
			{
                Result = new HitResult(ax, HitResult.nPr_Axis, Axis.EParts.Line, @"Cursors.Series Move.cur");
				return true;
			}

			return false;
		}


		public IEditor GetEditor(HitResult Hit, UndoManager UndoEngine)
		{
			IEditor		editor = null;

			Axis.EParts	ePart;
			// Holds the EParts value HitTest stored; every part gets the same node and editor, and
			// any other value leaves the editor null.
			ePart = (Axis.EParts)Hit.HitObjectInfo;

			Axis		ax;
			ax = (Axis)Hit.HitObject;

			INode nd;
			switch (ePart)
			{
				case Axis.EParts.Line:
					nd = new AxisNode(ax, ePart);
					editor = new NodeEditor(nd, UndoEngine);
					break;

				case Axis.EParts.MinKnownPoint:
					nd = new AxisNode(ax, ePart);
					editor = new NodeEditor(nd, UndoEngine);
					break;

				case Axis.EParts.MaxKnownPoint:
					nd = new AxisNode(ax, ePart);
					editor = new NodeEditor(nd, UndoEngine);
					break;
			}

			return editor;
		}
		#endregion
	}
}
