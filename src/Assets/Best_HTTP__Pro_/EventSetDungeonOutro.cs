// sets the event that plays when the party leaves the dungeon; with a blackboard key, the event id is read from the event globals
public class EventSetDungeonOutro : IEvent
{
	private int m_outroEvent;
	private string m_outroEventBlackboard;
	private int m_nextEvent;

	public EventSetDungeonOutro(NSMutableDictionary dictionary) : base(dictionary)
	{
		m_outroEvent = dictionary.objectForKey("outro_event").intValue();
		// If this key is non-empty, it names the event-globals entry that holds the outro event
		// id.
		m_outroEventBlackboard = dictionary.objectForKey("outro_event_blackboard").stringValue();
		m_nextEvent = dictionary.objectForKey("next_event").intValue();
	}

	private static IEventRegistrar s_registrar = new IEventRegistrar(getNameStatic(), new IEventCreationFunction(create), null, new EditorImportFunction(convertSQLDictionaryToGameDictionary));

	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary game = new NSMutableDictionary();
		game.setObjectforKey(sql.objectForKey("id"), "id");
		game.setObjectforKey(sql.objectForKey(typeIdentifier), "type");
		game.setObjectforKey(sql.objectForKey("p1").intValue(), "outro_event");
		game.setObjectforKey(sql.objectForKey("p2").stringValue(), "outro_event_blackboard");
		game.setObjectforKey(sql.objectForKey("p3").intValue(), "next_event");
		return game;
	}

	public static IEvent create(NSMutableDictionary dictionary)
	{
		return new EventSetDungeonOutro(dictionary);
	}

	public static string getNameStatic()
	{
		return "gen_set_dungeon_outro";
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
		int outroEvent = m_outroEvent;
		// A key overrides the fixed id. For example, if the key names an entry holding 42, then 42
		// is stored whatever m_outroEvent is.
		if (!string.IsNullOrEmpty(m_outroEventBlackboard))
		{
			NSMutableDictionary eventGlobals = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_eventGlobals);
			outroEvent = eventGlobals.objectForKey(m_outroEventBlackboard).intValue();
		}

		NSMutableDictionary transitionFolder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder);
		// The id is only stored in the dungeon-transition folder as "outro_event_id"; nothing
		// plays now.
		transitionFolder.setObjectforKey(outroEvent, "outro_event_id");

		// The chain continues at once; the outro itself does not run here.
		addEventToChain(m_nextEvent);
		requestFinishEvent();
	}
}
