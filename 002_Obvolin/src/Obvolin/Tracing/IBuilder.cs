/*
 * Receives a callback when a series' creation is undone or redone.
 */
namespace Obvolin.Tracing
{
	public interface IBuilder
	{
		void CreationUndone(Series SeriesRemoved);
		void CreationRedone(Series SeriesRestored);
	}
}
