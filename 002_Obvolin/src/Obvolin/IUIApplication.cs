/*
 * Lets code ask the application UI to select a Series.
 */
namespace Obvolin
{
	public interface IUIApplication
	{
		void SelectSeries (Series s);
	}
}
