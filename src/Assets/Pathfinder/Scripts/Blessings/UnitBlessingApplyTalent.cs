/*
 * Registers a blessing type named blessing_apply_talent. Besides the base blessing's effect, it
 * gives each chosen target a copy of a talent looked up by ID for one enemy turn. The static
 * export function describes fourteen editor rows, and the static import function turns an SQL row
 * with columns p1 to p14, read in the same order as those rows, into the game dictionary that this
 * constructor and the base class read. The static registrar ties the type name to the create,
 * export and import functions.
 */
using System;

public class UnitBlessingApplyTalent : IUnitBlessing
{
    int m_appliedTalentID;

    public UnitBlessingApplyTalent(NSMutableDictionary dictionary) :
        base(dictionary)
    {

        // The talent ID comes from the appliedid key, which convertSQLDictionaryToGameDictionary
        // fills from column p12.
        m_appliedTalentID = dictionary.objectForKey("appliedid").intValue();
    }

    static public NSDictionary getEditorExportDictionary()
    {
        // The editor description holds the type name under name and, under required, a dictionary
        // of rows keyed by their index as a string, from 0 to 13.
        NSMutableDictionary exportDictionary = new NSMutableDictionary();
        // The same string that getNameStatic returns and the registrar uses, which ties this
        // export to the type.
        exportDictionary.setObjectforKey(getNameStatic(), "name");

        // currentRows is both the pindex written into a row and that row's key, and it is
        // incremented after each row, so rows are numbered in the order they are added.
        int currentRows = 0;

        NSMutableDictionary rowDictionary = new NSMutableDictionary();

        NSMutableDictionary rowDetailsDictionary = new NSMutableDictionary();
        // Row 0 is an effect combo box; its value reaches the game dictionary under animation,
        // which the base class caches and plays.
        rowDetailsDictionary.setObjectforKey("Animation", "name");
        rowDetailsDictionary.setObjectforKey("", "tooltip");
        // Each row records a name, tooltip, property type, pindex and sql entry; only the name,
        // tooltip, type and pindex vary between rows.
        rowDetailsDictionary.setObjectforKey(NSNumber.numberWithInt((int)ePropertyType.ePropertyTypeComboBoxEffect), "type");
        rowDetailsDictionary.setObjectforKey(NSNumber.numberWithInt(currentRows), "pindex");
        rowDetailsDictionary.setObjectforKey("", "sql");

        // The row's key is its index turned into a string through NSNumber, so row 0 is stored
        // under "0".
        rowDictionary.setObjectforKey(rowDetailsDictionary, ExtensionMethods.Extensions.stringValue(NSNumber.numberWithInt(currentRows)));
        ++currentRows;

        NSMutableDictionary rowDetailsDictionary2 = new NSMutableDictionary();
        // Rows 1 and 2 are stored in the game dictionary under the targeteffect and
        // selectedtargeteffect keys.
        rowDetailsDictionary2.setObjectforKey("Target effect", "name");
        rowDetailsDictionary2.setObjectforKey("eg 'target'", "tooltip");
        rowDetailsDictionary2.setObjectforKey(NSNumber.numberWithInt((int)ePropertyType.ePropertyTypeComboBoxEffect), "type");
        rowDetailsDictionary2.setObjectforKey(NSNumber.numberWithInt(currentRows), "pindex");
        rowDetailsDictionary2.setObjectforKey("", "sql");

        rowDictionary.setObjectforKey(rowDetailsDictionary2, ExtensionMethods.Extensions.stringValue(NSNumber.numberWithInt(currentRows)));
        ++currentRows;

        NSMutableDictionary rowDetailsDictionary3 = new NSMutableDictionary();
        rowDetailsDictionary3.setObjectforKey("Selected target effect", "name");
        rowDetailsDictionary3.setObjectforKey("eg 'targetbright'", "tooltip");
        rowDetailsDictionary3.setObjectforKey(NSNumber.numberWithInt((int)ePropertyType.ePropertyTypeComboBoxEffect), "type");
        rowDetailsDictionary3.setObjectforKey(NSNumber.numberWithInt(currentRows), "pindex");
        rowDetailsDictionary3.setObjectforKey("", "sql");

        rowDictionary.setObjectforKey(rowDetailsDictionary3, ExtensionMethods.Extensions.stringValue(NSNumber.numberWithInt(currentRows)));
        ++currentRows;

        //weak
        NSMutableDictionary rowDetailsDictionary4 = new NSMutableDictionary();
        rowDetailsDictionary4.setObjectforKey("Weak 1 %", "name");
        rowDetailsDictionary4.setObjectforKey("", "tooltip");
        rowDetailsDictionary4.setObjectforKey(NSNumber.numberWithInt((int)ePropertyType.ePropertyTypeMaskPercentage), "type");
        rowDetailsDictionary4.setObjectforKey(NSNumber.numberWithInt(currentRows), "pindex");
        rowDetailsDictionary4.setObjectforKey("", "sql");

        rowDictionary.setObjectforKey(rowDetailsDictionary4, ExtensionMethods.Extensions.stringValue(NSNumber.numberWithInt(currentRows)));
        ++currentRows;

        NSMutableDictionary rowDetailsDictionary5 = new NSMutableDictionary();
        rowDetailsDictionary5.setObjectforKey("Weak 2 %", "name");
        rowDetailsDictionary5.setObjectforKey("", "tooltip");
        rowDetailsDictionary5.setObjectforKey(NSNumber.numberWithInt((int)ePropertyType.ePropertyTypeMaskPercentage), "type");
        rowDetailsDictionary5.setObjectforKey(NSNumber.numberWithInt(currentRows), "pindex");
        rowDetailsDictionary5.setObjectforKey("", "sql");

        rowDictionary.setObjectforKey(rowDetailsDictionary5, ExtensionMethods.Extensions.stringValue(NSNumber.numberWithInt(currentRows)));
        ++currentRows;

        NSMutableDictionary rowDetailsDictionary6 = new NSMutableDictionary();
        rowDetailsDictionary6.setObjectforKey("Weak 3 %", "name");
        rowDetailsDictionary6.setObjectforKey("", "tooltip");
        rowDetailsDictionary6.setObjectforKey(NSNumber.numberWithInt((int)ePropertyType.ePropertyTypeMaskPercentage), "type");
        rowDetailsDictionary6.setObjectforKey(NSNumber.numberWithInt(currentRows), "pindex");
        rowDetailsDictionary6.setObjectforKey("", "sql");

        rowDictionary.setObjectforKey(rowDetailsDictionary6, ExtensionMethods.Extensions.stringValue(NSNumber.numberWithInt(currentRows)));
        ++currentRows;

        NSMutableDictionary rowDetailsDictionary7 = new NSMutableDictionary();
        rowDetailsDictionary7.setObjectforKey("Weak 4 %", "name");
        rowDetailsDictionary7.setObjectforKey("", "tooltip");
        rowDetailsDictionary7.setObjectforKey(NSNumber.numberWithInt((int)ePropertyType.ePropertyTypeMaskPercentage), "type");
        rowDetailsDictionary7.setObjectforKey(NSNumber.numberWithInt(currentRows), "pindex");
        rowDetailsDictionary7.setObjectforKey("", "sql");

        rowDictionary.setObjectforKey(rowDetailsDictionary7, ExtensionMethods.Extensions.stringValue(NSNumber.numberWithInt(currentRows)));
        ++currentRows;

        //strong
        NSMutableDictionary rowDetailsDictionary8 = new NSMutableDictionary();
        rowDetailsDictionary8.setObjectforKey("Strong 1 %", "name");
        rowDetailsDictionary8.setObjectforKey("", "tooltip");
        rowDetailsDictionary8.setObjectforKey(NSNumber.numberWithInt((int)ePropertyType.ePropertyTypeMaskPercentage), "type");
        rowDetailsDictionary8.setObjectforKey(NSNumber.numberWithInt(currentRows), "pindex");
        rowDetailsDictionary8.setObjectforKey("", "sql");

        rowDictionary.setObjectforKey(rowDetailsDictionary8, ExtensionMethods.Extensions.stringValue(NSNumber.numberWithInt(currentRows)));
        ++currentRows;

        NSMutableDictionary rowDetailsDictionary9 = new NSMutableDictionary();
        rowDetailsDictionary9.setObjectforKey("Strong 2 %", "name");
        rowDetailsDictionary9.setObjectforKey("", "tooltip");
        rowDetailsDictionary9.setObjectforKey(NSNumber.numberWithInt((int)ePropertyType.ePropertyTypeMaskPercentage), "type");
        rowDetailsDictionary9.setObjectforKey(NSNumber.numberWithInt(currentRows), "pindex");
        rowDetailsDictionary9.setObjectforKey("", "sql");

        rowDictionary.setObjectforKey(rowDetailsDictionary9, ExtensionMethods.Extensions.stringValue(NSNumber.numberWithInt(currentRows)));
        ++currentRows;

        NSMutableDictionary rowDetailsDictionary10 = new NSMutableDictionary();
        rowDetailsDictionary10.setObjectforKey("Strong 3 %", "name");
        rowDetailsDictionary10.setObjectforKey("", "tooltip");
        rowDetailsDictionary10.setObjectforKey(NSNumber.numberWithInt((int)ePropertyType.ePropertyTypeMaskPercentage), "type");
        rowDetailsDictionary10.setObjectforKey(NSNumber.numberWithInt(currentRows), "pindex");
        rowDetailsDictionary10.setObjectforKey("", "sql");

        rowDictionary.setObjectforKey(rowDetailsDictionary10, ExtensionMethods.Extensions.stringValue(NSNumber.numberWithInt(currentRows)));
        ++currentRows;

        NSMutableDictionary rowDetailsDictionary11 = new NSMutableDictionary();
        rowDetailsDictionary11.setObjectforKey("Strong 4 %", "name");
        rowDetailsDictionary11.setObjectforKey("", "tooltip");
        rowDetailsDictionary11.setObjectforKey(NSNumber.numberWithInt((int)ePropertyType.ePropertyTypeMaskPercentage), "type");
        rowDetailsDictionary11.setObjectforKey(NSNumber.numberWithInt(currentRows), "pindex");
        rowDetailsDictionary11.setObjectforKey("", "sql");

        rowDictionary.setObjectforKey(rowDetailsDictionary11, ExtensionMethods.Extensions.stringValue(NSNumber.numberWithInt(currentRows)));
        ++currentRows;

        NSMutableDictionary rowDetailsDictionary12 = new NSMutableDictionary();
        // Row 11 holds the talent ID, which is imported as appliedid.
        rowDetailsDictionary12.setObjectforKey("Applied talent ID", "name");
        rowDetailsDictionary12.setObjectforKey("", "tooltip");
        rowDetailsDictionary12.setObjectforKey(NSNumber.numberWithInt((int)ePropertyType.ePropertyTypeMaskPercentage), "type");
        rowDetailsDictionary12.setObjectforKey(NSNumber.numberWithInt(currentRows), "pindex");
        rowDetailsDictionary12.setObjectforKey("", "sql");

        rowDictionary.setObjectforKey(rowDetailsDictionary12, ExtensionMethods.Extensions.stringValue(NSNumber.numberWithInt(currentRows)));
        ++currentRows;

        NSMutableDictionary rowDetailsDictionary13 = new NSMutableDictionary();
        // Rows 12 and 13 become appliedeffect and appliedsound. The base class triggers that
        // effect on each target and plays that sound once at the caster when at least one target
        // is chosen.
        rowDetailsDictionary13.setObjectforKey("Applied talent effect", "name");
        rowDetailsDictionary13.setObjectforKey("", "tooltip");
        rowDetailsDictionary13.setObjectforKey(NSNumber.numberWithInt((int)ePropertyType.ePropertyTypeComboBoxEffect), "type");
        rowDetailsDictionary13.setObjectforKey(NSNumber.numberWithInt(currentRows), "pindex");
        rowDetailsDictionary13.setObjectforKey("", "sql");

        rowDictionary.setObjectforKey(rowDetailsDictionary13, ExtensionMethods.Extensions.stringValue(NSNumber.numberWithInt(currentRows)));
        ++currentRows;

        NSMutableDictionary rowDetailsDictionary14 = new NSMutableDictionary();
        rowDetailsDictionary14.setObjectforKey("Applied talent sound", "name");
        rowDetailsDictionary14.setObjectforKey("", "tooltip");
        rowDetailsDictionary14.setObjectforKey(NSNumber.numberWithInt((int)ePropertyType.ePropertyTypeComboBoxEffect), "type");
        rowDetailsDictionary14.setObjectforKey(NSNumber.numberWithInt(currentRows), "pindex");
        rowDetailsDictionary14.setObjectforKey("", "sql");

        rowDictionary.setObjectforKey(rowDetailsDictionary14, ExtensionMethods.Extensions.stringValue(NSNumber.numberWithInt(currentRows)));
        ++currentRows;

        exportDictionary.setObjectforKey(rowDictionary, "required");

        return exportDictionary;
    }

