/*
 * Swaps an axis colour and can swap it back. The old colour comes from the caller rather than
 * being read from the axis, so Undo restores whatever colour was passed in.
 */
namespace Obvolin.Actions
{
	using System.Drawing;

	public class Act_ChangeAxisColor : UndoActionBase, IAction
	{
		public Act_ChangeAxisColor(UIUpdate UpdateManager, Axis axEdited, Color OldColor, Color NewColor) : base(UpdateManager)
		{
			m_AxisEdited	=	axEdited;
			m_OldColor	=	OldColor;
			m_NewColor	=	NewColor;

			Do();
			UpdateManager.Dirty = true;
		}

		private void Do()
		{
			m_AxisEdited.Color	=	m_NewColor;
		}

		public bool Undo(UIUpdate UpdateManager)
		{
			m_AxisEdited.Color	=	m_OldColor;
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
		private Color			m_OldColor;
		private Color			m_NewColor;
	}
}
