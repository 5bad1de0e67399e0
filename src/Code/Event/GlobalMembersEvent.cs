/// <summary>
/// Its constructor hands an event type name and its creation, export and import functions to the
/// event factory.
/// </summary>
public class IEventRegistrar
{
    public IEventRegistrar(string typeName, IEventCreationFunction creationFunction, EditorExportFunction exportFunction, EditorImportFunction importFunction)
    {
        EventFactory.registerState(typeName, creationFunction, exportFunction, importFunction);
    }
}
