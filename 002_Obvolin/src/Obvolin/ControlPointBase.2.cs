/*
 * Declares the three kinds of control point, nested inside ControlPointBase.
 */
using DrawingHelpers;
using System;

namespace Obvolin
{
	public class ControlPointBase
	{
		#region Type
		public enum EType
		{
			Symmetrical,
			Smooth,
			Cusp
		}
		#endregion
	}
}
