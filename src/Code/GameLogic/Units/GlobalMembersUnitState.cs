/// <summary>
/// Its constructor registers a unit-state type name with the unit-state factory, and the export and
/// import functions may be left out.
/// </summary>
public class IUnitStateRegistrar
{
    public IUnitStateRegistrar(string typeName, IUnitStateCreationFunction creationFunction, EditorExportFunction exportFunction = null, EditorImportFunction importFunction = null)
    {
        UnitStateFactory.registerState(typeName, creationFunction, exportFunction, importFunction);
    }
}