    static public NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        // Copies values from an SQL row into a game dictionary and leaves out any key whose column
        // is missing, so the constructor sees that key as absent.
        NSMutableDictionary gameDictionary = new NSMutableDictionary();
        // The id column is copied unchanged when present.
        object idObject = sql.objectForKey("id");
        if (idObject != null)
        {
            gameDictionary.setObjectforKey(idObject, "id");
        }
        // The type value is read from whichever column the caller names in typeIdentifier and is
        // stored under type.
        object typeObject = sql.objectForKey(typeIdentifier);
        if (typeObject != null)
        {
            gameDictionary.setObjectforKey(typeObject, "type");
        }

        // Columns are read as p1, p2 and so on in the export's row order, and each block
        // increments index before its lookup; reordering these blocks would shift every later key.
        int index = 1;
        NSObject animationObj = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (animationObj != null)
        {
            gameDictionary.setObjectforKey(animationObj, "animation");
        }

        ++index;
        NSObject effectObj = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (effectObj != null)
        {
            gameDictionary.setObjectforKey(effectObj, "targeteffect");
        }

        ++index;
        NSObject selectedEffectObj = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (selectedEffectObj != null)
        {
            gameDictionary.setObjectforKey(selectedEffectObj, "selectedtargeteffect");
        }

