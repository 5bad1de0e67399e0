/*
 * Base for events shown through the overlay. setupView finds the view named after the event and
 * makes this event the overlay's current one, and onEventBegin hands off to that view.
 * requestFinishEvent only marks the action committed and hides the overlay; onAnimationOutFinished
 * clears the current event and actually finishes it.
 */
using UnityEngine;

public abstract class IEventWithView : IEvent
{
	/// <summary>
	/// Null until setupView runs, so setupView must be called before onEventBegin or
	/// onAnimationOutFinished.
	/// </summary>
	public EventView m_view;
	protected bool m_actionCommitted;

	public IEventWithView(NSMutableDictionary dictionary) : base(dictionary)
	{
		this.m_view = null;
		this.m_actionCommitted = false;
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	public override void onEventBegin()
	{
		this.m_view.onEventBegin(this);
	}
	public override void requestFinishEvent()
	{
		this.m_actionCommitted = true;
		OverlayEvent overlayEvent = (OverlayEvent) OverlayManager.it().getComponent(OverlayComponentType.eOverlayEvent);
		overlayEvent.display(false);
	}
	public virtual void setupView(NSMutableDictionary dictionary)
	{
		string viewString = this.getNameIEvent();
		OverlayEvent overlayEvent = (OverlayEvent) OverlayManager.it().getComponent(OverlayComponentType.eOverlayEvent);
		this.m_view = overlayEvent.findViewByName(viewString);
		overlayEvent.setCurrentEvent(this);
	}

	public void onAnimationOutFinished()
	{
		this.m_view.onAnimationOutFinished();
		OverlayEvent overlayEvent = (OverlayEvent) OverlayManager.it().getComponent(OverlayComponentType.eOverlayEvent);
		overlayEvent.setCurrentEvent(null);
		this.finishEvent();
	}
	public abstract void onViewEvent(NSMutableDictionary dictionary);

	public bool isActionCommitted()
	{
		return this.m_actionCommitted;
	}
}
