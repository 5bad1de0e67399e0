/// <summary>
/// Its constructor passes a unit-talent type name and its creation, export and import functions to
/// the talent factory.
/// </summary>
public class IUnitTalentRegistrar
{
    public IUnitTalentRegistrar(string typeName, IUnitTalentCreationFunction creationFunction, EditorExportFunction exportFunction, EditorImportFunction importFunction)
    {
        UnitTalentFactory.registerState(typeName, creationFunction, exportFunction, importFunction);
    }
}
