/*
 * Handles mouse events during an edit, with image metrics. MouseDown may replace the cursor by ref
 * and can reach the application UI.
 */
using System.Windows.Forms;

namespace Obvolin
{
	public interface IEditor
	{
		bool MouseDown (MouseEventArgs e, ImageMetrics Metrics, ref Cursor NewCursor,
			IUIApplication AppUI);
		bool MouseUp (MouseEventArgs e, ImageMetrics Metrics);
		bool MouseMove (MouseEventArgs e, ImageMetrics Metrics);
		bool EnableDone ();
		bool OnDone ();
		bool AllowNewNodes ();
		bool AllowDeleteNodes ();
		void CancelEdit ();
		Cursor GetCursor ();
	}
}
