/*
 * Defines a registrar whose constructor passes an action name and its creation, export and import
 * functions to ChoreographedActionFactory.registerState.
 */
using UnityEngine;

using ExtensionMethods;

public class IChoreographedActionRegistrar
{
    public IChoreographedActionRegistrar(string typeName, IChoreographedActionCreationFunction creationFunction, EditorExportFunction exportFunction, EditorImportFunction importFunction)
    {
		ChoreographedActionFactory.registerState(typeName, creationFunction, exportFunction, importFunction);
	}
}
