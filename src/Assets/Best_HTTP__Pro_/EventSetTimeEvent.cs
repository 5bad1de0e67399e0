// starts the dungeon's countdown: after so many seconds the event fires
public class EventSetTimeEvent : IEvent
{
	private float m_seconds;
	private int m_triggerEvent;
	private int m_nextEvent;

	public EventSetTimeEvent(NSMutableDictionary dictionary) : base(dictionary)
	{
		// The seconds are kept as a float, so fractional delays such as 1.5 pass through.
		m_seconds = dictionary.objectForKey("seconds").floatValue();
		m_triggerEvent = dictionary.objectForKey("trigger_event").intValue();
		m_nextEvent = dictionary.objectForKey("next_event").intValue();
	}

	private static IEventRegistrar s_registrar = new IEventRegistrar(getNameStatic(), new IEventCreationFunction(create), null, new EditorImportFunction(convertSQLDictionaryToGameDictionary));

	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary game = new NSMutableDictionary();
		game.setObjectforKey(sql.objectForKey("id"), "id");
		game.setObjectforKey(sql.objectForKey(typeIdentifier), "type");
		game.setObjectforKey(sql.objectForKey("p1").floatValue(), "seconds");
		game.setObjectforKey(sql.objectForKey("p2").intValue(), "trigger_event");
		game.setObjectforKey(sql.objectForKey("p3").intValue(), "next_event");
		return game;
	}

	public static IEvent create(NSMutableDictionary dictionary)
	{
		return new EventSetTimeEvent(dictionary);
	}

	public static string getNameStatic()
	{
		return "dun_set_time_event";
	}

	public override string getNameIEvent()
	{
		return getNameStatic();
	}

	public override bool respondsToIEvent(string typeName)
	{
		if (typeName.Equals(getNameStatic()))
			return true;
		return base.respondsToIEvent(typeName);
	}

	public override void onEventBegin()
	{
		OverlayTimeCounter timeCounter = (OverlayTimeCounter)OverlayManager.it().getComponent(OverlayComponentType.eOverlayTimeCounter);
		// Without a time-counter overlay, no countdown is set, but the chain still continues.
		if (timeCounter != null)
		{
			// The seconds and the trigger event are passed on, with false as the third argument.
			timeCounter.setTimeCounterplayEventIDisSilent(m_seconds, m_triggerEvent, false);
		}

		addEventToChain(m_nextEvent);
		requestFinishEvent();
	}
}
