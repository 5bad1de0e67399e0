/*
 * Delegate signatures for event callbacks: one takes a CEvent argument and one takes none.
 */
namespace UnionAssets.FLE
{
	public delegate void DataEventHandlerFunction(CEvent e);
	public delegate void EventHandlerFunction();
}
