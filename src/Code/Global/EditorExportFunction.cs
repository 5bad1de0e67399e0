/// <summary>
/// Per-type editor export function that EventFactory.registerState stores by type name.
/// </summary>
public delegate NSDictionary EditorExportFunction();
