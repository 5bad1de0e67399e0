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

	// non-zero when the point, in the drag area's space (y down), lies within this socket's widget
	public int intersectWithPoint(Vector2 point)
	{
		if (unityWidget == null || !unityWidget.gameObject.activeInHierarchy || m_dragArea == null || m_dragArea.unityWidget == null)
		{
			return 0;
		}

		Vector3 world = m_dragArea.unityWidget.transform.TransformPoint(new Vector3(point.x, -point.y, 0.0f));
		Vector3 local = unityWidget.transform.InverseTransformPoint(world);

		Vector3[] corners = unityWidget.localCorners;
		if (local.x >= corners[0].x && local.x < corners[2].x && local.y > corners[0].y && local.y <= corners[2].y)
		{
			return 1;
		}

		return 0;
	}

	public virtual void onSocketStatusChanged()
	{
	}
}
