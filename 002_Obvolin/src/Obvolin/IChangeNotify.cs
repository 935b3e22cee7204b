/*
 * Listener that collections and managers call after their contents change.
 */
namespace Obvolin
{
	public interface IChangeNotify
	{
		void OnValueChanged ();
	}
}
