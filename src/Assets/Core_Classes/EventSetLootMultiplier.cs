// multiplies the gold the dungeon's kills pay from now on (the dungeon blackboard's loot_multiplier), then the chain goes on
public class EventSetLootMultiplier : IEvent
{
	private int m_multiplier;
	private int m_nextEvent;

	public EventSetLootMultiplier(NSMutableDictionary dictionary) : base(dictionary)
	{
		m_multiplier = dictionary.objectForKey("multiplier").intValue();
		m_nextEvent = dictionary.objectForKey("next_event").intValue();
	}

	private static IEventRegistrar s_registrar = new IEventRegistrar(getNameStatic(), new IEventCreationFunction(create), null, new EditorImportFunction(convertSQLDictionaryToGameDictionary));

	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary game = new NSMutableDictionary();
		game.setObjectforKey(sql.objectForKey("id"), "id");
		game.setObjectforKey(sql.objectForKey(typeIdentifier), "type");
		// The row's p1 becomes the multiplier and p2 the next event id, the two keys the
		// constructor reads back.
		game.setObjectforKey(sql.objectForKey("p1").intValue(), "multiplier");
		game.setObjectforKey(sql.objectForKey("p2").intValue(), "next_event");
		return game;
	}

	public static IEvent create(NSMutableDictionary dictionary)
	{
		return new EventSetLootMultiplier(dictionary);
	}

	public static string getNameStatic()
	{
		return "dun_set_loot_multiplier";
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
		// The value is written over what was there, not multiplied into it: a second such event
		// replaces the first one's multiplier, so 2 then 3 leaves 3.
		GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder).setObjectforKey(m_multiplier, "loot_multiplier");

		// The follow-on event is added to the chain before this one asks to finish.
		addEventToChain(m_nextEvent);
		requestFinishEvent();
	}
}
