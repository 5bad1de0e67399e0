/*
 * Turns a two-finger twist, or holding joystick button 4 or 5, into a running rotation value and
 * calls the action on each change. OnPress counts presses. With multitouch on and at least two
 * presses, update measures the angle of the line between the first two touches and adds its change
 * since the last frame, taking the first frame as the baseline.
 */
using UnityEngine;

public class UIRotationGestureRecognizer : UIGestureRecognizer {
    public delegate void RotationAction(UIRotationGestureRecognizer gesture);
    private RotationAction action;

    public float rotation;
    private float lastAbsRotation;
    private float startAngle;
    private bool wasRotating = false;
    private bool buttonPressed= false;
    private int numPressed = 0;

    public UIRotationGestureRecognizer() { }

    public UIRotationGestureRecognizer initWithTargetaction(UIGestureRecognizerDelegate d, RotationAction act) {
        target = d;
        action = act;
        return this;
    }
    
    public override void OnPress(bool pressed)
    {
        if (UICamera.currentTouchID == -2) {
            buttonPressed = pressed;
        }

        if (pressed)
            numPressed++;
        else
            numPressed--;
    }

    public override void update() {
        if (Input.touchCount == 0)
            numPressed = 0;

        if (Input.multiTouchEnabled && numPressed >= 2) {
            Vector2 p0 = Input.touches[0].position;
            Vector2 p1 = Input.touches[1].position;
            // location is the midpoint of the two touches, with y flipped to a top-left origin.
            location = (p0+p1)*0.5f;
            location.y = Screen.height - location.y;
            float angle = Mathf.Atan2(p1.y-p0.y, p1.x-p0.x);
            
            if (wasRotating) {
                float currAbsRotation = angle - startAngle;
                if (Mathf.Abs(currAbsRotation - lastAbsRotation) > float.Epsilon) {
                    // Angles are radians from Atan2: touches at (0,0) and (100,100) give π/4; if
                    // the second moves to (0,100) the angle is π/2, so rotation grows by π/4.
                    rotation += currAbsRotation - lastAbsRotation;
                    action(this);
                }
                
                lastAbsRotation = currAbsRotation;
            } else {
                startAngle = angle;
                lastAbsRotation = 0f;
                wasRotating = true;
            }
        } else {
            wasRotating = false;
        }

        if (Input.GetKey(KeyCode.JoystickButton4)) {
            location = new Vector2(Screen.width*0.5f, Screen.height*0.5f);
            // Held buttons turn about the screen centre at one radian per second, button 4
            // increasing and button 5 decreasing rotation.
            rotation += Time.deltaTime;
            action(this);
        } else if (Input.GetKey(KeyCode.JoystickButton5)) {
            location = new Vector2(Screen.width*0.5f, Screen.height*0.5f);
            rotation -= Time.deltaTime;
            action(this);
        }
    }
}
