/*
 * Detects a press held nearly still for minimumPressDuration seconds. OnPress resets the timer and
 * records the start point, and update adds frame time while pressed. update cancels once the
 * pointer drifts past dragCancelThreshold, and otherwise fires targetAction once with state Began.
 * After firing or cancelling, nothing more happens until a new press.
 */
using UnityEngine;

public class UILongPressGestureRecognizer : UIGestureRecognizer {
    public delegate void ActionDelegate(UILongPressGestureRecognizer recognizer);
    public UIGestureRecognizerDelegate delegateVar;
    public ActionDelegate targetAction;
    public float minimumPressDuration = 0.5f;

    private float dragCancelThreshold = 2.0f;  // Distance, in pixels, the mouse/touch may move before the long press is cancelled.
    private Vector2 startPos;
    private float timePressing = 0.0f;
    private bool actionFired = false;
    private bool isPressed = false;
    private UICamera.MouseOrTouch touch;

    public UILongPressGestureRecognizer() { }
    
    public UILongPressGestureRecognizer initWithTargetaction(UIGestureRecognizerDelegate target, ActionDelegate action) {
        delegateVar = target;
        targetAction = action;
        
        // The cancel distance grows with screen width and never drops below 1 pixel: a
        // 1024-pixel-wide screen gives 4, a 200-pixel one gives 1.
        dragCancelThreshold = Mathf.Max(Screen.width / 256.0f, 1.0f);
        return this;
    }

    public override void OnPress(bool pressed) {
        timePressing = 0.0f;
        actionFired = false;
        isPressed = pressed;
        touch = UICamera.currentTouch;
        if (pressed) {
            location = new Vector2(UICamera.currentTouch.pos.x, Screen.height - UICamera.currentTouch.pos.y);
            // Both points flip y to a top-left origin; the drift check in update compares
            // Input.mousePosition against this start, not the NGUI touch.
            startPos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        }
    }
    
    public override void update() {
        if (isPressed) {
            timePressing += Time.deltaTime;
            Vector2 pos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
            if ((pos - startPos).magnitude > dragCancelThreshold) {
                actionFired = false;
                isPressed = false;
                timePressing = 0.0f;
            } else if (timePressing >= minimumPressDuration) {
                touch.clickNotification = UICamera.ClickNotification.None;  // Prevent us from firing a regular press action
                if (!actionFired) {
                    actionFired = true;
                    isPressed = false;  // Need to wait for another press
                    timePressing = 0.0f;
                    state = UIGestureRecognizerState.Began;

                    targetAction(this);
                }
            }
        }
    }
}
