/*
 * Holds two integer settings for a unit talent, a minimum health and an event id, and exposes them
 * through getters; this class applies neither of them itself. They arrive as SQL columns p1 and
 * p2, which convertSQLDictionaryToGameDictionary renames to the keys minhealth and eventid that
 * the constructor reads. getEditorExportDictionary describes the same two fields, in the same
 * order, as required natural numbers for the editor. The static registrar ties the name, factory,
 * export and converter together.
 */
using System;
using System.Xml.Serialization;

public class UnitTalentMinHealth : IUnitTalent
{
    public UnitTalentMinHealth(NSMutableDictionary dict) : base(dict)
    {
        // Both values are set at construction, and nothing in the class changes them afterwards.
        m_minHealth = dict.objectForKey("minhealth").intValue();
        m_eventID = dict.objectForKey("eventid").intValue();
    }
    private int m_minHealth;
    private int m_eventID;

    #region class_construction
    /// <summary>
    /// Hands the name, factory, editor export and SQL converter to IUnitTalentRegistrar during
    /// static initialization.
    /// </summary>
    private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), UnitTalentMinHealth.create, getEditorExportDictionary, UnitTalentMinHealth.convertSQLDictionaryToGameDictionary);
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary dict = new NSMutableDictionary();
        dict.setObjectforKey(getNameStatic(), "name");
        // Goes up by one for each field, giving Min health pindex 0 and Event id pindex 1, which
        // matches the converter's p1 and p2 order.
        int paramIndex = 0;

        // gather required dict
        NSMutableDictionary required = new NSMutableDictionary();
        {
            // specific requirements
            {
                NSMutableDictionary temp = new NSMutableDictionary();
                temp.setObjectforKey("Min health", "name");
                temp.setObjectforKey("", "tooltip");
                temp.setObjectforKey(NSNumber.numberWithInt((int)EditorFieldType.NaturalNumber), "type");
                temp.setObjectforKey(NSNumber.numberWithInt(paramIndex), "pindex");
                temp.setObjectforKey("", "sql");
                required.setObjectforKey(temp, NSNumber.numberWithInt(paramIndex).stringValue());
                paramIndex++;
            }
            {
                NSMutableDictionary temp = new NSMutableDictionary();
                temp.setObjectforKey("Event id", "name");
                temp.setObjectforKey("", "tooltip");
                temp.setObjectforKey(NSNumber.numberWithInt((int)EditorFieldType.NaturalNumber), "type");
                temp.setObjectforKey(NSNumber.numberWithInt(paramIndex), "pindex");
                temp.setObjectforKey("", "sql");
                required.setObjectforKey(temp, NSNumber.numberWithInt(paramIndex).stringValue());
                paramIndex++;
            }
        }
        dict.setObjectforKey(required, "required");

        // gather optional dict
        NSMutableDictionary optional = new NSMutableDictionary();
        {
            // specific requirements
            {
                // none
            }
        }
        dict.setObjectforKey(optional, "optional");

        return dict;
    }
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        int nextIndex = 0;
        NSMutableDictionary dict = new NSMutableDictionary();
        object temp = sql.objectForKey("id");
        if(temp != null)
        {
            dict.setObjectforKey(temp, "id");
        }
        temp = sql.objectForKey(typeIdentifier);
        if(temp != null)
        {
            dict.setObjectforKey(temp, "type");
        }

        // convert using pindex int ke
        // first index is 1
        nextIndex = 1;
        // A missing column is left out of the game dictionary rather than given a default.
        NSObject temp2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", nextIndex));
        if(temp2 != null)
        {
            dict.setObjectforKey(temp2, "minhealth");
        }
        nextIndex++;

        temp2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", nextIndex));
        if(temp2 != null)
        {
            dict.setObjectforKey(temp2, "eventid");
        }
        nextIndex++;

        return dict;
    }
    public static IUnitTalent create(NSMutableDictionary dict)
    {
        IUnitTalent unitTalent = new UnitTalentMinHealth(dict);
        return unitTalent;
    }
    public static string getNameStatic()
    {
        return "min_health";
    }
    public override string getNameIUnitTalent()
    {
        return UnitTalentMinHealth.getNameStatic();
    }
    public override bool respondsToIUnitTalent(string typeName)
    {
        // The talent's own name matches; other names go to the base check.
        if (typeName.Equals(UnitTalentMinHealth.getNameStatic()))
        {
            return true;
        }
        return base.IUnitTalentRespondsToIUnitTalent(typeName);
    }
    #endregion

    public override void Dispose()
    {
        base.Dispose();
    }

    public int getMinHealth()
    {
        // The value is only stored here; callers decide how it is applied.
        return m_minHealth;
    }
    public int getEventID()
    {
        // The event id as read from SQL column p2.
        return m_eventID;
    }
}
