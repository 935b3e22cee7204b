/*
 * Keeps two stacks of IAction, undo and redo, and moves actions between them. Undo pops the newest
 * undo entry, calls its Undo and on success pushes it onto redo; Redo does the reverse. Any step
 * that fails clears both histories. A newly recorded action goes onto the undo stack and clears
 * redo. UndoActionBase captures the UI dirty flag when an action is constructed so that it can be
 * put back later.
 */
using log4net;

namespace Obvolin
{
    public class UndoManager
    {
        private IUIApplication m_UI;
        /// <summary>
        /// The end of each list is the top of its stack; Undo and Redo both read and remove at
        /// Count - 1.
        /// </summary>
        private UndoCollection m_UndoCollection;
        private UndoCollection m_RedoCollection;
        /// <summary>
        /// Logger for the undo log
        /// </summary>
        private log4net.ILog m_Log = log4net.LogManager.GetLogger("Undo");
	
        public UndoManager(IUIApplication UI)
        {
            m_UI = UI;
            m_UndoCollection = new UndoCollection();
            m_RedoCollection = new UndoCollection();	
        }

        public IUIApplication UpdateManager
        {
            get { return m_UI; }
        }

        public void Undo(int nActions)
        {
            // Stops after nActions steps or when the stack runs out, so Undo(3) with two entries
            // undoes two, and zero or less does nothing.
            while (nActions > 0 && m_UndoCollection.Count > 0)
            {
                IAction UndoAction = m_UndoCollection[m_UndoCollection.Count - 1];
                // Remove it from the stack
    			m_UndoCollection.RemoveAt(m_UndoCollection.Count - 1);                
                m_Log.InfoFormat("Undo: {0}", UndoAction.GetType().ToString() );
                bool bSuccess = UndoAction.Undo(m_UI);
                if (bSuccess)
                {
                    m_RedoCollection.Add(UndoAction);
                }
                else
                {
                    // The popped action is discarded too; with both stacks empty the loop ends on
                    // its next check.
                    ClearUndoAndRedo();
                }
                nActions--;
            }                                
        }

        public void Redo(int nActions)
        {
            while (nActions > 0 && m_RedoCollection.Count > 0)
            {
                IAction RedoAction = m_RedoCollection[m_RedoCollection.Count - 1];
                // Remove it from the stack
                m_RedoCollection.RemoveAt(m_RedoCollection.Count - 1);
                m_Log.InfoFormat("Redo: {0}", RedoAction.GetType().ToString());
                bool bSuccess = RedoAction.Redo(m_UI);
                if (bSuccess)
                {
                    m_UndoCollection.Add(RedoAction);
                }
                else
                {
                    ClearUndoAndRedo();
                }
                nActions--;
            }             
        }

        public void AddUndoableAction(IAction NewAction)
        {
            m_Log.InfoFormat("Do: {0}", NewAction.GetType().ToString());
            m_UndoCollection.Add(NewAction);
            // A new action makes any redo history unreachable, so it is dropped.
            ClearRedo();
        }

        public void ClearUndo()
        {
            m_UndoCollection.Clear();
        }

        public void ClearRedo()
        {
            m_RedoCollection.Clear();
        }

        public void ClearUndoAndRedo()
        {
            m_UndoCollection.Clear();
            m_RedoCollection.Clear();
        }

        public bool CanUndo()
        {
            return m_UndoCollection.Count != 0;
        }

        public bool CanRedo()
        {
            return m_RedoCollection.Count != 0;
        }
    }

    public class UndoActionBase
    {
        protected bool m_bDirty;	

        public UndoActionBase(IUIApplication UI)
        {
            // Captures the UI dirty flag as it stands when the action is constructed; RestoreDirty
            // writes it back.
            m_bDirty = UI.IsDirty();
        }

        public void RestoreDirty(IUIApplication UI)
        {
            UI.SetDirty(m_bDirty);
        }
    }
}
