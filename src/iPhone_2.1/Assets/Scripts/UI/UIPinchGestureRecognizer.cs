/*
 * Changes a zoom scale and calls the action on each change. While hovered, or while DungeonCrawler
 * or MapCrawler is active, joystick axes 7 and 8 and the plus, equals and minus keys adjust scale,
 * returning early so that frame skips touch handling. Otherwise, with multitouch on and at least
 * two presses counted, the change in normalised distance between the first two touches is added to
 * scale. Clamping to 0..maxScale happens only in that touch branch.
 */
using System;
using UnityEngine;

public class UIPinchGestureRecognizer : UIGestureRecognizer {
    public delegate void PinchAction(UIPinchGestureRecognizer gesture);
    private PinchAction action;

    private float lastDist;
    private bool wasPinching = false;
    private bool isMouseOver = false;
    private int numPressed = 0;

    public float scale = 1.0f;
    public float maxScale = 10.0f;
    public float pinchScale = 4.0f;

    public UIPinchGestureRecognizer() { }

    public UIPinchGestureRecognizer initWithTargetaction(UIGestureRecognizerDelegate d, PinchAction act) {
        target = d;
        action = act;
        return this;
    }

    public override void OnHover(bool isOver)
    {
        isMouseOver = isOver;
    }

    public override void OnPress(bool pressed)
    {
        if (pressed)
            numPressed++;
        else
            numPressed--;
    }

    public override void update() {

        // Pinch to zoom. Experimental.
        if (isMouseOver || DungeonCrawler.Active || MapCrawler.Active)
        {
            float zoomScale = 0f;
            
            float delta = Input.GetAxis("Joystick Axis 7") - Input.GetAxis("Joystick Axis 8"); 
            // Differences within 0.2 of zero are ignored; beyond that, scale moves by the
            // difference per second, so 1.0 at 60 fps adds about 0.017 a frame.
            if (Mathf.Abs(delta) > 0.2f) {
                zoomScale += delta*Time.deltaTime;
            }

            
            scale += zoomScale;
            if (Input.GetKeyDown(KeyCode.Equals) || Input.GetKeyDown(KeyCode.Plus))
            {
                scale += 0.1f;
                action(this);
                return;
            }
            else if (Input.GetKeyDown(KeyCode.Minus))
            {
                scale -= 0.1f;
                action(this);
                return;
            }
            else if (Mathf.Abs(zoomScale) > float.Epsilon) {
                action(this);
                return;
            }
        }

        
        if (Input.touchCount == 0)
            numPressed = 0;
        
        if (Input.multiTouchEnabled && numPressed >= 2) {
            Vector2 p0 = Input.touches[0].position;
            Vector2 p1 = Input.touches[1].position;
            // Distance is a fraction of the screen diagonal times pinchScale: touches 1000 pixels
            // apart on a 1920 by 1080 screen (diagonal about 2203) give 4 × 0.454 ≈ 1.82.
            float dist = pinchScale*(new Vector2(p1.x-p0.x, p1.y-p0.y).magnitude/new Vector2(Screen.width, Screen.height).magnitude);

            // The first pinching frame only stores lastDist, so the starting spread is not counted
            // as a change.
            if (wasPinching) {
                if (Mathf.Abs(dist - lastDist) > float.Epsilon) {
                    scale += (dist - lastDist);
                    scale = Mathf.Clamp(scale, 0f, maxScale);
                    action(this);
                }
            } else {
                wasPinching = true;
            }
            
            lastDist = dist;
        } else {
            wasPinching = false;
        }
    }
}
