/// <summary>
/// Links a view with an owner, so that gesture recognizers on the view forward each callback, along
/// with the view, to the owner's matching handler. initWithViewowner must run before
/// registerGesture, because it creates the gesture list. Each registered recognizer gets this
/// object as its delegate and is kept in the list so dealloc can detach it.
/// </summary>
public class InputControl : UIGestureRecognizerDelegate
{
    private UIView m_view;
    private IGestureResponder m_owner;
    private NSMutableArray m_gestures;
    
    public InputControl()
    {
    }
    
    public virtual object initWithViewowner(UIView view, IGestureResponder owner)
    {
        m_view = view;
        m_owner = owner;
        m_gestures = new NSMutableArray();
        
        return this;
    }
    
    public virtual void onTap(UITapGestureRecognizer gesture)
    {
        m_owner.onTap(gesture, m_view);
    }
    public virtual void onPan(UIPanGestureRecognizer gesture)
    {
        m_owner.onPan(gesture, m_view);
    }
    public virtual void onPinch(UIPinchGestureRecognizer gesture)
    {
        m_owner.onPinch(gesture, m_view);
    }
    public virtual void onRotate(UIRotationGestureRecognizer gesture)
    {
        m_owner.onRotate(gesture, m_view);
    }
    public virtual void onLongPress(UILongPressGestureRecognizer gesture)
    {
        m_owner.onLongPress(gesture, m_view);
    }
    /// <summary>
    /// A gesture registered while no view is set is still stored and delegated, but it is not
    /// attached to anything.
    /// </summary>
    public virtual void registerGesture(UIGestureRecognizer gesture)
    {
        gesture.setDelegate(this);
        m_gestures.addObject(gesture);
        if (m_view != null)
        {
            m_view.addGestureRecognizer(gesture);
        }
    }
    
    
    private void dealloc()
    {
        foreach (UIGestureRecognizer gesture in m_gestures)
        {
			m_view.removeGestureRecognizer(gesture);
        }
        m_view.release();
        m_gestures.release();
    }
    /// <summary>
    /// Returns 1 only for recognizers of different types, so a pan and a pinch can run together but
    /// two pans cannot.
    /// </summary>
    private int gestureRecognizershouldRecognizeSimultaneouslyWithGestureRecognizer(UIGestureRecognizer gestureRecognizer, UIGestureRecognizer otherGestureRecognizer)
    {
        return (gestureRecognizer.GetType() != otherGestureRecognizer.GetType()) ? 1 : 0;
    }
}
