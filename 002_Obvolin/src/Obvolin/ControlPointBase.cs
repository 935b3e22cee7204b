/*
 * Defines EType, which names three control point kinds numbered 0 to 2 in declaration order.
 */
namespace Obvolin
{
	public class ControlPointBase
	{
		public enum EType : int
		{
			Symmetrical = 0,
			Smooth,
			Cusp
		}

    }

}
