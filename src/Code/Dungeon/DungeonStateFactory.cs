/*
 * Builds dungeon states by name from a table of creation functions, with separate optional tables
 * for editor export and import. The factory is created on first use, whether through initialise,
 * it() or registerState. createObject reads the "type" key and returns null when that key is
 * missing or its name is unregistered.
 */
using System.Collections.Generic;

public class DungeonStateFactory
{
	DungeonStateCreationFunctionMap m_registeredStateMap = new DungeonStateCreationFunctionMap();
	EditorExportFunctionMap m_registeredExportableStates = new EditorExportFunctionMap();
	EditorImportFunctionMap m_registeredImportableStates = new EditorImportFunctionMap();

	static DungeonStateFactory s_singleton = null;

	public static DungeonStateFactory initialise()
	{
		if (s_singleton == null)
		{
			s_singleton = new DungeonStateFactory();
		}
		// Repeated calls return the same factory without creating another.
		return s_singleton;
	}

	public static DungeonStateFactory it()
	{
		return initialise();
	}

	public static void registerState(string typeName, DungeonStateCreationFunction creationFunction, EditorExportFunction exportFunction, EditorImportFunction importFunction)
	{
		// Registration may run before anything else touches the factory, so the factory is created
		// here if needed.
		initialise();

		s_singleton.m_registeredStateMap[typeName] = creationFunction;

		// Export and import entries are stored only when given, so a state can be creatable
		// without being editor-exportable.
		if (exportFunction != null)
		{
			s_singleton.m_registeredExportableStates[typeName] = exportFunction;
		}
		if (importFunction != null)
		{
			s_singleton.m_registeredImportableStates[typeName] = importFunction;
		}
	}

	public DungeonState createObject(NSMutableDictionary dict)
	{
		// This is a direct cast, so a non-string "type" value throws instead of returning null.
		string typeIdentifier = (string)dict.objectForKey("type");

		if (typeIdentifier == null || !m_registeredStateMap.ContainsKey(typeIdentifier))
		{
			return null;
		}
		return m_registeredStateMap[typeIdentifier](dict);
	}

	/// <summary>
	/// Convenience overload: it wraps the name in a fresh dictionary, so the new state starts with
	/// no data beyond its type.
	/// </summary>
	public DungeonState createObject(string name)
	{
		NSMutableDictionary dict = new NSMutableDictionary();
		dict.setObjectforKey(name, "type");

		return createObject(dict);
	}
}
