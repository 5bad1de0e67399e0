/// <summary>
/// Drag progress: idle, an item touched, then the item being dragged.
/// </summary>
public enum DragState
{
	eDragStateIdle = 0,
	eDragStateItemTouched,
	eDragStateItemDragging
}
