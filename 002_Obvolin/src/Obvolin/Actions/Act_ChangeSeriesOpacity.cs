/*
 * Sets the Opaque flag of every selected series to one value, remembering each series' previous
 * flag so Undo can restore them individually. For example, if series A was opaque and B was not,
 * setting false and then undoing returns A to true and B to false.
 */
namespace Obvolin.Actions
{
	using System.Collections;

	public class Act_ChangeSeriesOpacity : UndoActionBase, IAction
	{
		public Act_ChangeSeriesOpacity(UIUpdate UpdateManager, IEnumerator enumItems, bool bValue) : base (UpdateManager)
		{
			m_Series		=	new SeriesCollectionWithInfo();
			// Copying the selected series with their current opacity
			while	(enumItems.MoveNext())
			{
				Series	s = (Series)enumItems.Current;

				SeriesInfo	si=new SeriesInfo(s,s.Opaque);
				this.m_Series.Add(si);
			}

			m_bNewValue		=	bValue;
			Do(bValue);
			UpdateManager.Dirty=true;
		}

		private void Do(bool bValue)
		{
			SeriesCollectionWithInfo.SeriesInfoEnumerator	enumOpacity	=	m_Series.GetEnumerator();

			while	(enumOpacity.MoveNext())
			{
				enumOpacity.Current.Series.Opaque = bValue;
			}
		}

		public bool Undo(UIUpdate UpdateManager)
		{
			SeriesCollectionWithInfo.SeriesInfoEnumerator	enumOpacity	=	m_Series.GetEnumerator();

			while	(enumOpacity.MoveNext())
			{
				// Info holds the boxed bool stored at construction, so it is cast back before
				// being assigned.
				enumOpacity.Current.Series.Opaque = (bool)enumOpacity.Current.Info;
			}

			UpdateManager.RefreshGraph();
			UpdateManager.UpdateSeriesProperties();
			RestoreDirty(UpdateManager);
			return	true;
		}

		public bool Redo(UIUpdate UpdateManager)
		{
			Do(m_bNewValue);
			UpdateManager.RefreshGraph();
			UpdateManager.UpdateSeriesProperties();
			UpdateManager.Dirty = true;
			return	true;
		}

		// Private Member Variables
		private	SeriesCollectionWithInfo	m_Series;
		private	bool					m_bNewValue;
	}
}
