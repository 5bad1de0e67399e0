/*
 * Runs a countdown in seconds that fires an event chain when it reaches zero, showing the time
 * left as minutes and seconds. Its state is mirrored in a "time_counter" dictionary in the dungeon
 * blackboard folder. The setter writes that dictionary, gameUpdate writes back the remaining
 * seconds every frame, and checkTimeCounterStatus reloads the state from it. When the countdown
 * ends, the dictionary is removed before the event is requested, so a later status check finds no
 * counter and resets to "00:00".
 */
using UnityEngine;
using ELROREL;
using ExtensionMethods;

public class OverlayTimeCounter : OverlayComponent
{
	private ELROREL.UILabel m_timeRemaining;
	private float m_secondsUntilExecute;
	private int m_eventID;
	private bool m_isCounting;
	private bool m_isSilent;
	
	public OverlayTimeCounter()
	{
	}
	
	public virtual void checkTimeCounterStatus()
	{
		// Restores the counter from the blackboard. If the entry is missing, it stops counting and
		// shows "00:00".
		NSMutableDictionary dungeonFolder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder);
		NSMutableDictionary timeCounter = dungeonFolder.objectForKey("time_counter").pointerValue() as NSMutableDictionary;
		
		if (timeCounter != null)
		{
			m_isCounting = true;
			m_secondsUntilExecute = (timeCounter.objectForKey("time_counter_seconds_to_execute_event")).floatValue();
			m_eventID = (timeCounter.objectForKey("time_counter_event_to_trigger")).intValue();
			m_isSilent = (timeCounter.objectForKey("time_counter_is_silent")).boolValue();
		}
		else
		{
			m_isCounting = false;
			m_isSilent = false;
			m_secondsUntilExecute = (- 1);
			m_timeRemaining.text = "00:00";
		}
	}
	
	public virtual void removeTimeCounterFolderFromBlackboard()
	{
		NSMutableDictionary dungeonFolder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder);
		dungeonFolder.removeObjectForKey("time_counter");
	}
	
	public virtual void setTimeCounterplayEventIDisSilent(float seconds, int eventID, bool isSilent)
	{
		m_secondsUntilExecute = seconds;
		m_eventID = eventID;
		m_isCounting = true;
		m_isSilent = isSilent;
		
		NSMutableDictionary timeCounter = new NSMutableDictionary();
		timeCounter.setObjectforKey(m_secondsUntilExecute, "time_counter_seconds_to_execute_event");
		timeCounter.setObjectforKey(m_eventID, "time_counter_event_to_trigger");
		timeCounter.setObjectforKey(m_isSilent, "time_counter_is_silent");
		NSMutableDictionary dungeonFolder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder);
		dungeonFolder.setObjectforKey(timeCounter, "time_counter");
	}
	
	public virtual void stopCounting()
	{
		m_isCounting = false;
	}
	
	public override void dealloc()
	{
		m_timeRemaining.release();
		
		base.dealloc();
	}
	
	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
	{
		if (base.initWithViewofType(view, theType) != null)
		{
			name = "OverlayTimeCounter";
			showAnimation = OverlayAnimation.eOverlayAnimationFade;
			hideAnimation = OverlayAnimation.eOverlayAnimationFade;
			showAnimationDuration = 0.25f;
			hideAnimationDuration = 0.25f;
			m_isCounting = false;
			m_isSilent = false;
		}
		
		return this;
	}
	
	/// <summary>
	/// Leaving the dungeon only clears the counting flag and keeps the blackboard entry, so
	/// checkTimeCounterStatus can resume the countdown. Unless the counter is silent, it asks for
	/// the overlay to be shown on every frame.
	/// </summary>
	public override void gameUpdate(float timeStep)
	{
		if (!m_isCounting)
		{
			return;
		}
		
		if (!Dungeon.isActive())
		{
			m_isCounting = false;
			return;
		}

		if (!m_isSilent)
		{
			OverlayManager.it().showComponent(OverlayComponentType.eOverlayTimeCounter);
		}
		
		// While the game is paused, the time is not reduced, but the label and the blackboard are
		// still refreshed. The clamp keeps the stored value at zero or above.
		if (!GameControl.it().isGamePaused())
		{
			m_secondsUntilExecute -= timeStep;
			m_secondsUntilExecute = Mathf.Max(m_secondsUntilExecute, 0f);
		}
		
		NSDictionary interval = createTimeMapFromSeconds((int) m_secondsUntilExecute);
		
		string minutes = (string) interval.objectForKey("m");
		// Values under 10 are formatted with a leading 0 so that each field has two digits.
		if ((minutes.intValue()) < 10)
		{
			minutes = NSString.stringWithFormat("0%", minutes);
		}
		
		string seconds = (string) interval.objectForKey("s");
		if ((seconds.intValue()) < 10)
		{
			seconds = NSString.stringWithFormat("0%", seconds);
		}

		m_timeRemaining.text = NSString.stringWithFormat("%:%", minutes, seconds);
		
		NSMutableDictionary dungeonFolder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder);
		NSMutableDictionary timeCounter = (NSMutableDictionary) dungeonFolder.objectForKey("time_counter");
		// Saves the remaining seconds on every frame so that a reload through
		// checkTimeCounterStatus continues from the current value.
		timeCounter.setObjectforKey(m_secondsUntilExecute, "time_counter_seconds_to_execute_event");
		
		// Once at zero, the counter waits with the value held at 0 until the dungeon is idle, and
		// only then fires the event.
		if (m_secondsUntilExecute <= 0f && Dungeon.it().isIdle())
		{
			m_isCounting = false;
			removeTimeCounterFolderFromBlackboard();
			EventManager.it().requestEventChain(m_eventID);
		}
	}
	
	/// <summary>
	/// Splits whole seconds into "h", "m" and "s" entries. For example, 3725 gives h = 3725 / 3600
	/// = 1, m = (3725 % 3600) / 60 = 2 and s = 3725 % 60 = 5.
	/// </summary>
	private NSDictionary createTimeMapFromSeconds(int seconds)
	{
		int minutes = (Mathf.FloorToInt(seconds / 3600f));
		float remainder = (seconds % 3600);
		int seconds_0 = (Mathf.FloorToInt(remainder / 60f));
		remainder = (seconds % 60);
		seconds = (Mathf.CeilToInt(remainder));
		
		NSDictionary timeMap = NSDictionary.dictionaryWithObjectsforKeys(NSArray.arrayWithObjects(NSNumber.numberWithInt(minutes), NSNumber.numberWithInt(seconds_0), NSNumber.numberWithInt(seconds), null), NSArray<string>.arrayWithObjects("h", "m", "s", null));
		
		return timeMap;
	}
}
