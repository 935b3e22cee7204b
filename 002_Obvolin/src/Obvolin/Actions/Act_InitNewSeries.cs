/*
 * Adds a newly built series to the series manager together with its behaviour and visual style.
 * Undo and Redo also notify the SeriesBuilder, through CreationUndone and CreationRedone, so the
 * builder's view of the series matches the manager's.
 */
namespace Obvolin.Actions
{
	public class Act_InitNewSeries : UndoActionBase, IAction
	{
		public Act_InitNewSeries(UIUpdate UpdateManager, SeriesBuilder Builder, SeriesManager SeriesEngine, Series NewSeries, IBehaviour SeriesBehaviour, IVisualStyle VisualStyle) : base (UpdateManager)
		{
			m_SeriesBuilder	=	Builder;
			m_SeriesManager	=	SeriesEngine;
			m_NewSeries		=	NewSeries;
			m_SeriesBehaviour=	SeriesBehaviour;
			m_VisualStyle=	VisualStyle;
			m_SeriesManager.Add(m_NewSeries, m_SeriesBehaviour, m_VisualStyle);
			UpdateManager.Dirty = true;
		}

		public bool Undo(UIUpdate UpdateManager)
		{
			m_SeriesManager.Remove(m_NewSeries);
			// The series is removed from the manager before the builder is told, so the builder
			// sees it already gone.
			m_SeriesBuilder.CreationUndone(m_NewSeries);
			RestoreDirty(UpdateManager);
			return	true;
		}

		public bool Redo(UIUpdate UpdateManager)
		{
			m_SeriesManager.Add(m_NewSeries, m_SeriesBehaviour, m_VisualStyle);
			m_SeriesBuilder.CreationRedone(m_NewSeries);
			UpdateManager.Dirty = true;
			return	true;
		}

		// Private member variables
		private	SeriesBuilder	m_SeriesBuilder;
		private	SeriesManager	m_SeriesManager;
		private	Series			m_NewSeries;
		private IBehaviour		m_SeriesBehaviour;
		private IVisualStyle	m_VisualStyle;

	}
}
