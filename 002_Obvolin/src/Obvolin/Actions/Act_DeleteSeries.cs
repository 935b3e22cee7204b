/*
 * Deletes every series yielded by the enumerator and keeps them for Undo. Undo and Redo act
 * through the series manager returned by UpdateManager, not through the Manager passed to the
 * constructor.
 */
namespace Obvolin.Actions
{
	using System.Collections;

	public class Act_DeleteSeries : UndoActionBase, IAction
	{
		public Act_DeleteSeries(UIUpdate UpdateManager, SeriesManager Manager, IEnumerator enumSeries) : base(UpdateManager)
		{
			m_SeriesToRemove=new SeriesCollection();

			// The series are copied into a separate collection first, so the removals below do not
			// happen while enumSeries is being walked, which matters if it enumerates the
			// manager's own collection.
			while	(enumSeries.MoveNext())
			{
				m_SeriesToRemove.Add((Series)enumSeries.Current);
			}

			enumSeries=m_SeriesToRemove.GetEnumerator();
			while	(enumSeries.MoveNext())
			{
				Manager.Remove((Series)enumSeries.Current);
			}

			UpdateManager.Dirty = true;
		}

		public bool Undo(UIUpdate UpdateManager)
		{
			SeriesCollection.SeriesCollectionEnumerator	enumSeries	=	m_SeriesToRemove.GetEnumerator();

			while	(enumSeries.MoveNext())
			{
				// Each series is re-added with SeriesBehaviour.Standard() and
				// SeriesVisualStyle.Standard(), not with whatever behaviour and style it had
				// before deletion.
				UpdateManager.GetSeriesManager().Add(enumSeries.Current, SeriesBehaviour.Standard(), SeriesVisualStyle.Standard());
			}
			UpdateManager.RefreshGraph();
			RestoreDirty(UpdateManager);
			return	true;
		}

		public bool Redo(UIUpdate UpdateManager)
		{
			SeriesCollection.SeriesCollectionEnumerator enumSeries	=	m_SeriesToRemove.GetEnumerator();

			while	(enumSeries.MoveNext())
			{				
				UpdateManager.GetSeriesManager().Remove(enumSeries.Current);
			}
			UpdateManager.RefreshGraph();
			UpdateManager.Dirty = true;
			return	true;
		}

		// Private Members
		private	SeriesCollection	m_SeriesToRemove;
	}
}
