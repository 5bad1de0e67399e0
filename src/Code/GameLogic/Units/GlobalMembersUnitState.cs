public class IUnitStateRegistrar
{
    public IUnitStateRegistrar(string typeName, IUnitStateCreationFunction creationFunction, EditorExportFunction exportFunction, EditorImportFunction importFunction)
    {
        UnitStateFactory.registerState(typeName, creationFunction, exportFunction, importFunction);
    }
}
