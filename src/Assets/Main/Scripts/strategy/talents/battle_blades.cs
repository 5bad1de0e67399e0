/*
 * Gives a unit a chance to gain a positive status effect that adds its own unmodified attack count
 * to its attacks. When the dungeon leaves the unit-spawning state, a coin flip can activate it,
 * and when the player's turn begins it switches off again. m_isActive is the shared flag: the two
 * state handlers set and clear it together with the owner's status-effect registration, and
 * getPropertyModifier returns a bonus only while it is set. Both transitions reset the owner's
 * remaining attacks from getProperty. The talent has no editor properties, so its SQL converter
 * copies only id and type.
 */
using System;

public class UnitTalentBattleBlades : IUnitTalent
{
    ///Internal state
    private bool m_isActive;

    public UnitTalentBattleBlades(NSMutableDictionary dict)
        : base(dict)
    {
        m_isActive = false;
        // Starts inactive and classed as a positive status effect.
        setStatusEffectType(eStatusEffectType.eStatusEffectPositive);
    }

    static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

    #region Type Registration




    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary exportDict = new NSMutableDictionary();
        exportDict.setObjectforKey(getNameStatic(), "name");
        int propertyIndex = 0;
        NSMutableDictionary requiredPropertiesDict = new NSMutableDictionary();

        exportDict.setObjectforKey(requiredPropertiesDict, "required");

        NSMutableDictionary optionalPropertiesDict = new NSMutableDictionary();
        exportDict.setObjectforKey(optionalPropertiesDict, "optional");

        return exportDict;
    }

    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        NSMutableDictionary dict = new NSMutableDictionary();
        object oId = sql.objectForKey("id");
        if (oId != null)
        {
            dict.setObjectforKey(oId, "id");
        }
        object oType = sql.objectForKey(typeIdentifier);
        if (oType != null)
        {
            dict.setObjectforKey(oType, "type");
        }
        int idx = 1;
        return dict;
    }

    #endregion

    #region IConstructable
    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitTalentBattleBlades(dict);
    }
    #endregion
    #region IUnitTalent Overrides
    public static string getNameStatic()
    {
        return "battle_blades";
    }
    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }
    public override bool respondsToIUnitTalent(string typeName)
    {
        if (typeName.Equals(getNameStatic()))
        {
            return true;
        }
        return IUnitTalentRespondsToIUnitTalent(typeName);
    }
    #region IEventFlow
    public override void Dispose()
    {
        base.Dispose();
    }
    #endregion
    /// <summary>
    /// For eAttacks while active, the modifier equals the owner's unmodified attacks, so 3
    /// unmodified attacks give +3; every other property, and the inactive state, give 0.
    /// </summary>
    public override int getPropertyModifier(eCharacterProperty property)
    {
        if (!m_isActive)
        {
            return 0;
        }
        switch (property)
        {
            case eCharacterProperty.eAttacks:
                return getOwner().getUnmodifiedProperty(eCharacterProperty.eAttacks);
            default:
                break;
        }
        return 0;
    }
    public override void onDungeonStateChangedFrom(string stateName)
    {
        if (!m_isActive)
        {
            // Only the transition out of the spawn state can activate the talent, and only when
            // flipCoin returns true; an already active talent is not flipped again.
            if (stateName == DungeonEventSpawnUnits.getNameStatic() && Dungeon.it().flipCoin())
            {
                m_isActive = true;
                // The flag is set and the effect added before getProperty is read, so any
                // getPropertyModifier call during that read sees the talent as active.
                getOwner().addStatusEffect(this);
                getOwner().setAttacksRemaining(getOwner().getProperty(eCharacterProperty.eAttacks));
            }
        }
    }
    public override void onDungeonStateChangedTo(string stateName)
    {
        // The base handler runs first, whether or not the talent is active.
        base.onDungeonStateChangedTo(stateName);
        if (m_isActive)
        {
            if (stateName == DungeonStatePlayerTurn.getNameStatic())
            {
                // Deactivate
                m_isActive = false;
                // The flag is cleared and the effect removed before remaining attacks are reset,
                // so getPropertyModifier returns 0 for eAttacks during that reset.
                getOwner().removeStatusEffect(this);
                // Reset the units number of attacks remaining
                getOwner().setAttacksRemaining(getOwner().getProperty(eCharacterProperty.eAttacks));
            }
        }
    }

    #endregion
}
