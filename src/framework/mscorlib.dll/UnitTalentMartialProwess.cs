/*
 * Lets a unit trigger this talent except while it is switched off for one attack.
 * disableForNextAttack sets a flag that makes canBeTriggered return false until reset is called or
 * the dungeon enters the player turn state. The talent takes no parameters, so its editor export
 * lists none and its SQL conversion copies only the id and the type.
 */
using System;
using System.Xml.Serialization;

public class UnitTalentMartialProwess : IUnitTalent
{
    public UnitTalentMartialProwess(NSMutableDictionary dict) : base(dict)
    {
        m_disabled = false;
    }
    #region class_construction
    /// <summary>
    /// Hands the name, factory, editor export and SQL converter to IUnitTalentRegistrar during
    /// static initialization.
    /// </summary>
    private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), UnitTalentMartialProwess.create, getEditorExportDictionary, UnitTalentMartialProwess.convertSQLDictionaryToGameDictionary);
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary dict = new NSMutableDictionary();
        dict.setObjectforKey(getNameStatic(), "name");
        int paramIndex = 0;

        // gather required dict
        NSMutableDictionary required = new NSMutableDictionary();
        {
            // none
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

        // convert using pindex int keys
        // first index is 1
        nextIndex = 1;

        return dict;
    }
    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitTalentMartialProwess(dict);
    }
    public static string getNameStatic()
    {
        return "martial_prowess";
    }
    public override string getNameIUnitTalent()
    {
        return UnitTalentMartialProwess.getNameStatic();
    }
    public override bool respondsToIUnitTalent(string typeName)
    {
        // The talent's own name matches; other names fall through to the base check.
        if (typeName.Equals(UnitTalentMartialProwess.getNameStatic()))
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

    #region attack_select
    public override bool canBeTriggered()
    {
        // Disabled only between disableForNextAttack and the next reset or player turn.
        if (m_disabled)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Starts false in the constructor, so a new talent can be triggered.
    /// </summary>
    private bool m_disabled;
    public void disableForNextAttack()
    {
        m_disabled = true;
    }
    public void reset()
    {
        m_disabled = false;
    }
    #endregion

    #region state_callback

    public override void onDungeonStateChangedTo(string stateName)
    {
        base.onDungeonStateChangedTo(stateName);
        // Entering the player turn re-enables the talent, so disabling lasts at most until then
        // even if reset is never called.
        if (stateName == DungeonStatePlayerTurn.getNameStatic())
        {
            m_disabled = false;
        }
    }
    #endregion


}
