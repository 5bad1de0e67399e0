using System;
using UnityEngine;

/// <summary>
/// Controller and keyboard handling for an NGUI scroll list item: an escape callback, paging on
/// click, and keeping the selected item inside the clipped view.
/// </summary>
public class ScrollViewKeyControls : MonoBehaviour
{
	// Private class members
	UIRoot root;
	
	// Allow the user to set the amount to scrol
	public float scrollPageAmount = 50f;
	public bool justParentScroller;
	public Action scrollDoneCallback;
	public Action OnEscape;
	void OnKey(KeyCode key){
		if(key == KeyCode.Escape || key == KeyCode.JoystickButton1){
			if(OnEscape != null){
				OnEscape ();
			}
		}
	}
	
	void OnClick(){
		// Paging happens only in controller mode, moving scrollPageAmount units per click.
		if(!justParentScroller && UICamera.currentScheme == UICamera.ControlScheme.Controller && gameObject.GetComponent<UIDragScrollView>() != null){
			UIScrollView sView = gameObject.GetComponent<UIDragScrollView>().scrollView;
			if(sView != null){
				Vector2 origPos = sView.panel.clipOffset;
				sView.MoveRelative( new Vector3(0, scrollPageAmount, 0));
				
				// If restricting to bounds pulls the view back to within 2 units of where it
				// started, the end has been reached and scrollDoneCallback fires.
				if(sView.RestrictWithinBounds(true) && Mathf.Abs(sView.panel.clipOffset.y - origPos.y) <= 2){
					if(scrollDoneCallback != null){
						scrollDoneCallback();
					}
				}
				
			}
		}
	}
	
	// Monitor when the list item gets selected
	void OnSelect (bool isSelected) {
		if (isSelected) {
			KeyNavColourChange kncc = this.GetComponent<KeyNavColourChange>();
			Bounds b;
			if(kncc != null && kncc.changeableObject != null){
				b = NGUIMath.CalculateAbsoluteWidgetBounds(kncc.changeableObject.transform);
			}else{
				b = collider.bounds;
			}

			// Calculate the top and bottom extents of the other's box
			Vector3 pos1 = b.center + Vector3.up * b.extents.y;
			// Bounds are checked against -1..1 vertically and -aspect..aspect horizontally, the
			// visible range when screen height spans 2 units.
			Vector3 pos2 = b.center + Vector3.down * b.extents.y;
			// Calculate the left and right extents of the other's box
			Vector3 pos1x = b.center + Vector3.left * b.extents.x;
			Vector3 pos2x = b.center + Vector3.right * b.extents.x;
			// Search for the innermost scroll view in the item's ancestors
			UIScrollView innerMostScrollView = this.gameObject.GetComponentInParent<UIScrollView>();
			if (innerMostScrollView != null) {
				// Try to grab a UIRoot from the element if one wasn't given
				if (root == null && this.GetComponent<UIRect>() != null) {
					root = this.GetComponent<UIRect>().root;
				}
				
				// If there is still no root, search for it
				if (root == null) {
					root = this.GetComponentInParent<UIRoot>();
				}
				
				// Determine the aspect ratio between width and height, to get the actual width (since active height is screen height)
				float aspect = UICamera.current.GetComponent<Camera>().aspect;
				
				// Check movement type of the innermost scroll view (vertical, horizontal, both)
				if (innerMostScrollView.movement == UIScrollView.Movement.Vertical) {
					// If the object is outside the bounds of the inner clipping area
					if (pos1.y > 1 || pos2.y < -1) {
						// Move it so it's within the view bounds
						if (pos2.y < -1) {
							// Example: pos2.y = -1.2 with activeHeight 720 moves the view by 0.2 *
							// 720 * 0.5 = 72 up.
							innerMostScrollView.MoveRelative(new Vector3(0, -(pos2.y + 1) * root.activeHeight * 0.5f, 0));
						}
						else {
							innerMostScrollView.MoveRelative(new Vector3(0, (1 - pos1.y) * root.activeHeight * 0.5f, 0));
						}
					}
				} else if (innerMostScrollView.movement == UIScrollView.Movement.Horizontal) {
					if (pos2x.x > aspect || pos1x.x < -aspect) {
						if (pos1x.x < -aspect) {
							// Horizontal offsets also scale by activeHeight, because the units are
							// height-based and aspect widens the visible range.
							innerMostScrollView.MoveRelative(new Vector3(-(pos1x.x + aspect) * root.activeHeight * 0.5f, 0, 0));
						}
						else {
							innerMostScrollView.MoveRelative(new Vector3((aspect - pos2x.x) * root.activeHeight * 0.5f, 0, 0));
						}
					}
				}
			}
		} else {
			// On deselect, the scroll view returns to its start position unless justParentScroller
			// is set.
			if(!justParentScroller && this.GetComponent<UIDragScrollView>() != null){
				UIScrollView sView = this.GetComponent<UIDragScrollView>().scrollView;
				if(sView != null){
					sView.ResetPosition();
				}
			}
		}
	}
}
