/*
 * Records a node move that has already happened, since the constructor does not set any position.
 * Undo sets the node back to the initial point, and Redo sets it to the final point.
 */
namespace Obvolin.Actions
{
	using System.Drawing;

	public class Act_MoveNode : UndoActionBase, IAction
	{
		public Act_MoveNode(UIUpdate UpdateManager, INode Node, PointF ptInitial, PointF ptFinal) : base(UpdateManager)
		{
			m_Node		=	Node;
			m_ptInitial	=	ptInitial;
			m_ptFinal	=	ptFinal;
			UpdateManager.Dirty = true;
		}

		public bool Undo(UIUpdate UpdateManager)
		{
			m_Node.SetPosition(m_ptInitial);
			RestoreDirty(UpdateManager);
			return	true;
		}

		public bool Redo(UIUpdate UpdateManager)
		{
			m_Node.SetPosition(m_ptFinal);
			UpdateManager.Dirty = true;
			return	true;
		}

		// Private member variables
		INode m_Node;
		PointF m_ptInitial;
		PointF m_ptFinal;
	}
}
