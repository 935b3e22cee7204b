/*
 * Undoable step: UndoManager moves it to the other history on true and clears both histories on
 * false.
 */
namespace Obvolin
{
	public interface IAction
	{
		bool Undo (UIUpdate UpdateManager);
		bool Redo (UIUpdate UpdateManager);
	}
}
