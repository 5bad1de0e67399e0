// Stand-in for the NGUI UI toolkit: state only, renders nothing.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	protected Transform mParent;
	protected bool mDragging = false;

	void OnDragStart()
	{
		if (!enabled || mDragging) return;
		mDragging = true;
		OnDragDropStart();
	}

	void OnDragEnd()
	{
		if (!mDragging) return;
		mDragging = false;
		OnDragDropRelease(UICamera.hoveredObject);
	}

	protected virtual void OnDragDropStart()
	{
		mParent = transform.parent;
		UIDragScrollView dragScroll = GetComponent<UIDragScrollView>();
		if (dragScroll != null) dragScroll.enabled = false;
	}

	// Dropped on a container: it becomes the item's parent; anywhere else, the item goes back.
	protected virtual void OnDragDropRelease(GameObject surface)
	{
		UIDragDropContainer container = (surface != null) ? NGUITools.FindInParents<UIDragDropContainer>(surface) : null;
		if (container != null)
		{
			Transform target = (container.reparentTarget != null) ? container.reparentTarget : container.transform;
			transform.parent = target;
		}
		else
		{
			transform.parent = mParent;
		}
		UIDragScrollView dragScroll = GetComponent<UIDragScrollView>();
		if (dragScroll != null) dragScroll.enabled = true;
	}
}
