/*
 * Appending the point happens in the constructor, so creating the action is the edit itself. Undo
 * removes that same DataPoint instance from the segment, and Redo adds it again.
 */
namespace Obvolin.Actions
{
	public class Act_AppendNode : UndoActionBase, IAction
	{
		public Act_AppendNode(UIUpdate UpdateManager, SeriesSegment Segment, DataPoint NewPoint) : base(UpdateManager)
		{
			m_NewPoint	=	NewPoint;
			m_Segment	=	Segment;

			m_Segment.DataPoints.Add(m_NewPoint);
			UpdateManager.Dirty = true;
		}

		public bool Undo(UIUpdate UpdateManager)
		{
			m_Segment.DataPoints.Remove(m_NewPoint);
			RestoreDirty(UpdateManager);
			return	true;
		}

		public bool Redo(UIUpdate UpdateManager)
		{
			m_Segment.DataPoints.Add(m_NewPoint);
			UpdateManager.Dirty	=	true;
			return	true;
		}

		// Private member variables
		private	SeriesSegment	m_Segment;
		private	DataPoint		m_NewPoint;
	}
}
