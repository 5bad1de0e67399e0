using UnityEngine;

// a place an item can be dragged from or dropped on, inside an RGDragArea
public class RGDragSocket : UIView
{
	public int socketID;
	public int customID1;
	public int customID2;
	public bool isHidden;
	public bool isDisabled;
	public bool isHighlighted;
	public bool isActive;

	private RGDragArea m_dragArea;

	public void setDragArea(RGDragArea dragArea)
	{
		m_dragArea = dragArea;
	}

	// non-zero when the point, in the drag area's space, lies within this socket
	public int intersectWithPoint(Vector2 point)
	{
		float x = 0.0f;
		float y = 0.0f;
		for (UIView view = this; view != null && view != m_dragArea; view = view.superview)
		{
			x += view.frame.origin.x;
			y += view.frame.origin.y;
		}

		CGSize size = frame.size;
		if (point.x >= x && point.x < x + size.width && point.y >= y && point.y < y + size.height)
		{
			return 1;
		}

		return 0;
	}

	public virtual void onSocketStatusChanged()
	{
	}
}
