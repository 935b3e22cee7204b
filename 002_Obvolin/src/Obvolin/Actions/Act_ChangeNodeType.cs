/*
 * Replaces a data point's control point, keeping the previous one for Undo. The constructor
 * applies the change at once.
 */
namespace Obvolin.Actions
{
	public class Act_ChangeNodeType : UndoActionBase, IAction
	{
		public Act_ChangeNodeType(UIUpdate UpdateManager, DataPoint Data, IControlPoint NewControlPoint) : base(UpdateManager)
		{
			m_Data				=	Data;
			m_NewControlPoint	=	NewControlPoint;
			Do();
			UpdateManager.Dirty	=	true;
		}

		private void Do()
		{
			// The old control point is captured only here, during construction, and Redo assigns
			// the new point directly, so m_OldControlPoint always stays the one that was in place
			// at construction.
			m_OldControlPoint	=	m_Data.ControlPoint;
			m_Data.ControlPoint	=	m_NewControlPoint;
		}

		public bool Undo(UIUpdate UpdateManager)
		{
			m_Data.ControlPoint	=	m_OldControlPoint;
			RestoreDirty(UpdateManager);	
			return	true;
		}

		public bool Redo(UIUpdate UpdateManager)
		{
			m_Data.ControlPoint	=	m_NewControlPoint;
			UpdateManager.Dirty	=	true;
			return	true;			
		}

		// Private member variables
		IControlPoint						m_NewControlPoint;
		IControlPoint						m_OldControlPoint;
		DataPoint							m_Data;
	}
}
