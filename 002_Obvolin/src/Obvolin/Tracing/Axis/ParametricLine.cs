namespace Obvolin.Tracing.Axis
{
	using System.Drawing;

	/// <summary>
	/// A line through two points in parametric form.
	/// </summary>
	class ParametricLine
	{
		private PointF m_ptRefPoint1;
		private PointF m_ptRefPoint2;

		public ParametricLine(PointF pt1, PointF pt2)
		{
			m_ptRefPoint1 = pt1;
			m_ptRefPoint2 = pt2;
		}

		/// <summary>
		/// Get the slope of the line along the X axis
		/// </summary>
		public double XSlope
		{
			// XSlope and YSlope are the components of the direction vector pt2 - pt1, not ratios.
			get	{ return m_ptRefPoint2.X - m_ptRefPoint1.X; }
		}

		/// <summary>
		/// Get the slope of the line along the Y axis
		/// </summary>
		public double YSlope
		{
			get	{ return m_ptRefPoint2.Y - m_ptRefPoint1.Y; }
		}

		/// <summary>
		/// Evaluate the parameteric at a given point
		/// </summary>
		/// <param name="t">The parameter</param>
		/// <returns>The point at the line for that parameter</returns>
		public PointF Evaluate(double t)
		{
			// Evaluate(0) gives the first point and Evaluate(1) the second.
			return new PointF((float)(this.XSlope * t + m_ptRefPoint1.X), (float)(this.YSlope * t + m_ptRefPoint1.Y));
		}
	}
}
