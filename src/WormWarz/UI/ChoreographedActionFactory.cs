// the registry of choreographed action types, filled by their registrars
public class ChoreographedActionFactory
{
	/// <summary>
	/// registerState writes an entry here for every type it is given, even when the creation
	/// function is null.
	/// </summary>
	IChoreographedActionCreationFunctionMap m_registeredActionMap = new IChoreographedActionCreationFunctionMap();
	/// <summary>
	/// Only types given an export function appear here, so this map can hold fewer names than the
	/// creation map, and the same holds for imports.
	/// </summary>
	EditorExportFunctionMap m_registeredExportableActions = new EditorExportFunctionMap();
	EditorImportFunctionMap m_registeredImportableActions = new EditorImportFunctionMap();

	static ChoreographedActionFactory s_singleton = null;

	public static ChoreographedActionFactory initialise()
	{
		if (s_singleton == null)
		{
			s_singleton = new ChoreographedActionFactory();
		}
		return s_singleton;
	}

	public static ChoreographedActionFactory it()
	{
		// Creates the factory on first use, so this never returns null.
		return initialise();
	}

	public static void registerState(string typeName, IChoreographedActionCreationFunction creationFunction, EditorExportFunction exportFunction, EditorImportFunction importFunction)
	{
		// Registration may run before anything else has set up the factory, so it makes sure the
		// singleton exists first.
		initialise();

		s_singleton.m_registeredActionMap[typeName] = creationFunction;

		if (exportFunction != null)
		{
			s_singleton.m_registeredExportableActions[typeName] = exportFunction;
		}
		if (importFunction != null)
		{
			s_singleton.m_registeredImportableActions[typeName] = importFunction;
		}
	}
}
