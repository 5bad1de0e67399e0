// makes the events by type name; each IEvent class registers itself through its IEventRegistrar
public class EventFactory
{
	/// <summary>
	/// Static, so it counts every initialise call across the process, not references to one
	/// instance.
	/// </summary>
	public static int s_refCount;

	private IEventCreationFunctionMap m_registeredEventMap = new IEventCreationFunctionMap();
	private EditorExportFunctionMap m_registeredExportableEvents = new EditorExportFunctionMap();
	private EditorImportFunctionMap m_registeredImportableEvents = new EditorImportFunctionMap();

	private static EventFactory s_singleton = null;
	/// <summary>
	/// Creates the singleton on first use. Every call adds a reference, and destroy must release
	/// each one.
	/// </summary>
	public static EventFactory initialise()
	{
		if (s_singleton == null)
		{
			s_singleton = new EventFactory();
		}
		s_singleton.addReference();
		return s_singleton;
	}

	/// <summary>
	/// Releases one reference. The singleton is dropped when the count reaches zero, or at once
	/// when forced is nonzero.
	/// </summary>
	public static void destroy(int forced = 0)
	{
		s_singleton.removeReference();
		if (s_singleton.getReferenceCount() == 0 || forced != 0)
		{
			s_singleton = null;
		}
	}

	public static EventFactory it()
	{
		return s_singleton;
	}

	public static bool isActive()
	{
		return s_singleton != null;
	}

	protected void removeReference(int count = 1)
	{
		s_refCount -= count;
	}

	public void addReference()
	{
		++s_refCount;
	}

	public int getReferenceCount()
	{
		return s_refCount;
	}

	/// <summary>
	/// Can run before anything has initialised the factory, so it initialises on demand, which also
	/// adds a reference. Registering a name again replaces the earlier functions. Null export or
	/// import functions leave any existing entry in place.
	/// </summary>
	public static void registerState(string typeName, IEventCreationFunction creationFunction, EditorExportFunction exportFunction, EditorImportFunction importFunction)
	{
		if (s_singleton == null)
		{
			initialise();
		}

		s_singleton.m_registeredEventMap[typeName] = creationFunction;
		if (exportFunction != null)
		{
			s_singleton.m_registeredExportableEvents[typeName] = exportFunction;
		}
		if (importFunction != null)
		{
			s_singleton.m_registeredImportableEvents[typeName] = importFunction;
		}
	}

	/// <summary>
	/// A dictionary with no "type", or with an unregistered type, yields null rather than an
	/// exception.
	/// </summary>
	public IEvent createObject(NSMutableDictionary dict)
	{
		string typeIdentifier = (string)dict.objectForKey("type");
		if (typeIdentifier == null || !m_registeredEventMap.ContainsKey(typeIdentifier))
		{
			return null;
		}
		return m_registeredEventMap[typeIdentifier](dict);
	}

	// an event row of the database into the dictionary its event class reads; a type without an importer keeps its id and type
	public NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		// typeIdentifier names the column that holds the type, not the type itself. For example,
		// with "event_type" the row's event_type value picks the importer.
		string type = (string)sql.objectForKey(typeIdentifier);
		if (type != null && m_registeredImportableEvents.ContainsKey(type))
		{
			return m_registeredImportableEvents[type](typeIdentifier, sql);
		}

		NSMutableDictionary game = new NSMutableDictionary();
		game.setObjectforKey(sql.objectForKey("id"), "id");
		game.setObjectforKey(type, "type");
		return game;
	}
}
