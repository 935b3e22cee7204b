namespace Obvolin.Tracing.Axis
{
	using System;
	using System.Drawing;

	/// <summary>
	/// A line through two distinct points. The constructors and both setters reject equal points,
	/// so the direction vector is never zero. Equality is exact, so nearly equal points are still
	/// accepted.
	/// </summary>
	public class Line
	{
		private PointF m_ptRefPoint1;
		private PointF m_ptRefPoint2;

		/// <summary>
		/// Gets or sets one of the points that define the line
		/// </summary>
		public PointF ControlPoint1
		{
			get { return m_ptRefPoint1; }
			set
			{
				// Compares against the other point so the two can never coincide after assignment.
				if (value == m_ptRefPoint2)
				{
					throw new ArgumentException("Points will not define a line");
				}
				m_ptRefPoint1 = value;
			}
		}

		/// <summary>
		/// Gets or sets one of the points that define the line
		/// </summary>
		public PointF ControlPoint2
		{
			get { return m_ptRefPoint2; }
			set
			{
				if (value == m_ptRefPoint1)
				{
					throw new ArgumentException("Points will not define a line");
				}
				m_ptRefPoint2 = value;
			}
		}

		/// <summary>
		/// The smallest rectangle positioned on the axes that can enclose the line
		/// </summary>
		public RectangleF BoundingRectangle
		{
			get 
			{ 
				PointF ptTopLeft = new PointF(Math.Min(m_ptRefPoint1.X, m_ptRefPoint2.X), Math.Min(m_ptRefPoint1.Y, m_ptRefPoint2.Y));
				PointF ptBottomRight = new PointF(Math.Max(m_ptRefPoint1.X, m_ptRefPoint2.X), Math.Max(m_ptRefPoint1.Y, m_ptRefPoint2.Y));
				// Width and height are clamped to at least 1 so a horizontal or vertical line
				// still gives a non-empty rectangle. For example, (2,5)-(8,5) gives a 6 x 1 box at
				// (2,5).
				SizeF szSize = new SizeF(Math.Max(ptBottomRight.X - ptTopLeft.X, 1.0f), Math.Max(ptBottomRight.Y - ptTopLeft.Y, 1.0f));
				return new RectangleF(ptTopLeft, szSize);
			}
		}

		//
		// Constructor
		//		
		public Line(PointF pt1, PointF pt2)
		{
			if (pt1 == pt2)
			{
				throw new ArgumentException(string.Format("Equal points ({0},{1}) do not define a line", pt1.X, pt2.Y));
			}
			m_ptRefPoint1 = new PointF(pt1.X, pt1.Y);
			m_ptRefPoint2 = new PointF(pt2.X, pt2.Y);
		}
		public Line(Line src)
		{
			if (src == null)
				throw new ArgumentNullException("src");

			m_ptRefPoint1 = new PointF(src.ControlPoint1.X, src.ControlPoint1.Y);
			m_ptRefPoint2 = new PointF(src.ControlPoint2.X, src.ControlPoint2.Y);

			if (m_ptRefPoint1 == m_ptRefPoint2)
			{
				throw new ArgumentException("Points do not define a line");
			}
		}

		/// <summary>
		/// Calculate the intersect point for other line
		/// </summary>
		/// <param name="l">The other line</param>
		/// <returns>The point of intersection</returns>
		public PointF Intersect(Line l)
		{
			// Solves for the parameter t along the other line, so the result lies on the infinite
			// lines and is not limited to either segment. For example, (0,0)-(2,2) against
			// (0,2)-(2,0) gives numerator -4, denominator -8, t = 0.5, and the point (1,1).
			ParametricLine thisLine = new ParametricLine(m_ptRefPoint1, m_ptRefPoint2);
			ParametricLine otherLine = new ParametricLine(l.m_ptRefPoint1, l.m_ptRefPoint2);
			double numerator;
			double denominator;
			double t;

			double x1, y1, x2, y2;
			x1 = m_ptRefPoint1.X;
			y1 = m_ptRefPoint1.Y;
			x2 = l.m_ptRefPoint1.X;
			y2 = l.m_ptRefPoint1.Y;

			numerator = ((thisLine.YSlope) * (x2 - x1) + (thisLine.XSlope) * (y1 - y2));
			// The denominator is the cross product of the two direction vectors. It is zero when
			// the lines are parallel.
			denominator = (thisLine.XSlope * otherLine.YSlope) - (thisLine.YSlope * otherLine.XSlope);

			// double.Epsilon is the smallest positive double, so only an exact zero counts as
			// parallel. Nearly parallel lines return a very distant point instead of NaN.
			if (Math.Abs(denominator) <= double.Epsilon)
			{
				return new PointF(float.NaN, float.NaN);
			}

			t = numerator / denominator;

			//Calculate the intersection point.
			return otherLine.Evaluate(t);
		}

		/// <summary>
		/// Get the length of this line
		/// </summary>
		/// <returns>The length of this line</returns>
		public double CalculateLength()
		{
			return CalculateLength(m_ptRefPoint1, m_ptRefPoint2);
		}
		/// <summary>
		/// Get the length of the line defined by these points
		/// </summary>
		/// <param name="pt1">One of the points of the line</param>
		/// <param name="pt2">The other point of the line</param>
		/// <returns>The distance between the points</returns>
		public static double CalculateLength(PointF pt1, PointF pt2)
		{
			return Math.Sqrt(Math.Pow(pt1.X - pt2.X, 2) + Math.Pow(pt1.Y - pt2.Y, 2));
		}

		/// <summary>
		/// Calculate the slope and intercept of this line
		/// </summary>
		/// <param name="dSlope">The slope of the line</param>
		/// <param name="dIntercept">The Y intercept of the line</param>
		private void CalculateSlopeAndIntercept(out double dSlope, out double dIntercept)
		{
			double dRise = m_ptRefPoint1.Y - m_ptRefPoint2.Y;
			double dRun = m_ptRefPoint1.X - m_ptRefPoint2.X;

			//both points my not be the same, as enforced by the constructor
			dSlope = (dRise / dRun);

			dIntercept = m_ptRefPoint1.Y - dSlope * m_ptRefPoint1.X;
		}

		/// <summary>
		/// Calculate a line that is parallel to this, defined by some point on the 
		/// parallel line and a length
		/// </summary>
		/// <param name="ptCenter">The defining point</param>
		/// <param name="dLength">The length of the parallel line</param>
		/// <returns>The parallel line</returns>
		public Line CreateParallel(PointF ptCenter, double dLength)
		{
			if (m_ptRefPoint1 == m_ptRefPoint2)
			{
				throw new System.InvalidOperationException("Line is invalid");
			}

			// A zero length would put both new points on ptCenter, which the Line constructor
			// rejects.
			if (dLength == 0)
			{
				throw new ArgumentOutOfRangeException("Length may not be null");
			}

			// dSegmentRatio scales this line's direction to half of dLength, giving a line of
			// length dLength centred on ptCenter. For example, direction (3,4) has length 5; with
			// dLength 10 the ratio is 1, so centre (1,1) gives (4,5)-(-2,-3). A negative length
			// reverses the direction.
			SizeF szDifference = new SizeF(m_ptRefPoint2.X - m_ptRefPoint1.X, m_ptRefPoint2.Y - m_ptRefPoint1.Y);
			PointF ptNew1, ptNew2;
			double dLengthLine = Math.Sqrt(szDifference.Width * szDifference.Width + szDifference.Height * szDifference.Height);
			double dSegmentRatio = dLength / (2 * dLengthLine);

			//two equidistant points along the line on either side
			ptNew1 = new PointF((float)(ptCenter.X + szDifference.Width * dSegmentRatio), (float)(ptCenter.Y + szDifference.Height * dSegmentRatio));
			ptNew2 = new PointF((float)(ptCenter.X - szDifference.Width * dSegmentRatio), (float)(ptCenter.Y - szDifference.Height * dSegmentRatio));
			return new Line(ptNew1, ptNew2);
		}

		public Line CreatePerpendicular(PointF ptControl1)
		{
			SizeF szDifference = new SizeF(m_ptRefPoint2.X - m_ptRefPoint1.X, m_ptRefPoint2.Y - m_ptRefPoint1.Y);
			// Rotates the direction (dx,dy) by 90 degrees to (-dy,dx), so the new line has this
			// line's length. For example, direction (3,4) from (1,1) gives (-3,4).
			PointF ptControl2 = new PointF(ptControl1.X - szDifference.Height, ptControl1.Y + szDifference.Width);
			return new Line(ptControl1, ptControl2);
		}

		/// <summary>
		/// Get the perpendicular distance of a point from this line
		/// </summary>
		/// <param name="pt">The point to consider</param>
		/// <returns>The distance to this line</returns>
		public double PerpendicularDistance(PointF pt)
		{
			return PerpendicularDistance(pt, m_ptRefPoint1, m_ptRefPoint2);
		}
		/// <summary>
		/// Get the perpendicular distance from a point some other line
		/// </summary>
		/// <param name="ptTest">The point in consideration</param>
		/// <param name="ptLine1">One of the points of the line</param>
		/// <param name="ptLine2">The other point of the line</param>
		/// <returns>The distance of the point to the line, infinite distance if the line is invalid</returns>
		static public double PerpendicularDistance(PointF ptTest, PointF ptLine1, PointF ptLine2)
		{
			if (ptLine1.X == ptLine2.X && ptLine1.Y == ptLine2.Y )
				return double.PositiveInfinity;

			double dLength = CalculateLength(ptLine1, ptLine2);

			if (dLength < double.Epsilon)
				return double.PositiveInfinity;

			// The absolute cross product divided by the length gives the distance to the infinite
			// line. For example, (0,5) against (0,0)-(10,0) gives 50 / 10 = 5.
			return Math.Abs((ptLine2.X - ptLine1.X) * (ptLine1.Y - ptTest.Y) - (ptLine1.X - ptTest.X) * (ptLine2.Y - ptLine1.Y)) / dLength;
		}
		
		/// <summary>
		/// Get the perpendicular distance of a point from some other line, but if the intersect point
		/// is outside the limits of the line, it's distance to the endpoints is used.
		/// </summary>
		/// <param name="ptTest">The point in consideration</param>
		/// <param name="ptLine1">One of the points of the line</param>
		/// <param name="ptLine2">The other point of the line</param>
		/// <returns>The distance of the point to the line, infinite distance if the line is invalid</returns>
		static public double PerpendicularSegmentDistance(PointF ptTest, PointF ptLine1, PointF ptLine2)
		{
			if (ptLine1.X == ptLine2.X && ptLine1.Y == ptLine2.Y )
				return double.PositiveInfinity;

			PointF ptDifference1 = new PointF(ptLine2.X - ptLine1.X, ptLine2.Y - ptLine1.Y);
			PointF ptDifference2 = new PointF(ptTest.X - ptLine2.X, ptTest.Y - ptLine2.Y);
			// A positive dot product means the test point projects beyond ptLine2, so the distance
			// to that endpoint is used. For example, (13,4) against (0,0)-(10,0) gives dot 30 and
			// distance 5.
			double dSq = ptDifference1.X * ptDifference2.X + ptDifference1.Y * ptDifference2.Y;

			if (dSq > 0)
				return CalculateLength(ptLine2, ptTest);

			// The direction is reversed to run the same check beyond ptLine1.
			ptDifference1.X = -ptDifference1.X;
			ptDifference1.Y = -ptDifference1.Y;
			ptDifference2 = new PointF(ptTest.X - ptLine1.X, ptTest.Y - ptLine1.Y);
			dSq = ptDifference1.X * ptDifference2.X + ptDifference1.Y * ptDifference2.Y;
			if (dSq > 0)
				return CalculateLength(ptLine1, ptTest);

			// The projection falls within the segment, so the perpendicular distance applies.
			return PerpendicularDistance(ptTest, ptLine1, ptLine2);
		}

		/// <summary>
		/// Get the point on the line nearest to the reference point
		/// </summary>
		/// <param name="ptRef">The reference point</param>
		/// <param name="ptLine1">One of the points of the line</param>
		/// <param name="ptLine2">The other point of the line</param>
		/// <returns>The nearest image space point</returns>
		static public PointF NearestTo(PointF ptRef, PointF ptLine1, PointF ptLine2)
		{
			PointF ptDifference1 = new PointF(ptLine2.X - ptLine1.X, ptLine2.Y - ptLine1.Y);
			PointF ptDifference2 = new PointF(ptRef.X - ptLine1.X, ptRef.Y - ptLine1.Y);
			double dSq = ptDifference1.X * ptDifference2.X + ptDifference1.Y * ptDifference2.Y;

			double dl2 = ptDifference1.X * ptDifference1.X + ptDifference1.Y * ptDifference1.Y;
			// Projects onto the infinite line without clamping to the segment. For example, (3,7)
			// onto (0,0)-(10,0) gives dSq 30, dl2 100, and the point (3,0). Equal line points make
			// dl2 zero, and the coordinates become non-finite.
			PointF ptNearest = new PointF((float)(ptLine1.X + dSq * ptDifference1.X / dl2), (float)(ptLine1.Y + dSq * ptDifference1.Y / dl2));
			return ptNearest;
		}

		/// <summary>
		/// Linear interpolation: 0 gives pt1, 1 gives pt2 and 0.5 the midpoint. Values outside 0..1
		/// extrapolate along the line.
		/// </summary>
		static internal PointF Offset(PointF pt1, PointF pt2, double dOffset)
		{
			return new PointF((float)(pt1.X + (pt2.X - pt1.X) * dOffset), (float)(pt1.Y + (pt2.Y - pt1.Y) * dOffset));
		}

		static internal double CalculateRotation(PointF pt1, PointF pt2)
		{
			// The angle is in radians, in the range -pi to pi, measured from pt1 towards pt2.
			return Math.Atan2( pt2.Y - pt1.Y, pt2.X - pt1.X);
		}

		static internal PointF CalculateCenter(PointF pt1, PointF pt2)
		{
			return new PointF((pt1.X + pt2.X) / 2,(pt1.Y + pt2.Y) / 2);
		}

		public override string ToString() { return string.Format ("{0}-{1}", m_ptRefPoint1, m_ptRefPoint2); }


	}
}
