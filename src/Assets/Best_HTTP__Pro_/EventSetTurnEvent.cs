// starts the dungeon's turn counter: after so many turns the event fires (at the end of the player's turn if on_turn is set)
public class EventSetTurnEvent : IEvent
{
	private int m_turns;
	private int m_triggerEvent;
	private bool m_onTurn;
	private int m_nextEvent;

	public EventSetTurnEvent(NSMutableDictionary dictionary) : base(dictionary)
	{
		// The count comes from the "turn_counter" key, which the import fills from p1.
		m_turns = dictionary.objectForKey("turn_counter").intValue();
		m_triggerEvent = dictionary.objectForKey("trigger_event").intValue();
		// Any non-zero on_turn sets the flag that is passed as the last argument below.
		m_onTurn = dictionary.objectForKey("on_turn").intValue() != 0;
		m_nextEvent = dictionary.objectForKey("next_event").intValue();
	}

	private static IEventRegistrar s_registrar = new IEventRegistrar(getNameStatic(), new IEventCreationFunction(create), null, new EditorImportFunction(convertSQLDictionaryToGameDictionary));

	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary game = new NSMutableDictionary();
		game.setObjectforKey(sql.objectForKey("id"), "id");
		game.setObjectforKey(sql.objectForKey(typeIdentifier), "type");
		game.setObjectforKey(sql.objectForKey("p1").intValue(), "turn_counter");
		game.setObjectforKey(sql.objectForKey("p2").intValue(), "trigger_event");
		game.setObjectforKey(sql.objectForKey("p3").intValue(), "on_turn");
		game.setObjectforKey(sql.objectForKey("p4").intValue(), "next_event");
		return game;
	}

	public static IEvent create(NSMutableDictionary dictionary)
	{
		return new EventSetTurnEvent(dictionary);
	}

	public static string getNameStatic()
	{
		return "dun_set_turn_event";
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
		// The overlay is looked up on every begin; a missing turn counter leaves the cast result
		// null.
		OverlayTurnCounter turnCounter = (OverlayTurnCounter)OverlayManager.it().getComponent(OverlayComponentType.eOverlayTurnCounter);
		if (turnCounter != null)
		{
			// The turn count and the trigger event are passed, with false as the third argument
			// and the on-turn flag as the fourth.
			turnCounter.setTurnCounterplayEventIDisSilentfireEndOfPlayerturn(m_turns, m_triggerEvent, false, m_onTurn);
		}

		// The chain continues whether or not a counter was set.
		addEventToChain(m_nextEvent);
		requestFinishEvent();
	}
}
