// turns one of the adventure's prerequisites on or off
public class EventSetPrerequisite : IEvent
{
	private string m_prerequisiteName;
	private bool m_prerequisiteValue;
	private int m_nextEvent;

	public EventSetPrerequisite(NSMutableDictionary dictionary) : base(dictionary)
	{
		m_prerequisiteName = dictionary.objectForKey("prerequisite_name").stringValue();
		// Any non-zero value counts as on, so 2 adds the prerequisite the same way 1 does.
		m_prerequisiteValue = dictionary.objectForKey("prerequisite_value").intValue() != 0;
		m_nextEvent = dictionary.objectForKey("next_event").intValue();
	}

	private static IEventRegistrar s_registrar = new IEventRegistrar(getNameStatic(), new IEventCreationFunction(create), null, new EditorImportFunction(convertSQLDictionaryToGameDictionary));

	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary game = new NSMutableDictionary();
		game.setObjectforKey(sql.objectForKey("id"), "id");
		game.setObjectforKey(sql.objectForKey(typeIdentifier), "type");
		game.setObjectforKey(sql.objectForKey("p1").stringValue(), "prerequisite_name");
		// The value is stored as an int; the constructor reads it back as a boolean.
		game.setObjectforKey(sql.objectForKey("p2").intValue(), "prerequisite_value");
		game.setObjectforKey(sql.objectForKey("p3").intValue(), "next_event");
		return game;
	}

	public static IEvent create(NSMutableDictionary dictionary)
	{
		return new EventSetPrerequisite(dictionary);
	}

	public static string getNameStatic()
	{
		return "gen_set_prerequisite";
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
		PrerequisiteSet prerequisites = Adventure.it().getPrerequisiteSet();
		// On adds the named prerequisite to the adventure's set, and off removes it.
		if (m_prerequisiteValue)
		{
			prerequisites.addPrerequisite(m_prerequisiteName);
		}
		else
		{
			prerequisites.removePrerequisite(m_prerequisiteName);
		}

		addEventToChain(m_nextEvent);
		requestFinishEvent();
	}
}