        ++index;
        // p4 to p7 become weak0 to weak3, which the base constructor reads into the weak column of
        // its threshold table.
        NSObject weak0Obj = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (weak0Obj != null)
        {
            gameDictionary.setObjectforKey(weak0Obj, "weak0");
        }

        ++index;
        NSObject weak1Obj = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (weak1Obj != null)
        {
            gameDictionary.setObjectforKey(weak1Obj, "weak1");
        }

        ++index;
        NSObject weak2Obj = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (weak2Obj != null)
        {
            gameDictionary.setObjectforKey(weak2Obj, "weak2");
        }

        ++index;
        NSObject weak3Obj = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (weak3Obj != null)
        {
            gameDictionary.setObjectforKey(weak3Obj, "weak3");
        }

        ++index;
        // p8 to p11 become strong0 to strong3, the strong column of the same table.
        NSObject strong0Obj = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (strong0Obj != null)
        {
            gameDictionary.setObjectforKey(strong0Obj, "strong0");
        }

        ++index;
        NSObject strong1Obj = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (strong1Obj != null)
        {
            gameDictionary.setObjectforKey(strong1Obj, "strong1");
        }

        ++index;
        NSObject strong2Obj = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (strong2Obj != null)
        {
            gameDictionary.setObjectforKey(strong2Obj, "strong2");
        }

