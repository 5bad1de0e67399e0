/*
 * Base for the gesture recognizers, keeping the shared location, target delegate and public state.
 * It gives empty NGUI event hooks and an empty per-frame update for subclasses to override.
 * locationInView returns the stored location whatever view is passed.
 */
using UnityEngine;

public class UIGestureRecognizer {
    protected Vector2 location;
    private int minTouches = 1;
    private int maxTouches = 1;
    private bool cancelsTouchesInView;
    protected UIGestureRecognizerDelegate target;

    public UIGestureRecognizerState state;

    public UIGestureRecognizer() {
    }
    
    public virtual void update() { }

    public void release() { }
    
    public Vector2 locationInView(UIView view) { return location; }

    public void setDelegate(UIGestureRecognizerDelegate d) {
        target = d;
    }

    public void setCancelsTouchesInView(bool enabled) {
        cancelsTouchesInView = enabled;
    }

    public void setMinimumNumberOfTouches(int num) {
        minTouches = num;
    }

    public void setMaximumNumberOfTouches(int num) {
        maxTouches = num;
    }

    public virtual void OnClick() { }
    public virtual void OnPress(bool pressed) { }
    public virtual void OnHover(bool isOver) { }
}
