/*
 * Folds a unit's remaining attacks into one stronger attack when the talent is added. The owner is
 * left with a single attack and a strength modifier equal to its strength times the number of
 * attacks given up. The stat change itself goes through the UnitTalentStatModifier base by way of
 * setPropertyModifier. The talent takes no parameters, so its editor export is empty and its SQL
 * conversion copies only the id and the type.
 */
using System;
using System.Xml.Serialization;

public class UnitTalentMightyBlow : UnitTalentStatModifier
{

    #region class_construction
    private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), UnitTalentMightyBlow.create, getEditorExportDictionary, UnitTalentMightyBlow.convertSQLDictionaryToGameDictionary);
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary dict = new NSMutableDictionary();
        dict.setObjectforKey(getNameStatic(), "name");
        int paramIndex = 0;

        // gather required dict
        NSMutableDictionary required = new NSMutableDictionary();
        {
            // specific requirements
            {
                // none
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

        // convert using pindex int keys
        // first index is 1
        nextIndex = 1;

        return dict;
    }
    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitTalentMightyBlow(dict);
    }
    public static string getNameStatic()
    {
        return "mighty_blow";
    }
    public override string getNameIUnitTalent()
    {
        return UnitTalentMightyBlow.getNameStatic();
    }
    public override bool respondsToIUnitTalent(string typeName)
    {
        if (typeName.Equals(UnitTalentMightyBlow.getNameStatic()))
        {
            return true;
        }
        // Names that do not match defer to the UnitTalentStatModifier check.
        return base.respondsToIUnitTalent(typeName);
    }
    #endregion

    public UnitTalentMightyBlow(NSMutableDictionary dictionary) : base(dictionary)
    {
        setStatusEffectType(eStatusEffectType.eStatusEffectPositive);
        m_nextAttack = "attack_melee_st";
    }
    public override void Dispose()
    {
        base.Dispose();
    }

    public override void addToUnit(Unit owner)
    {
        // Read before base.addToUnit runs and before the count is overwritten, so it holds the
        // attacks the unit had when the talent arrived.
        int attacksRemaining = owner.getAttacksRemaining();
        base.addToUnit(owner);

        owner.setAttacksRemaining(1);
        // Example: strength 3 with 3 attacks remaining gives a +6 modifier and one attack. With 1
        // attack remaining the modifier is 0, and with 0 remaining it is -3.
        int diff = owner.getProperty(eCharacterProperty.eStrength) * (attacksRemaining - 1);
        setPropertyModifier(eCharacterProperty.eStrength, diff);

    }
}