        ++index;
        NSObject strong3Obj = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (strong3Obj != null)
        {
            gameDictionary.setObjectforKey(strong3Obj, "strong3");
        }

        ++index;
        // p12 to p14 carry the talent ID, the applied effect and the applied sound, in that order.
        NSObject appliedIdObj = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (appliedIdObj != null)
        {
            gameDictionary.setObjectforKey(appliedIdObj, "appliedid");
        }

        ++index;
        NSObject appliedEffectObj = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (appliedEffectObj != null)
        {
            gameDictionary.setObjectforKey(appliedEffectObj, "appliedeffect");
        }

        ++index;
        NSObject appliedSoundObj = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (appliedSoundObj != null)
        {
            gameDictionary.setObjectforKey(appliedSoundObj, "appliedsound");
        }

        ++index;
        return gameDictionary;
    }


    /// <summary>
    /// A static initialiser that registers the type name with the create, export and import
    /// functions.
    /// </summary>
    static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(),
                                                new IUnitTalentCreationFunction(create),
                                                new EditorExportFunction(getEditorExportDictionary),
                                                new EditorImportFunction(convertSQLDictionaryToGameDictionary));

    //IUnitTalent
    static public IUnitTalent create(NSMutableDictionary dict)
    {
        // The factory entry point handed to the registrar; it passes the dictionary straight to
        // the constructor.
        return new UnitBlessingApplyTalent(dict);
    }
    static public string getNameStatic()
    {
        return "blessing_apply_talent";
    }
    public override string getNameIUnitTalent()
    {
        // Instances report the same name as the static lookup, so respondsToIUnitTalent and the
        // registrar agree.
        return getNameStatic();
    }
    public override bool respondsToIUnitTalent(string typeName)
    {
        // Returns true for this type's own name and otherwise defers to the inherited check, so
        // names that the base types answer to still match.
        if (typeName.Equals(getNameStatic()))
        {
            return true;
        }
        return IUnitTalentRespondsToIUnitTalent(typeName);
    }
    public override void Dispose()
    {
        base.Dispose();
    }

    //IUnitBlessing
    protected override void performBlessing(Unit target)
    {
        // Nothing in this class turns on multi-blessing, so each chosen target comes through here
        // one at a time. The base call triggers the applied effect before the talent is added.
        base.performBlessing(target);

        //we need to apply a talent so we do it here
        NSDictionary cachedTalentDict = TalentManager.it().getDictionaryForTalentWithID(m_appliedTalentID);
        NSMutableDictionary copiedDict = cachedTalentDict.copyMutableDeep();
        IUnitTalent talent = UnitTalentFactory.it().createObject(copiedDict);
        // If the factory returns null, the talent is skipped and the target gets only the effect.
        if (talent != null)
        {
            talent.setItemInstance(getItemInstance());
            // The talent carries this blessing's item instance and is added temporarily for one
            // turn of the state named by DungeonStateEnemyTurn.
            talent.addToUnitTemporary(target, DungeonStateEnemyTurn.getNameStatic(), 1);
        }
    }
}
