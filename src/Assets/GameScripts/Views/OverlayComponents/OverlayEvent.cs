/*
 * Hosts the event views and brings the event overlay on screen while display(true) is set. A
 * name-to-tag dictionary lets findViewByName pick a view. Each update, while displaying, the
 * overlay is asked to show and Escape or joystick button 1 is forwarded to the current event's
 * view. ShowCallback runs once when the component reaches the showing state. The overlay's
 * hide-finished notice is passed on to the current event. Depth recalculation lifts the
 * warrior-decision view's panels above the given depth.
 */
using ExtensionMethods;

public class OverlayEvent : OverlayComponent
{
	private NSArray<EventView> m_views;
	private NSDictionary m_viewNames;

	public OverlayEvent()
	{
		m_displaying = false;
		m_currentEvent = null;
	}

	bool m_displaying;
	IEventWithView m_currentEvent;
	public System.Action ShowCallback;

	public virtual void setCurrentEvent(IEventWithView eventVar)
	{
		m_currentEvent = eventVar;
	}

	public virtual EventView findViewByName(string name)
	{
		// Maps the name to a tag, then returns the first view with that tag, or null when none
		// matches.
		DictionaryValueItem viewTag = m_viewNames.objectForKey(name);

		// Go through our views - find the first view with a matching tag
		foreach (EventView view in m_views)
		{
			if(view.tag == viewTag.intValue())
			{
				return view;
			}
		}

		return null;
	}

	public virtual void display(bool enable)
	{
		// Only records the flag; updateComponent does the actual showing each frame.
		m_displaying = enable;
	}

	public override void dealloc()
	{
		m_viewNames.release();
		m_views.release();
		base.dealloc();
	}

	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
	{
		base.initWithViewofType(view, theType);

		name = "Event Overlay";

		showAnimation = OverlayAnimation.eOverlayAnimationFade;
		hideAnimation = OverlayAnimation.eOverlayAnimationFade;

		showAnimationDuration = 0.5f;
		hideAnimationDuration = 0.5f;

		//set the position
		targetTransform = new UnityEngine.Vector2((m_coreView.bounds.size.width - this.view.bounds.size.width) / 2, (m_coreView.bounds.size.height - this.view.bounds.size.height) / 2);

		this.view.alpha = 1.0f;

		m_displaying = false;
		m_currentEvent = null;

		// I assume doing this really only makes sense if there is more than one, but whatever, it's very cheap...
		m_views.Sort(UIView.compareTag);
		// Pairs of tag then name; the final null ends the list.
		m_viewNames = NSDictionary.dictionaryWithObjectsAndKeys(
					NSNumber.numberWithInt((int)eIDEventView.eIDEventDecision), "gen_text_decision",
					NSNumber.numberWithInt((int)eIDEventView.eIDEventReceiveItem), "gen_receive_item",
					NSNumber.numberWithInt((int)eIDEventView.eIDEventUpdateQuest), "gen_quest_update",
					NSNumber.numberWithInt((int)eIDEventView.eIDEventRollWarriors), "gen_roll_warriors",
					NSNumber.numberWithInt((int)eIDEventView.eIDEventWarriorDecision), "gen_warrior_decision",
					NSNumber.numberWithInt((int)eIDEventView.eIDEventApplyTalent), "gen_apply_talent",
					NSNumber.numberWithInt((int)eIDEventView.eIDEventSelectGoldAmount), "gen_select_gold_amount", 
					NSNumber.numberWithInt((int)eIDEventView.eIDEventTextLarge), "gen_text_large", 
					NSNumber.numberWithInt((int)eIDEventView.eIDEventShowImage), "gen_show_image", 
					null);

		foreach (EventView view2 in m_views)
		{
			// Create the stuff in each defined view
			view2.setupOutletCollection();

			// Don't have any loaded when the game starts
			if(view2.superview != null)
			{
				// Detached so that no event view shows until initialise or onEventBegin attaches
				// it.
				view2.removeFromSuperview();
			}
		}

		return this;
	}

	public override void updateComponent(float timeStep)
	{
		if(m_displaying)
		{
			OverlayManager.it().showComponent(OverlayComponentType.eOverlayEvent);

			if(UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape) || UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.JoystickButton1))
			{
				// Relies on a current event having been set while the overlay is displaying.
				m_currentEvent.m_view.escapePressed();
			}
		}

		base.updateComponent(timeStep);

		if(ShowCallback != null)
		{
			if(state == OverlayComponentState.eOverlayComponentShowing)
			{
				// Cleared before invoking, so the callback runs once, and a callback that sets a
				// new one is not wiped.
				System.Action ShowCallbackCopy = ShowCallback;
				ShowCallback = null;

				ShowCallbackCopy();
			}
		}
	}

	public override void onAnimationOutFinished()
	{
		base.onAnimationOutFinished();

		if(m_currentEvent != null)
		{
			m_currentEvent.onAnimationOutFinished();
		}
	}

	public override void recalculateDepthCallback(ref int currentDepth)
	{ 
		// We are given currentDepth - and we need to apply currentDepth + 1 to our NGUI Panels
		DictionaryValueItem viewTag = m_viewNames.objectForKey(EventWarriorDecision.getNameStatic());

		// Go through our views - find the first view with a matching tag
		foreach (EventView view in m_views)
		{
			if(view.tag == viewTag.intValue())
			{
				// Container gets depth + 1, its scroll view + 2, the slide overlay + 3, so each
				// draws above the one before.
				view.unityWidget.transform.FindChild("slideContainer").GetComponent<UIPanel>().depth = currentDepth + 1;
				view.unityWidget.transform.FindChild("slideContainer/m_warriorSlide/UIScrollContainer/UIScrollView").GetComponent<UIPanel>().depth = currentDepth + 2;
				view.unityWidget.transform.FindChild("slideOverlay").GetComponent<UIPanel>().depth = currentDepth + 3;
			}
		}
	}
}
