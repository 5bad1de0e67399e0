/*
 * Tracks a single-pointer drag and reports motion frame by frame. While pressed with fewer than
 * two touches down, update sets translation to the pointer's movement since the previous frame and
 * calls the action. The first frame of a drag only records the position, so a stale lastPos never
 * produces a jump.
 */
using UnityEngine;

public class UIPanGestureRecognizer : UIGestureRecognizer {
    public delegate void PanAction(UIPanGestureRecognizer gesture);
    private PanAction action;

    private Vector2 translation;
    private Vector2 lastPos;
    private bool wasPanning = false;
    private bool panning = false;

    public UIPanGestureRecognizer() { }

    public UIPanGestureRecognizer initWithTargetaction(UIGestureRecognizerDelegate d, PanAction act) {
        target = d;
        action = act;
        return this;
    }

    public Vector2 translationInView(UIView view) {
        if (view == null) return translation;
        // Reading subtracts the view's global origin and setTranslationinView adds it, so the two
        // convert in opposite directions.
        return translation - view.globalOrigin();
    }

    public void setTranslationinView(
        Vector2 t,
        UIView view) {
        if (view == null) {
            translation = t;
        } else {
            translation = t + view.globalOrigin();
        }
    }

    public override void OnPress(bool pressed)
    {
        panning = pressed;
    }

    public override void update() {
        Vector2 pos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        if (Input.touchCount < 2 && panning) {
            if (wasPanning) {
                translation.x = pos.x - lastPos.x;
                translation.y = pos.y - lastPos.y;
                
                action(this);
            } else {
                wasPanning = true;
            }
        } else {
            wasPanning = false;
        }
        lastPos = pos;
    }
}
