/*
 * Removes a node in the constructor, and the series fills m_Hint through the ref parameter. If the
 * hint stays null, Undo and Redo return false without touching the series or the dirty flag.
 */
namespace Obvolin.Actions
{
	public class Act_RemoveNode : UndoActionBase, IAction
	{
		public Act_RemoveNode(UIUpdate UpdateManager, Series s, DataPoint Node) : base(UpdateManager)
		{
			m_Series=s;
			m_Series.RemoveNode(Node, ref m_Hint);
			UpdateManager.Dirty = true;
		}

		public bool Undo(UIUpdate UpdateManager)
		{
			if	(m_Hint == null)
			{
				return false;
			}
			m_Series.RestoreNode(m_Hint);
			UpdateManager.RefreshGraph();
			RestoreDirty(UpdateManager);
			return	true;
		}

		public bool Redo(UIUpdate UpdateManager)
		{
			if	(m_Hint == null)
			{
				return false;
			}
			m_Series.RemoveNode(m_Hint);
			UpdateManager.RefreshGraph();
			UpdateManager.Dirty = true;
			return	true;
		}

		// Private member variables
		Series				m_Series;
		NodeUndoHint		m_Hint;
	}
}
