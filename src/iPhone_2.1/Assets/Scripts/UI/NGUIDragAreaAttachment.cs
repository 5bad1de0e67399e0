/*
 * Turns NGUI press and drag callbacks, and controller calls that pass their own position, into
 * touch-style calls on the assigned UIView. Each call wraps one UITouch holding the screen
 * position in a new NSSet and sends it, with a new UIEvent, to the began, ended or moved handler.
 * view is used without a null check, so it must be set before any event arrives.
 */
using UnityEngine;

public class UIDragAreaAttachment : MonoBehaviour
{
	public UIView view;
	
	public void OnPress (bool isPressed)
	{
		NSSet set = new NSSet ();
		UITouch touch = new UITouch ();
		touch.screenPos = new Vector3 (UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y, 0.0f);
		
		set.Add (touch);
		if (isPressed) {
			view.touchesBeganwithEvent (set, new UIEvent ());
		} else {
			view.touchesEndedwithEvent (set, new UIEvent ());
		}
	}

	public void ControllerPress(bool isPressed, Vector3 screenPos) {
		NSSet set = new NSSet ();
		UITouch touch = new UITouch ();
		touch.screenPos = screenPos;
		set.Add (touch);
		if (isPressed) {
			view.touchesBeganwithEvent (set, new UIEvent ());
		} else {
			view.touchesEndedwithEvent (set, new UIEvent ());
		}
	}
	
	public void OnDrag ()
	{
		NSSet set = new NSSet ();
		
		UITouch touch = new UITouch ();
		touch.screenPos = new Vector3 (UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y, 0.0f);
		set.Add (touch);
		view.touchesMovedwithEvent (set, new UIEvent ());
	}
	
	public void ControllerDrag (Vector3 screenPos)
	{
		NSSet set = new NSSet ();
		UITouch touch = new UITouch ();
		touch.screenPos = screenPos;
		set.Add (touch);
		view.touchesMovedwithEvent (set, new UIEvent ());
	}
}
