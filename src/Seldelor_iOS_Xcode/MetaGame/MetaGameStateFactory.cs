/*
 * Keeps a reference-counted singleton registry that maps meta game state type names to creation,
 * editor export and editor import functions. Registrars call registerState from their
 * constructors, and registerState builds the singleton on first use, so registration does not wait
 * for initialise elsewhere. createObject looks up the "type" entry of a dictionary and calls the
 * matching creation function, returning null for unknown names. exportEditorData writes all
 * non-null export dictionaries to one file. convertSQLDictionaryToGameDictionary hands a row to
 * the import function for its type.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;

using ExtensionMethods;

public class IMetaGameStateRegistrar
{
    /// <summary>
    /// Export and import default to null, so a state can be registered with only a creation
    /// function.
    /// </summary>
    public IMetaGameStateRegistrar(string typeName, IMetaGameStateCreationFunction creationFunction, EditorExportFunction exportFunction = null, EditorImportFunction importFunction = null)
    {
		MetaGameStateFactory.registerState(typeName, creationFunction, exportFunction, importFunction);
	}
}

public class MetaGameStateFactory {
	
	/// <summary>
	/// Static and shared by every instance, so the count outlives a destroyed singleton.
	/// </summary>
	public static int s_refCount;
	
	// For creation of Meta Game States
	IMetaGameStateCreationFunctionMap m_registeredStateMap = new IMetaGameStateCreationFunctionMap();
    EditorExportFunctionMap m_registeredExportableStates = new EditorExportFunctionMap();
    EditorImportFunctionMap m_registeredImportableStates = new EditorImportFunctionMap();

    static MetaGameStateFactory s_singleton = null;
	public static MetaGameStateFactory initialise() {
		if ( s_singleton == null) {
			s_singleton = new MetaGameStateFactory();
		}
		s_singleton.addReference();
		return s_singleton;
	}

	/// <summary>
	/// Drops one reference, and disposes and clears the singleton only when the count hits zero or
	/// forced is nonzero. initialise must have run first, since s_singleton is used before its null
	/// check.
	/// </summary>
	public static void  destroy(int forced = 0) {
		s_singleton.removeReference();
		if ( s_singleton.getReferenceCount()== 0  || forced != 0 ) {
			if (s_singleton != null) {
				s_singleton.Dispose();
			}
			s_singleton = null;
		}
	}
	
	public static MetaGameStateFactory it() {
		return s_singleton;
	}

    public static bool isActive()
    {
        return (s_singleton != null);
    }

    protected void removeReference(int count = 1)
    {
        s_refCount -= count;
    }
	
	public virtual void Dispose() { }
	
	public void addReference() {
		 ++s_refCount;
	}
	
	public int getReferenceCount(){ 
		return s_refCount;
	}

    public static void registerState(string typeName, IMetaGameStateCreationFunction creationFunction, EditorExportFunction exportFunction, EditorImportFunction importFunction) {
		//We haven't factorided yet... it's probably being quite mean... let's fix that...
		if ( s_singleton == null ) {
			// The singleton created here carries one reference, which destroy must later release
			// like any other.
			initialise();
			if ( s_singleton == null ) {
				return;
			}
		}
		
        int hash = typeName.GetHashCode();
        // A repeated name overwrites the earlier creation function; null export or import
        // functions leave earlier entries in place.
        s_singleton.m_registeredStateMap[typeName] = creationFunction;
            
        if(exportFunction != null)
        {
			s_singleton.m_registeredExportableStates[typeName] = exportFunction;
        }
        if(importFunction != null)
        {
			s_singleton.m_registeredImportableStates[typeName] = importFunction;
        }        
    }

    public IMetaGameState createObject(NSMutableDictionary dict)
    {
        string typeIdentifier = (string)dict.objectForKey("type");

        // An unknown type name produces null instead of a state.
        if (!m_registeredStateMap.ContainsKey(typeIdentifier))
        {
            return null;
        }
        IMetaGameState result = m_registeredStateMap[typeIdentifier](dict);
        return result;
    }
    // this function is a little slow. Getting the string as a parameter would be better, but won't work with the NEDialog
    public IMetaGameState createObject(string name)
    {
        NSMutableDictionary dict = new NSMutableDictionary();
        dict.setObjectforKey(name, "type");

        IMetaGameState result = createObject(dict);

        dict.release();

        return result;
    }

    public void exportEditorData()
    {
        NSMutableArray Array = new NSMutableArray();

        foreach(KeyValuePair<string, EditorExportFunction> pair in m_registeredExportableStates)
        {
            NSDictionary currSettlementDictionary = pair.Value();

            if(currSettlementDictionary != null)
            {
                Array.addObject(currSettlementDictionary);
            }
        }

        string dataPath = Application.persistentDataPath;
        // With persistentDataPath P, the file becomes P/MetaGameStateFactory.link.
        string fileName = Path.Combine(dataPath, NSString.stringWithFormat("%s.link", typeof(MetaGameStateFactory).Name));
		
        Array.writeToFileatomically(fileName, true);
    }

    public NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {

        // The value stored under typeIdentifier in the row selects the import function, which also
        // receives typeIdentifier and the row.
        string type = (string)sql.objectForKey(typeIdentifier);

        return m_registeredImportableStates[type](typeIdentifier, sql);
    }

}
