/*
 * Undo actions use this base to capture the document's Dirty flag at construction, before each
 * derived constructor sets Dirty to true. Undo calls RestoreDirty to put the earlier value back,
 * so undoing the first edit after a save leaves the document clean again.
 */
namespace Obvolin
{
	public class UndoActionBase
	{
		#region Construction
		public UndoActionBase(UIUpdate	UpdateManager)
		{
			m_bDirty	=	UpdateManager.Dirty;
		}
		#endregion
		#region Public Methods
		public	void	RestoreDirty(UIUpdate	UpdateManager)
		{
			UpdateManager.Dirty	=	m_bDirty;
		}
		#endregion
		#region Member Variables
		protected	bool	m_bDirty;
		#endregion
	}
}
