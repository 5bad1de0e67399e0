/*
 * Names the dictionary types, keyed by type-name string, that hold the creation, export and import
 * functions of each kind of object the factories build.
 */
using System.Collections.Generic;

/// <summary>
/// The unit-state and unit-talent factories both use these two maps. They write through the
/// indexer, so registering a name again overwrites the stored function rather than throwing.
/// </summary>
public class EditorImportFunctionMap:System.Collections.Generic.Dictionary<string, EditorImportFunction>
{
    
}

public class EditorExportFunctionMap:System.Collections.Generic.Dictionary<string, EditorExportFunction>
{
    
}

/// <summary>
/// One creation map per object kind, so a name registered in one map does not clash with the same
/// name in another.
/// </summary>
public class IUnitStateCreationFunctionMap:System.Collections.Generic.Dictionary<string, IUnitStateCreationFunction>
{
    
}

public class IUnitTalentCreationFunctionMap:System.Collections.Generic.Dictionary<string, IUnitTalentCreationFunction>
{
    
}

public class DungeonStateCreationFunctionMap:System.Collections.Generic.Dictionary<string, DungeonStateCreationFunction>
{
    
}

public class IEventCreationFunctionMap:System.Collections.Generic.Dictionary<string, IEventCreationFunction>
{
    
}

public class ISettlementStateCreationFunctionMap:System.Collections.Generic.Dictionary<string, ISettlementStateCreationFunction>
{
    
}

public class IMetaGameStateCreationFunctionMap:System.Collections.Generic.Dictionary<string, IMetaGameStateCreationFunction>
{
    
}

public class IChoreographedActionCreationFunctionMap:System.Collections.Generic.Dictionary<string, IChoreographedActionCreationFunction>
{
    
}
