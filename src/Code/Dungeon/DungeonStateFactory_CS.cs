/*
 * Constructing a registrar hands a dungeon-state type name and its creation, export and import
 * functions to the factory.
 */
using UnityEngine;

public class DungeonStateRegistrar
{
    public DungeonStateRegistrar(string typeName, DungeonStateCreationFunction creationFunction, EditorExportFunction exportFunction, EditorImportFunction importFunction)
    {
        DungeonStateFactory.registerState(typeName, creationFunction, exportFunction, importFunction);
    }
}
