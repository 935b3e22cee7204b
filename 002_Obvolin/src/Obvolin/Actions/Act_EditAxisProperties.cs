/*
 * Replaces an axis's AxisProperties object with a new one and can put the old one back. Both
 * objects are swapped by reference, so the caller must supply separate instances, which
 * AxisProperties' copying constructor can produce. Later edits to either object also change what
 * Undo or Redo would restore.
 */
namespace Obvolin.Actions
{
	public class Act_EditAxisProperties : UndoActionBase, IAction
	{
		public Act_EditAxisProperties(UIUpdate UpdateManager, AxisManager AxisManager, Axis axEdited, AxisProperties OldProperties, AxisProperties NewProperties) : base(UpdateManager)
		{
			m_AxisEdited	=	axEdited;
			m_AxisManager	=	AxisManager;
			m_OldProperties	=	OldProperties;
			m_NewProperties	=	NewProperties;

			Do();
			UpdateManager.Dirty = true;
		}

		private void Do()
		{
			m_AxisEdited.Properties	=	m_NewProperties;
		}

		public bool Undo(UIUpdate UpdateManager)
		{
			m_AxisEdited.Properties	=	m_OldProperties;
			RestoreDirty(UpdateManager);
			return true;
		}

		public bool Redo(UIUpdate UpdateManager)
		{
			Do();
			UpdateManager.Dirty	=	true;
			return true;
		}

		// Private Member Variables
		private Axis			m_AxisEdited;
		private AxisProperties	m_OldProperties;
		private AxisProperties	m_NewProperties;
		private	AxisManager		m_AxisManager;
	}
}
