/// <summary>
/// Base for views shown inside the event overlay. initialise and onEventBegin each attach the view
/// to the overlay's view and turn the overlay's display on, doing nothing if the view already has a
/// superview; onEventBegin also stores the event as delegate first. onAnimationOutFinished detaches
/// the view again, and initWithCoder clears the delegate.
/// </summary>
public class EventView : UIView
{
	protected IEventWithView m_eventDelegate;

	public EventView()
	{
	}

	public virtual void setupOutletCollection()
	{
	}

	public virtual void initialise()
	{
		// Already on screen
		if(superview != null)
		{
			return;
		}

		// Attach to the event overlay and make it show
		OverlayEvent eventOverlay = (OverlayEvent)OverlayManager.it().getComponent(OverlayComponentType.eOverlayEvent);
		eventOverlay.view.addSubview(this);
		eventOverlay.display(true);
	}

	public virtual void onAnimationOutFinished()
	{
		if(superview != null)
		{
			removeFromSuperview();
		}
	}

	public virtual void onEventBegin(IEventWithView delegateVar)
	{
		m_eventDelegate = delegateVar;

		// Nothing more to do if we are already shown
		if(superview != null)
		{
			return;
		}

		OverlayEvent overlay = (OverlayEvent)OverlayManager.it().getComponent(OverlayComponentType.eOverlayEvent);
		overlay.view.addSubview(this);
		overlay.display(true);
	}

	public override void dealloc()
	{
		base.dealloc();
	}

	public override object initWithCoder(NSCoder aDecoder)
	{
		base.initWithCoder(aDecoder);

		if(this != null)
		{
			m_eventDelegate = null;
		}

		return this;
	}

	public virtual void escapePressed()
	{
	}
}
