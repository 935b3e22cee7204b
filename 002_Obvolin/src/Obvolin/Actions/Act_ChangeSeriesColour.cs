/*
 * Changes a series colour, storing both colours so Undo and Redo can switch between them. Undo and
 * Redo refresh the graph and the series properties, while the constructor leaves that refresh to
 * its caller.
 */
using System.Drawing;

namespace Obvolin.Actions
{
	public class Act_ChangeSeriesColour : UndoActionBase, IAction
	{
		public Act_ChangeSeriesColour(UIUpdate UpdateManager, Series s, Color clrNew) : base(UpdateManager)
		{
			m_Series		=	s;
			m_clrNew		=	clrNew;
			// The old colour has to be read before Do overwrites it, otherwise Undo would restore
			// the new colour.
			m_clrOld		=	s.Colour;

			Do(m_clrNew);
			UpdateManager.Dirty = true;
		}

		private void Do(Color clr)
		{
			m_Series.Colour	=	clr;
		}

		public bool Undo(UIUpdate UpdateManager)
		{
			Do(m_clrOld);
			UpdateManager.RefreshGraph();
			UpdateManager.UpdateSeriesProperties();
			RestoreDirty(UpdateManager);
			return true;
		}

		public bool Redo(UIUpdate UpdateManager)
		{
			Do(m_clrNew);
			UpdateManager.RefreshGraph();
			UpdateManager.UpdateSeriesProperties();
			UpdateManager.Dirty	=	true;
			return true;
		}

		// Private Member Variables
		private	Series	m_Series;
		private	Color	m_clrNew;
		private	Color	m_clrOld;
	}
}
