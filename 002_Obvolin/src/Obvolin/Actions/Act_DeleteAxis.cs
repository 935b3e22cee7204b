/*
 * Removes an axis from the axis manager at construction. Undo adds the same Axis object back
 * through AddAxis, and Redo removes it again.
 */
namespace Obvolin.Actions
{
	public class Act_DeleteAxis : UndoActionBase, IAction
	{
		public Act_DeleteAxis(UIUpdate UpdateManager, AxisManager AxisManager, Axis axDelete) : base(UpdateManager)
		{
			m_AxisToDelete	=	axDelete;
			m_AxisManager	=	AxisManager;
			Do();
			UpdateManager.Dirty = true;
		}

		private void Do()
		{
			m_AxisManager.RemoveAxis(m_AxisToDelete);
		}

		public bool Undo(UIUpdate UpdateManager)
		{
			m_AxisManager.AddAxis(m_AxisToDelete);
			RestoreDirty(UpdateManager);
			return	true;
		}

		public bool Redo(UIUpdate UpdateManager)
		{
			Do();
			UpdateManager.Dirty = true;
			return	true;
		}

		// Private Member Variables
		private	Axis			m_AxisToDelete;
		private	AxisManager		m_AxisManager;
	}
}
