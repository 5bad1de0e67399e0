/*
 * Holds the shared table of unit-talent types: each type name is mapped to a creation function
 * and, optionally, to editor export and import functions. registerState fills the table and
 * creates the reference-counted instance if none exists yet. createObject builds a talent from a
 * dictionary whose "type" entry picks the function. The export and import maps feed the editor
 * file written by exportEditorData and the row conversion in convertSQLDictionaryToGameDictionary.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using ExtensionMethods;

public class UnitTalentFactory
{
    /// <summary>
    /// Public and static: every initialise raises this count and every destroy lowers it, and the
    /// instance is released once the count hits zero.
    /// </summary>
    public static int s_refCount = 0;

    private static UnitTalentFactory s_singleton_ = null;

    private IUnitTalentCreationFunctionMap m_registeredStateMap = new IUnitTalentCreationFunctionMap();
    private EditorExportFunctionMap m_registeredExportableStates = new EditorExportFunctionMap();
    private EditorImportFunctionMap m_registeredImportableStates = new EditorImportFunctionMap();

    public UnitTalentFactory()
    {

    }

    // Create singleton & increase reference count if already exist
    public static UnitTalentFactory initialise()
    {
        if (s_singleton_ == null)
        {
            s_singleton_ = new UnitTalentFactory();
        }

        s_singleton_.addReference();

        return s_singleton_;
    }

    /// <summary>
    /// Passing any non-zero forced value releases the instance regardless of the count. Every
    /// registration goes with it and must be made again after the next initialise.
    /// </summary>
    public static void destroy(int forced = 0)
    {
        s_singleton_.removeReference();

        if (s_singleton_.getReferenceCount() == 0 || forced != 0)
        {
            if (s_singleton_ != null)
            {
                s_singleton_.Dispose();
            }
            s_singleton_ = null;
        }
    }

    // Return singleton
    public static UnitTalentFactory it()
    {
        return s_singleton_;
    }

    public static bool isActive()
    {
        return !(s_singleton_ == null);
    }

    // Remove reference from count
    protected void removeReference(int count = 1)
    {
        s_refCount -= count;
    }

    public virtual void Dispose()
    { }

    // Add reference to count
    public void addReference()
    {
        s_refCount++;
    }

    // Return reference count
    public int getReferenceCount()
    {
        return s_refCount;
    }

    public static void registerState(string typeName, IUnitTalentCreationFunction creationFunction, EditorExportFunction exportFunction,
    EditorImportFunction importFunction)
    {
        // Note: It can happen that some one tries to register before we are constructed. In this case we should initialise first
        if (s_singleton_ == null)
        {
            // Creating the instance here also adds one reference to the count, which destroy later
            // has to remove.
            initialise();
            if (s_singleton_ == null)
            {
                return;
            }
        }

        // Uses the indexer, so a repeated name overwrites the previous function instead of
        // throwing. A null export or import function leaves that map untouched.
        s_singleton_.m_registeredStateMap[typeName] = creationFunction;

        if (exportFunction != null)
        {
            s_singleton_.m_registeredExportableStates[typeName] = exportFunction;
        }

        if (importFunction != null)
        {
            s_singleton_.m_registeredImportableStates[typeName] = importFunction;
        }
    }

    public IUnitTalent createObject(NSMutableDictionary dict)
    {
        string typeName = (string)dict.objectForKey("type");

        // Returns null when the "type" entry names no registered talent.
        if (!m_registeredStateMap.ContainsKey(typeName))
        {
            return null;
        }

        IUnitTalent unitState = m_registeredStateMap[typeName](dict);

        return unitState;
    }

    public IUnitTalent createObject(string name)
    {
        // Builds a dictionary whose only entry is "type" set to name, then releases it once the
        // talent has been created.
        NSMutableDictionary dict = new NSMutableDictionary();
        dict.setObjectforKey(name, "type");
        IUnitTalent unitState = createObject(dict);
        dict.release();

        return unitState;
    }

    public void exportEditorData()
    {
        NSMutableArray allStates = new NSMutableArray();
        foreach (KeyValuePair<string, EditorExportFunction> keyValue in m_registeredExportableStates)
        {
            // Each export function is called with no arguments, and a null result is left out of
            // the array written to UnitTalentFactory.link.
            NSDictionary editorData = keyValue.Value();
            if (editorData != null)
            {
                allStates.addObject(editorData);
            }
        }

        string persistentPath = Application.persistentDataPath;
        string fullPath = Path.Combine(persistentPath, NSString.stringWithFormat("%s.link", "UnitTalentFactory"));
        allStates.writeToFileatomically(fullPath, true);
    }

    public NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        // The value under typeIdentifier selects the import function, which must already be
        // registered, or the indexer throws.
        string type = (string)sql.objectForKey(typeIdentifier);
        EditorImportFunction importFunction = m_registeredImportableStates[type];
        NSMutableDictionary convertedDict = importFunction(typeIdentifier, sql);

        return convertedDict;
    }
}
