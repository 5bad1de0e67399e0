/*
 * Keeps a reference-counted singleton registry that maps settlement state type names to creation,
 * editor export and editor import functions. Registrar objects call registerState from their
 * constructors, and registerState builds the singleton if needed, so registration can come before
 * any other initialise call. createObject reads the "type" entry of a dictionary and runs the
 * matching creation function, returning null for unknown names. exportEditorData collects every
 * non-null export dictionary into one file. convertSQLDictionaryToGameDictionary passes a row to
 * the import function registered for its type.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;

using ExtensionMethods;

/// <summary>
/// Constructing one only performs the registration; the object holds no state of its own.
/// </summary>
public class ISettlementStateRegistrar
{
    public ISettlementStateRegistrar(string typeName, ISettlementStateCreationFunction creationFunction, EditorExportFunction exportFunction, EditorImportFunction importFunction)
    {
		SettlementStateFactory.registerState(typeName, creationFunction, exportFunction, importFunction);
	}
}

public class SettlementStateFactory {
	
	/// <summary>
	/// The count is static, so it carries over if the singleton is destroyed and created again.
	/// </summary>
	public static int s_refCount;
	
	// For creation of Settlement States
	ISettlementStateCreationFunctionMap m_registeredStateMap = new ISettlementStateCreationFunctionMap();
    EditorExportFunctionMap m_registeredExportableStates = new EditorExportFunctionMap();
    EditorImportFunctionMap m_registeredImportableStates = new EditorImportFunctionMap();

    static SettlementStateFactory s_singleton = null;
	public static SettlementStateFactory initialise() {
		if ( s_singleton == null) {
			s_singleton = new SettlementStateFactory();
		}
		s_singleton.addReference();
		return s_singleton;
	}

	/// <summary>
	/// Each call drops one reference, and the singleton is disposed and cleared only when the count
	/// reaches zero or forced is nonzero. initialise must have run first, since the reference is
	/// dropped through s_singleton.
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
	
	public static SettlementStateFactory it() {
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

    public static void registerState(string typeName, ISettlementStateCreationFunction creationFunction, EditorExportFunction exportFunction, EditorImportFunction importFunction) {
		//We haven't factorided yet... it's probably being quite mean... let's fix that...
		if ( s_singleton == null ) {
			// Creating the singleton here also adds a reference, which then counts toward the
			// references destroy has to release.
			initialise();
			if ( s_singleton == null ) {
				return;
			}
		}
		
        int hash = typeName.GetHashCode();
        // Registering a name again replaces its creation function; export and import entries are
        // replaced only when the new ones are non-null.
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

    public ISettlementState createObject(NSMutableDictionary dict)
    {
        string typeIdentifier = (string)dict.objectForKey("type");

        // A type name with no registered creation function yields null rather than an object.
        if (!m_registeredStateMap.ContainsKey(typeIdentifier))
        {
            return null;
        }
        ISettlementState result = m_registeredStateMap[typeIdentifier](dict);
        return result;
    }
    // this function is a little slow. Getting the string as a parameter would be better, but won't work with the NEDialog
    public ISettlementState createObject(string name)
    {
        NSMutableDictionary dict = new NSMutableDictionary();
        dict.setObjectforKey(name, "type");

        ISettlementState result = createObject(dict);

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
        // With persistentDataPath P, the array is written to P/SettlementStateFactory.link.
        string fileName = Path.Combine(dataPath, NSString.stringWithFormat("%s.link", typeof(SettlementStateFactory).Name));

        Array.writeToFileatomically(fileName, true);
    }

    public NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {

        // typeIdentifier names the row entry that holds the type name, and the import function
        // receives it along with the row.
        string type = (string)sql.objectForKey(typeIdentifier);

        return m_registeredImportableStates[type](typeIdentifier, sql);
    }

}
