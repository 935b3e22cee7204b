namespace Obvolin
{
using System;
using System.Drawing;

	/// <summary>
	/// Line is a class that represents a line, it defines the line by storing the rectangular coordinates of 
	/// its control points. It also has methods for various calculations, including intersections, parallel, 
	/// perpendicular, and distance calculations.
	/// </summary>
	public partial class Line
	{
		private PointF m_ptRefPoint1;							// control point 1
		private PointF m_ptRefPoint2;							// control point 2

		public PointF ControlPoint1
		{
			get { return m_ptRefPoint1; }
			set { m_ptRefPoint1 = value; }
		}

		public PointF ControlPoint2
		{
			get { return m_ptRefPoint2; }
			set { m_ptRefPoint2 = value; }
		}

		/// <summary>
		/// Calculates the bounding rectangle, were the smaller point is the one closest to 
		/// the geometric origin, and that the minimum size of the beast in any dimension is 1 pixel.
		/// </summary>
		public RectangleF BoundingRectangle
		{
			// Each side is at least 1 so that axis-aligned lines still have an area. For example,
			// (5,3)-(5,9) gives x 5, y 3, width 1, height 6.
			get 
			{
				RectangleF rc;

				PointF ptMin = new PointF(Math.Min(m_ptRefPoint1.X, m_ptRefPoint2.X), Math.Min(m_ptRefPoint1.Y, m_ptRefPoint2.Y));
				PointF ptMax = new PointF(Math.Max(m_ptRefPoint1.X, m_ptRefPoint2.X), Math.Max(m_ptRefPoint1.Y, m_ptRefPoint2.Y));
				SizeF szSize	 = new SizeF(Math.Max(ptMax.X - ptMin.X, 1), Math.Max(ptMax.Y - ptMin.Y, 1));

				rc = new RectangleF(ptMin, szSize);

				return rc;
			}
		}

		#region Intersections
		/// <summary>
		/// Intersects line with image coordinates rectangle, to return two points of intersections.
		/// </summary>
		/// <param name="rc">Rectangle to intersect with</param>
		/// <param name="pt1">Out point 1</param>
		/// <param name="pt2">Out point 2</param>
		public void Intersect(RectangleF rc, ref PointF pt1, ref PointF pt2)
		{
		}


		/// <summary>
		/// Intersects lines, using parametric intersection equation.
		/// New version, tested and working.
		/// </summary>
		/// <param name="l">Line object</param>
		/// <returns>returns intersection point, invalid PointF if no intersection exists (or lines are coincident)</returns>
		public PointF Intersect(Line l)
		{
			// Solves P1 + s*d1 = P3 + t*d2 for t using cross products. t is the parameter on l,
			// with 0 at its ControlPoint1 and 1 at its ControlPoint2. Both lines are treated as
			// unbounded.
			ParametricLine	line1 = new ParametricLine(m_ptRefPoint1, m_ptRefPoint2);
			ParametricLine	line2 = new ParametricLine(l.m_ptRefPoint1, l.m_ptRefPoint2);
		
			double	n, d, pc;
			double	x1 = m_ptRefPoint1.X;
			double	y1 = m_ptRefPoint1.Y;
			double	x3 = l.m_ptRefPoint1.X;
			double	y3 = l.m_ptRefPoint1.Y;

			n = line1.YSlope * (x3 - x1) + line1.XSlope * (y1 - y3);				// corrected version
			d = line1.XSlope * line2.YSlope - line1.YSlope * line2.XSlope;			// denominator equation

			// double.Epsilon is the smallest positive double, so only exactly parallel directions
			// take this path. Nearly parallel lines return a distant point.
			if (Math.Abs(d) <= double.Epsilon)									// if lines are roughly parallel, return and invalid point
				return new PointF(float.NaN, float.NaN);						// else, continue analysis

			// else, compute the parameter of the equation to find the intersection point
			pc = n / d;
			return line2.Evaluate(pc);												// return the point on line l at the parameter value
		}
		#endregion

		public double CalculateLength()
		{
			return CalculateLength(m_ptRefPoint1, m_ptRefPoint2);
		}

		public static double CalculateLength(PointF pt1, PointF pt2)
		{
			// For example, (0,0)-(3,4) gives 5.
			return Math.Sqrt (Math.Pow(pt1.X - pt2.X, 2) + Math.Pow(pt1.Y - pt2.Y, 2));
		}

		/// <summary>
		/// Calculates the slope and intercept of line in normal equation coordinates
		/// Z = dSlope * C + dIntercept (where Z and C reference these two points based on orientation
		/// of the line and direction of the line growth).
		/// </summary>
		/// <param name="dSlope">Output value of the slope</param>
		/// <param name="dIntercept">Output value of the ordinate intercept</param>
		private void CalculateSlopeAndIntercept (out double dSlope, out double dIntercept)
		{
			// A vertical line (deltaC 0) gives an infinite or NaN slope, because double division
			// does not throw.
			double		deltaZ, deltaC;

			// Calculate Slope and Intercept (graph coordinates)
			deltaZ = m_ptRefPoint1.Y - m_ptRefPoint2.Y;
			deltaC = m_ptRefPoint1.X - m_ptRefPoint2.X;
			dSlope = deltaZ / deltaC;
			dIntercept = m_ptRefPoint1.Y - dSlope * m_ptRefPoint1.X;
		}


		/// <summary>
		/// Returns a segment of dLength with this line's direction, centred on ptCenter. For
		/// example, direction (3,4), length 10 and centre (0,0) give a = 1 and ends (3,4) and
		/// (-3,-4). A zero-length source gives dOrig 0 and non-finite points.
		/// </summary>
		public Line CreateParallel(PointF ptCenter, double dLength)
		{
			SizeF d = new SizeF(m_ptRefPoint2.X - m_ptRefPoint1.X, m_ptRefPoint2.Y - m_ptRefPoint1.Y);
			double dOrig = Math.Sqrt(d.Width * d.Width + d.Height * d.Height);
			double a = dLength / (2 * dOrig);
			
			PointF pt1 = new PointF((float)(ptCenter.X + d.Width*a), (float)(ptCenter.Y + d.Height*a));
			PointF pt2 = new PointF((float)(ptCenter.X - d.Width*a), (float)(ptCenter.Y - d.Height*a));
			
			return new Line(pt1, pt2);
		}
		
		public Line CreatePerpendicular(PointF ptControl1)
		{ 
			// V2 is V1 rotated 90 degrees (or vector normal to first vector), to calculate second point of 
			// line from first point p1 we just travel X2 = X1 - vy, and Y2 = Y1 + vx.

			SizeF dV1 = new SizeF(m_ptRefPoint2.X - m_ptRefPoint1.X, m_ptRefPoint2.Y - m_ptRefPoint1.Y);

			// Rotates the direction (vx,vy) to (-vy,vx), keeping the source length. For example,
			// (1,0) becomes (0,1).
			PointF ptControl2 = new PointF(ptControl1.X - dV1.Height, ptControl1.Y + dV1.Width);

			return new Line(ptControl1, ptControl2);
		}


		/// <summary>
		/// Computes the distance between two points, using the slope and intercept equation, which can be 
		/// simplified to be written in this form:
		/// D = |.... % 
		///      ---------
		///          Z        
		/// where 'Z' is the length of one line and %.... depends on points given. '.' may be read as a bullet and '%' as note circunflex symbol.
		/// </summary>
		/// <returns>Returns the distance between supplied point and line</returns>
		public double PerpendicularDistance(PointF pt)
		{ 
			return PerpendicularDistance(pt, m_ptRefPoint1, m_ptRefPoint2);
		}

		/// <summary>
		/// Measures distance to the unbounded line: the cross product magnitude divided by the
		/// length. For example, line (0,0)-(10,0) and point (3,4) give |10*(0-4) - (0-3)*0| / 10 =
		/// 4.
		/// </summary>
		public static double PerpendicularDistance(PointF ptTest, PointF ptLine1, PointF ptLine2)
		{
			// if line is zero length, set distance to max, due to NaN probability and take off.
			if (ptLine1.X == ptLine2.X && ptLine1.Y == ptLine2.Y)
				return double.PositiveInfinity;

			// Calculates the length of the line, to perform intersect of and projection
			// (this should really just be the length of the direction vector, but I don't think the number crunching is a problem)
			double dLength = CalculateLength(ptLine1, ptLine2);

			// another check against division by zero (this also protects us from extremely small lines)
			if (dLength < double.Epsilon)
				return double.PositiveInfinity;

			// calculate distance and return
			return 	Math.Abs(
						  (ptLine2.X - ptLine1.X) * (ptLine1.Y - ptTest.Y)
						- (ptLine1.X -  ptTest.X) *  (ptLine2.Y - ptLine1.Y)
					) / dLength;

		}

		/// <summary>
		/// Finds the distance between a point and a line segment. If the point is not perpendicular to the line segment then 
		/// the segment's terminal point (which is nearest to the test point) is used.
		/// </summary>
		/// <param name="ptTest">The test point</param>
		/// <param name="ptLine1">One terminal point of the line segment</param>
		/// <param name="ptLine2">The other terminal point of the line segment</param>
		/// <returns>The distance between the line segment and the test point.</returns>
		public static double PerpendicularSegmentDistance(PointF ptTest, PointF ptLine1, PointF ptLine2)
		{
			// if line is zero length, set distance to max, due to NaN probability and take off.
			if (ptLine1.X == ptLine2.X && ptLine1.Y == ptLine2.Y)
				return double.PositiveInfinity;

			// A positive dot product means the point lies beyond ptLine2, so the distance is to
			// that end instead. For example, line (0,0)-(10,0) and point (13,4) give dot 30 and
			// distance 5.
			PointF vPt	= new PointF(ptLine2.X - ptLine1.X,  ptLine2.Y -  ptLine1.Y);
			PointF vPt2	= new PointF(ptTest.X   - ptLine2.X, ptTest.Y  -  ptLine2.Y);

			double eq3 = vPt.X * vPt2.X + vPt.Y * vPt2.Y;

			if (eq3 > 0)
				return CalculateLength(ptLine2, ptTest);

			vPt.X = -vPt.X;
			vPt.Y = -vPt.Y;
			vPt2 = new PointF(ptTest.X   - ptLine1.X, ptTest.Y  -  ptLine1.Y);

			eq3 = vPt.X * vPt2.X + vPt.Y * vPt2.Y;

			if (eq3 > 0)
				return CalculateLength(ptLine1, ptTest);

			// calculate distance and return
			return PerpendicularDistance(ptTest, ptLine1, ptLine2);

		}

		/// <summary>
		/// This function is to find the nearest point to the line created by the two points passed in.
		/// </summary>
		/// <param name="ptRef">Point to find the nearest corresponding point on the line</param>
		/// <param name="ptLine1">One endpoint of the line.</param>
		/// <param name="ptLine2">The other endpoint of the line.</param>
		/// <returns>Result is the corresponding point to ptRef on the line.</returns>
		public static PointF NearestTo(PointF ptRef, PointF ptLine1, PointF ptLine2)
		{
			// Projects onto the unbounded line without clamping. For example, line (0,0)-(10,0)
			// and ref (13,4) give (13,0). Coincident endpoints make bot 0 and the result NaN.
			PointF vPt	= new PointF(ptLine2.X - ptLine1.X, ptLine2.Y - ptLine1.Y);
			PointF vPt2	= new PointF(ptRef.X - ptLine1.X, ptRef.Y - ptLine1.Y);

			PointF result;

			double top = vPt.X * vPt2.X + vPt.Y * vPt2.Y;

			double bot = vPt.X * vPt.X + vPt.Y * vPt.Y;

			result = new PointF((float)(ptLine1.X + top * vPt.X /bot), (float)(ptLine1.Y + top * vPt.Y / bot));

			return result;
		}
	}

	/// <summary>
	/// Represents P(t) = pt1 + t*(pt2 - pt1). The slopes are the direction components, not dy/dx,
	/// and t is 0 at pt1 and 1 at pt2.
	/// </summary>
	internal class ParametricLine
	{
		private double m_dXSlope;
		private double m_dXIntercept;
		private double m_dYSlope;
		private double m_dYIntercept;


		public ParametricLine(PointF pt1, PointF pt2)
		{
			m_dXSlope = pt2.X - pt1.X;
			m_dXIntercept = pt1.X;
			m_dYSlope = pt2.Y - pt1.Y;
			m_dYIntercept = pt1.Y;
		}

		public double XSlope { get { return m_dXSlope; }}
		public double YSlope { get { return m_dYSlope; }}
		public double XIntercept { get { return m_dXIntercept; }}
		public double YIntercept { get { return m_dYIntercept; }}

		public PointF Evaluate(double t)
		{
			return new PointF((float)(m_dXSlope *t + m_dXIntercept),
							  (float)(m_dYSlope *t + m_dYIntercept));
		}
	}
}
