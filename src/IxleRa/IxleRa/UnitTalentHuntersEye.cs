/*
 * Adds to a unit's ranged attacks the difference between its melee and ranged attack counts, and
 * marks the unit with a positive status effect while the talent is attached. addToUnit measures
 * that difference once, and getPropertyModifier reports it for ranged attacks only, so the bonus
 * stays fixed even if the stats change later. The unit's berserk talent is looked up on attach and
 * cleared on removal.
 */
using System;

public class UnitTalentHuntersEye : IUnitTalent
{
    public UnitTalentHuntersEye(NSMutableDictionary dict) : base(dict)
    {
        m_berserkTalent = null;
        m_bonusAttacks = 0;
        setStatusEffectType(eStatusEffectType.eStatusEffectPositive);
    }

    private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);
    /// <summary>
    /// No editor parameters; the required and optional sections are both empty.
    /// </summary>
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary dictionary = new NSMutableDictionary();
        dictionary.setObjectforKey(getNameStatic(), "name");
        int optionCount = 0;
        NSMutableDictionary required = new NSMutableDictionary();
        dictionary.setObjectforKey(required, "required");
        NSMutableDictionary optional = new NSMutableDictionary();
        dictionary.setObjectforKey(optional, "optional");
        return dictionary;
    }
    /// <summary>
    /// Copies only id and type, since the talent takes no parameters.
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
        return dict;
    }
    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitTalentHuntersEye(dict);
    }
    public static string getNameStatic()
    {
        return "hunters_eye";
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

    public override void addToUnit(Unit owner)
    {
        // The two properties are read before base.addToUnit. For example, 3 melee and 1 ranged
        // give a bonus of 2; 1 melee and 2 ranged give -1, which lowers ranged attacks.
        int meleeAttacks = owner.getProperty(eCharacterProperty.eAttacks);
        int rangedAttacks = owner.getProperty(eCharacterProperty.eRangedAttacks);
        m_bonusAttacks = meleeAttacks - rangedAttacks;

        base.addToUnit(owner);
    
        // Looked up by the berserk talent's registered name after the base attach.
        m_berserkTalent = (UnitTalentBerserk)owner.getTalent(UnitTalentBerserk.getNameStatic());
        getOwner().addStatusEffect(this);
    }

    public override void removeFromUnit()
    {
        // Guarded because removal may run when no owner is set; the status effect is dropped
        // before the base class detaches the talent.
        if(getOwner() != null)
        {
            getOwner().removeStatusEffect(this);
        }
        m_berserkTalent = null;
        base.removeFromUnit();
    }
    
    /// <summary>
    /// Only ranged attacks are modified; every other property gets 0.
    /// </summary>
    public override int getPropertyModifier(eCharacterProperty property)
    {
        if(property == eCharacterProperty.eRangedAttacks)
        {   return m_bonusAttacks;
        }

        return 0;
    }

    private UnitTalentBerserk m_berserkTalent;
    private int m_bonusAttacks;
}
