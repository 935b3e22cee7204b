/*
 * Paints the passed object onto a Graphics, using image metrics and display options.
 */
using System.Drawing;

namespace Obvolin
{
	public interface IVisualStyle
	{
		void Draw (Graphics dc, object oAxis, ImageMetrics Metrics, DisplayOptions Options);
	}
}
