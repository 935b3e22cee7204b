/*
 * Points a series' PrimaryAxis at a new axis. The caller supplies the old axis, so Undo restores
 * that one rather than whatever the series held. Undo and Redo refresh the graph and the
 * properties view, but the constructor does not.
 */
namespace Obvolin.Actions
{
	public class Act_SetSeriesPrimaryAxis : UndoActionBase, IAction
	{
		public Act_SetSeriesPrimaryAxis(UIUpdate UpdateManager, Series s, Axis OldAxis, Axis NewAxis) : base(UpdateManager)
		{
			m_Series		=	s;
			m_axNew			=	NewAxis;
			m_axOld			=	OldAxis;
			Do(m_axNew);
			UpdateManager.Dirty = true;
		}

		private void Do(Axis axNew)
		{
			m_Series.PrimaryAxis	=	axNew;
		}

		public bool Undo(UIUpdate UpdateManager)
		{
			Do(m_axOld);
			UpdateManager.RefreshGraph();
			UpdateManager.UpdateSeriesProperties();
			RestoreDirty(UpdateManager);
			return true;
		}

		public bool Redo(UIUpdate UpdateManager)
		{
			Do(m_axNew);
			UpdateManager.RefreshGraph();
			UpdateManager.UpdateSeriesProperties();
			UpdateManager.Dirty	=	true;
			return true;
		}

		// Private Member Variables
		private	Series	m_Series;
		private	Axis	m_axOld;
		private	Axis	m_axNew;
	}
}
