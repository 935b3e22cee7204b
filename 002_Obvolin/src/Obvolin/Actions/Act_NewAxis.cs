/*
 * Adds an axis to the axis manager at construction. Undo removes that same Axis object, and Redo
 * adds it again through Do.
 */
namespace Obvolin.Actions
{
	public class Act_NewAxis : UndoActionBase, IAction
	{
		public Act_NewAxis(UIUpdate UpdateManager, AxisManager AxisManager, Axis axNew) : base(UpdateManager)
		{
			m_NewAxis		=	axNew;
			m_AxisManager	=	AxisManager;
			Do();
			UpdateManager.Dirty=true;
		}

		private void Do()
		{
			m_AxisManager.AddAxis(m_NewAxis);
		}

		public bool Undo(UIUpdate UpdateManager)
		{
			m_AxisManager.RemoveAxis(m_NewAxis);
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
		private	Axis		m_NewAxis;
		private	AxisManager	m_AxisManager;
	}
}
