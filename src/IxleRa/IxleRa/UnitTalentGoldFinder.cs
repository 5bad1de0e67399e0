/*
 * Gives a unit a gold multiplier chosen at random between two configured bounds. The static
 * members register the talent under "gold_finder" together with a factory, an editor parameter
 * description and a converter from SQL rows. The converter writes the "minmulti" and "maxmulti"
 * keys that the constructor reads. The multiplier stays 0 until rollForMechanic runs, and
 * getGoldMultiplier returns whatever the latest roll stored.
 */
using System;
using ExtensionMethods;

public class UnitTalentGoldFinder : IUnitTalent
{
    public UnitTalentGoldFinder(NSMutableDictionary dict) : base(dict)
    {
        m_minMultiplier = dict.objectForKey("minmulti").floatValue();
        m_maxMultiplier = dict.objectForKey("maxmulti").floatValue();
        // Zero until the first roll, so getGoldMultiplier called before rollForMechanic returns 0.
        m_multiplier = 0.0f;
    }
    /// <summary>
    /// Creating the registrar during static initialisation hands over the name, the factory and
    /// both dictionary builders, so the talent can be created by its name string.
    /// </summary>
    private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);
    /// <summary>
    /// Describes two required float parameters for the editor, with pindex 0 and 1, each keyed by
    /// that index as a string; the tooltips show example values.
    /// </summary>
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary dictionary = new NSMutableDictionary();
        dictionary.setObjectforKey(getNameStatic(), "name");
        int optionCount = 0;
        NSMutableDictionary required = new NSMutableDictionary();
        NSMutableDictionary minMulti = new NSMutableDictionary();
        minMulti.setObjectforKey("Min multiplier", "name");
        minMulti.setObjectforKey("1.0", "tooltip");
        minMulti.setObjectforKey(NSNumber.numberWithInt((int)WQParameterType.FLOAT), "type");
        minMulti.setObjectforKey(NSNumber.numberWithInt(optionCount), "pindex");
        minMulti.setObjectforKey("", "sql");
        required.setObjectforKey(minMulti, NSNumber.numberWithInt(optionCount).stringValue());
        ++optionCount;
        
        NSMutableDictionary maxMulti = new NSMutableDictionary();
        maxMulti.setObjectforKey("Max multiplier", "name");
        maxMulti.setObjectforKey("2.0", "tooltip");
        maxMulti.setObjectforKey(NSNumber.numberWithInt((int)WQParameterType.FLOAT), "type");
        maxMulti.setObjectforKey(NSNumber.numberWithInt(optionCount), "pindex");
        maxMulti.setObjectforKey("", "sql");
        required.setObjectforKey(maxMulti, NSNumber.numberWithInt(optionCount).stringValue());
        ++optionCount;
        
        dictionary.setObjectforKey(required, "required");
        
        return dictionary;
    }
    /// <summary>
    /// Copies id and type, then maps SQL column p1 to "minmulti" and p2 to "maxmulti", in the same
    /// order as the editor pindex values; a column that is absent is simply left out of the result.
    /// </summary>
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        NSMutableDictionary dict = new NSMutableDictionary();

        object objID = sql.objectForKey("id");
        if(objID != null)
        {
            dict.setObjectforKey(objID, "id");
        }

        object objType = sql.objectForKey(typeIdentifier);
        if(objType != null)
        {
            dict.setObjectforKey(objType, "type");
        }

        int oi = 1;
        
        NSObject objMinMulti = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", oi));
        if(objMinMulti != null)
        {
            dict.setObjectforKey(objMinMulti, "minmulti");
        }
        ++oi;

        NSObject objMaxMulti = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", oi));
        if(objMaxMulti != null)
        {
            dict.setObjectforKey(objMaxMulti, "maxmulti");
        }
        ++oi;

        return dict;
    }
    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitTalentGoldFinder(dict);
    }
    public static string getNameStatic()
    {
        return "gold_finder";
    }
    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }
    public override bool respondsToIUnitTalent(string typeName)
    {
        if(typeName.Equals(getNameStatic()))
            return true;
        
        return IUnitTalentRespondsToIUnitTalent(typeName);
    }
    public override void Dispose()
    {
        base.Dispose();
         
    }

    public override bool rollForMechanic()
    {
        // The spread is scaled by 1000 so that an integer dice roll yields three decimal places.
        // For example, min 1.0 and max 2.0 give multiRange 1000, and a roll of 250 gives 1.0 + 250
        // / 1000 = 1.25.
        int multiRange = (int)((m_maxMultiplier - m_minMultiplier)*1000);
        int randMulti = Dungeon.it().rollDice(1, multiRange);
        m_multiplier = m_minMultiplier + randMulti / 1000.0f;
        // Always reports success; the roll only stores the multiplier.
        return true;
    }

    public float getGoldMultiplier()
    {
        return m_multiplier;
    }
    
    float m_minMultiplier;
    float m_maxMultiplier;
    float m_multiplier;
}
