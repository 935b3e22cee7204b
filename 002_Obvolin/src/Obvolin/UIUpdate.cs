/*
 * Forwards refresh, series-manager and dirty-flag requests to the main form. UndoManager hands it
 * to each action's Undo and Redo.
 */
namespace Obvolin
{
	/// <summary>
	/// Support class for UIUpdateManager
	/// </summary>
	public class UIUpdate
	{
		frmApp		m_MainUI;

		public UIUpdate(frmApp MainUI)
		{
			m_MainUI = MainUI;
		}

		public void UpdateAxisControls ()
		{
			m_MainUI.UpdateAxisControls ();
		}

		public void UpdateSeriesProperties ()
		{
			m_MainUI.UpdateSeriesProperties ();
		}

		public void RefreshGraph ()
		{
			m_MainUI.RefreshGraph ();
		}

		public void RefreshSeriesNames ()
		{
			m_MainUI.RefreshSeriesNames ();
		}

		public SeriesManager GetSeriesManager ()
		{
			return m_MainUI.GetSeriesManager ();
		}

		public bool Dirty
		{
			get { return m_MainUI.IsDirty (); }
			// True calls MarkDirty and false calls ClearDirty. Reading asks the form through
			// IsDirty.
			set 
			{ 
				if ( value )
				{
					m_MainUI.MarkDirty (); 
				}
				else
				{
					m_MainUI.ClearDirty ();
				}
			}
		}
	}
}
