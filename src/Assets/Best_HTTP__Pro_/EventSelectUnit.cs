// picks the warrior the following events are about: the one named, or the party's best at a property;
// kept in the event globals as "selected_warrior" (or the blackboard key given) and as the alias <selected_warrior>
public class EventSelectUnit : IEvent
{
	private WQWarriorType m_warriorType;
	private eCharacterProperty m_highestProperty;
	private string m_blackboardString;
	private int m_nextEvent;

	public EventSelectUnit(NSMutableDictionary dictionary) : base(dictionary)
	{
		m_warriorType = (WQWarriorType)dictionary.objectForKey("warrior_type_id").intValue();

		DictionaryValueItem highestProperty = dictionary.objectForKey("highest_property");
		// A missing key becomes eCharacterPropertyLast, which means "no property" and sends the
		// selection down the warrior-type branch.
		m_highestProperty = highestProperty != null ? (eCharacterProperty)highestProperty.intValue() : eCharacterProperty.eCharacterPropertyLast;

		DictionaryValueItem blackboardString = dictionary.objectForKey("blackboard_string");
		// An empty string falls back to "selected_warrior", which is the key EventApplyTalent
		// reads.
		m_blackboardString = !string.IsNullOrEmpty(blackboardString.stringValue()) ? blackboardString.stringValue() : "selected_warrior";

		// Both key names are accepted: next_event_id, which the import writes, and next_event.
		DictionaryValueItem nextEvent = dictionary.objectForKey("next_event_id");
		if (nextEvent == null)
		{
			nextEvent = dictionary.objectForKey("next_event");
		}
		m_nextEvent = nextEvent.intValue();
	}

	private static IEventRegistrar s_registrar = new IEventRegistrar(getNameStatic(), new IEventCreationFunction(create), null, new EditorImportFunction(convertSQLDictionaryToGameDictionary));

	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary game = new NSMutableDictionary();
		game.setObjectforKey(sql.objectForKey("id"), "id");
		game.setObjectforKey(sql.objectForKey(typeIdentifier), "type");
		game.setObjectforKey(sql.objectForKey("p1").intValue(), "warrior_type_id");
		// An empty p2 is stored as eCharacterPropertyLast, so the event selects by warrior type
		// instead.
		game.setObjectforKey(!string.IsNullOrEmpty(sql.objectForKey("p2").stringValue()) ? sql.objectForKey("p2").intValue() : (int)eCharacterProperty.eCharacterPropertyLast, "highest_property");
		game.setObjectforKey(sql.objectForKey("p3").stringValue(), "blackboard_string");
		game.setObjectforKey(sql.objectForKey("p4").intValue(), "next_event_id");
		return game;
	}

	public static IEvent create(NSMutableDictionary dictionary)
	{
		return new EventSelectUnit(dictionary);
	}

	public static string getNameStatic()
	{
		return "gen_select_unit";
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
		Party party = Adventure.it().getParty();
		Unit warrior = null;
		// The property takes precedence over the warrior type. If neither is set, no warrior is
		// chosen, nothing is written, and the chain still continues.
		if (m_highestProperty != eCharacterProperty.eCharacterPropertyLast)
		{
			warrior = party.getWarriorWithHighestProperty(m_highestProperty);
		}
		else if (m_warriorType != WQWarriorType.eWQWarriorNone)
		{
			warrior = party.getWarriorUnit(m_warriorType);
		}

		if (warrior != null)
		{
			NSMutableDictionary eventGlobals = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_eventGlobals);
			// The warrior type ID goes into the event globals as an int, and the warrior's name
			// becomes an alias under the same key.
			eventGlobals.setObjectforKey((int)warrior.getWarriorTypeID(), m_blackboardString);
			AliasManager.it().setAlias(m_blackboardString, warrior.getName());
		}

		addEventToChain(m_nextEvent);
		requestFinishEvent();
	}
}
