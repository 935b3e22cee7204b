/*
 * Removes one point from a scatter series as soon as the action is built and keeps what was
 * removed, so Undo can put it back at the same index and Redo can take it out again; each step
 * refreshes the graph and updates the dirty flag.
 */
#region usings
using System.Collections.Generic;
#endregion

namespace Obvolin.Actions
{
	public class Act_RemoveScatterNode : UndoActionBase, IAction
	{
		#region private members 
			private Tracing.ScatterSeries.ScatterSeries m_Series;
			private int m_nPoint;
			private System.Drawing.PointF m_ptValue;
		#endregion

		#region constructors 
			public Act_RemoveScatterNode(IUIApplication UI, Tracing.ScatterSeries.ScatterSeries s, int nPoint) : base(UI)
			{
				this.m_Series = s;
				this.m_nPoint = nPoint;
				// The value returned by Remove is kept so Undo can restore the same point.
				this.m_ptValue = this.m_Series.Remove(nPoint);

				UI.SetDirty(true);		

			}





		#endregion
 
		#region IAction Members 

			public bool Undo(IUIApplication UI)
			{
				// An index of -1 marks that nothing was removed, so there is nothing to restore.
				if (this.m_nPoint == -1)
				{
					// no need to add something that was not there 
					return false;
				}

				this.m_Series.RestoreNode(this.m_nPoint, this.m_ptValue);
				UI.RefreshGraph();

				RestoreDirty(UI);

				return true;
			}

			public bool Redo(IUIApplication UI)
			{
				if (this.m_nPoint == -1)
				{
					// no need to restore what was not there 
					return false;
				}

				// now remove the point.
				this.m_ptValue = this.m_Series.Remove(m_nPoint);

				UI.RefreshGraph();
				UI.SetDirty(true);

				return true;
			}



		#endregion
	}
}
