// Stand-in for the NGUI UI toolkit: state only, renders nothing.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
		Custom,
	}

	public enum DragEffect
	{
		None,
		Momentum,
		MomentumAndSpring,
	}

	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public bool restrictWithinPanel = true;
	public bool iOSDragEmulation = true;
	public Vector2 customMovement = new Vector2(1f, 0f);

	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;

	UIPanel mPanel;
	bool mPressed = false;
	bool mDragStarted = false;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	// The content's bounds, in the scroll view's own space.
	public Bounds bounds
	{
		get { return NGUIMath.CalculateRelativeWidgetBounds(transform, false); }
	}

	bool canMoveHorizontally
	{
		get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); }
	}

	bool canMoveVertically
	{
		get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); }
	}

	public bool shouldMoveVertically
	{
		get { return Mathf.RoundToInt(bounds.size.y - panel.height) > 0; }
	}

	// The clipped area with the scroll offset applied: centre (x, y) and size (z, w).
	Vector4 finalClipRegion
	{
		get
		{
			Vector2 size = panel.GetViewSize();
			Vector4 cr = panel.baseClipRegion;
			Vector2 co = panel.clipOffset;
			return new Vector4(cr.x + co.x, cr.y + co.y, size.x, size.y);
		}
	}

	// Moves the content and the clipped area together, so the view shows another part of it.
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		Vector2 co = panel.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		panel.clipOffset = co;
		UpdateScrollbars(false);
	}

	public bool RestrictWithinBounds(bool instant)
	{
		Bounds b = bounds;
		Vector3 constraint = CalculateConstrainOffset(b.min, b.max);
		if (!canMoveHorizontally) constraint.x = 0f;
		if (!canMoveVertically) constraint.y = 0f;
		if (constraint.sqrMagnitude > 0.1f)
		{
			// instant is ignored and the content jumps at once; NGUI springs it into place unless
			// instant is true.
			MoveRelative(constraint);
			return true;
		}
		return false;
	}

	// Back to the top-left corner of the content.
	public void ResetPosition()
	{
		SetDragAmount(0f, 0f, false);
		SetDragAmount(0f, 0f, true);
	}

	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;
		Vector4 clip = finalClipRegion;
		float hx = clip.z * 0.5f;
		// NGUI shrinks these halves by the panel's clip softness under soft clipping; this stub
		// does not.
		float hy = clip.w * 0.5f;
		float left = b.min.x + hx;
		float right = b.max.x - hx;
		float bottom = b.min.y + hy;
		float top = b.max.y - hy;
		float ox = Mathf.Lerp(left, right, x);
		float oy = Mathf.Lerp(top, bottom, y);

		if (!updateScrollbars)
		{
			Vector3 pos = transform.localPosition;
			if (canMoveHorizontally) pos.x += clip.x - ox;
			if (canMoveVertically) pos.y += clip.y - oy;
			transform.localPosition = pos;
		}
		if (canMoveHorizontally) clip.x = ox;
		if (canMoveVertically) clip.y = oy;
		Vector4 cr = panel.baseClipRegion;
		panel.clipOffset = new Vector2(clip.x - cr.x, clip.y - cr.y);
	}

	public void UpdateScrollbars()
	{
		UpdateScrollbars(true);
	}

	// No scroll bars are kept, and the bounds are worked out whenever they are asked for.
	public void UpdateScrollbars(bool recalculateBounds)
	{
	}

	public void Press(bool pressed)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		if (pressed)
		{
			mPressed = true;
			mDragStarted = false;
		}
		else if (mPressed)
		{
			mPressed = false;
			if (restrictWithinPanel && panel.clipping != UIDrawCall.Clipping.None) RestrictWithinBounds(dragEffect == DragEffect.None);
			if (mDragStarted && onDragFinished != null) onDragFinished();
			mDragStarted = false;
		}
	}

	public void Drag(Vector2 delta)
	{
		if (!mPressed || !enabled || !gameObject.activeInHierarchy) return;
		if (!mDragStarted)
		{
			mDragStarted = true;
			if (onDragStarted != null) onDragStarted();
		}
		// Screen pixels to UI units
		UIRoot rt = panel.root;
		// NGUI instead projects the pointer onto the panel's plane to find the move, and it adds
		// momentum and, with iOSDragEmulation, resistance past the edges. None of that happens
		// here.
		float scale = (rt != null) ? (float)rt.activeHeight / Screen.height : 1f;
		Vector3 offset = new Vector3(delta.x * scale, delta.y * scale, 0f);
		if (movement == Movement.Horizontal) offset.y = 0f;
		else if (movement == Movement.Vertical) offset.x = 0f;
		else if (movement == Movement.Custom)
		{
			offset.x *= customMovement.x;
			offset.y *= customMovement.y;
		}
		MoveRelative(offset);
	}

	// How far the content must move to lie within the clipped area.
	Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector4 cr = finalClipRegion;
		float offsetX = cr.z * 0.5f;
		float offsetY = cr.w * 0.5f;
		Vector2 minArea = new Vector2(cr.x - offsetX, cr.y - offsetY);
		Vector2 maxArea = new Vector2(cr.x + offsetX, cr.y + offsetY);

		float contentX = max.x - min.x;
		float contentY = max.y - min.y;
		float areaX = maxArea.x - minArea.x;
		float areaY = maxArea.y - minArea.y;
		if (contentX > areaX)
		{
			float diff = contentX - areaX;
			minArea.x -= diff;
			maxArea.x += diff;
		}
		if (contentY > areaY)
		{
			float diff = contentY - areaY;
			minArea.y -= diff;
			maxArea.y += diff;
		}

		Vector3 offset = Vector3.zero;
		if (min.x < minArea.x) offset.x += minArea.x - min.x;
		if (max.x > maxArea.x) offset.x -= max.x - maxArea.x;
		if (min.y < minArea.y) offset.y += minArea.y - min.y;
		if (max.y > maxArea.y) offset.y -= max.y - maxArea.y;
		return offset;
	}
}
