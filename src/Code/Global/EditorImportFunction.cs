/// <summary>
/// Per-type importer that turns a database row into a game dictionary for EventFactory.
/// </summary>
public delegate NSMutableDictionary EditorImportFunction(string typeIdentifier, NSMutableDictionary sql);
