/// <summary>
/// Callbacks for each drag step on a socket: touch, drag start, hover start and end, and the two
/// drag-end cases.
/// </summary>
public interface RGDragAreaDelegate
{
	void onItemTouchDown(RGDragSocket socket);
	void onItemDragBegin(RGDragSocket socket);
	void onItemDragOverBegin(RGDragSocket socket);
	void onItemDragOverEnd(RGDragSocket socket);
	void onItemDragEndDropitemBegan(RGDragSocket socket, RGDragSocket began);
	void onItemDragEndNoDropitemBegan(RGDragSocket socket, RGDragSocket began);
}
