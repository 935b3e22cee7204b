/*
 * An undoable insertion of a node into a series. Do performs the insert, and the series fills
 * m_Hint, which Undo and Redo later pass back to remove and restore the node. The base constructor
 * records the prior dirty state before Dirty is set to true.
 */
namespace Obvolin.Actions
{
	using System.Drawing;

	public class Act_AddNode : UndoActionBase, IAction
	{
		public Act_AddNode(UIUpdate UpdateManager, Series s) : base(UpdateManager)
		{
			m_Series=s;
			UpdateManager.Dirty = true;
		}

		/// <summary>
		/// Do must run before Undo or Redo; while m_Hint is still null, both return false and
		/// change nothing.
		/// </summary>
		public DataPoint Do(PointF ptReference)
		{
			return	m_Series.InsertNode(ptReference, ref m_Hint);
		}

		public bool Undo(UIUpdate UpdateManager)
		{
			if	(m_Hint == null)
			{
				return false;
			}
			m_Series.RemoveNode(m_Hint);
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
			m_Series.RestoreNode(m_Hint);
			UpdateManager.RefreshGraph();
			UpdateManager.Dirty	=	true;
			return	true;
		}

		// Private member variables
		Series				m_Series;
		NodeUndoHint		m_Hint;
	}
}
