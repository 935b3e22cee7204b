/*
 * Renames a series at once, keeping both names. Undo and Redo switch between the two names and
 * then call RefreshSeriesNames so the displayed names follow.
 */
namespace Obvolin.Actions
{
	public class Act_RenameSeries : UndoActionBase, IAction
	{
		public Act_RenameSeries(UIUpdate UpdateManager, Series s, string strName) : base(UpdateManager)
		{
			m_Series=s;

			// The old name must be read before the assignment below overwrites it.
			m_strOldName=s.Name;
			m_strNewName=strName;

			m_Series.Name=m_strNewName;
			UpdateManager.Dirty=true;
		}

		public bool Undo(UIUpdate UpdateManager)
		{
			m_Series.Name=m_strOldName;
			UpdateManager.RefreshSeriesNames();
			RestoreDirty(UpdateManager);
			return	true;
		}

		public bool Redo(UIUpdate UpdateManager)
		{
			m_Series.Name=m_strNewName;
			UpdateManager.RefreshSeriesNames();
			UpdateManager.Dirty = true;
			return	true;
		}

		// Member Variables
		Series	m_Series;
		string	m_strNewName;
		string	m_strOldName;
	}
}
