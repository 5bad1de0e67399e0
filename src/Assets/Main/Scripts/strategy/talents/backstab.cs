/*
 * Defines a talent that raises one chosen character property while its owner is attacking a target
 * that faces the same general way as the owner. The constructor reads the stat and the amount from
 * a game dictionary. The static registrar passes IUnitTalentRegistrar the factory, the editor
 * property description and the SQL-row converter, and that converter writes the keys the
 * constructor reads. Adding the talent to a unit also registers it as a status effect on that
 * unit. getPropertyModifier then works out the bonus again on every query, from the owner's attack
 * target and both units' transforms.
 */
using System;

public class UnitTalentBackstab : IUnitTalent
{
    /// <summary>
    /// Property that receives the bonus; a query for any other property gets a modifier of 0.
    /// </summary>
    eCharacterProperty m_bonusStat;
    /// <summary>
    /// Amount returned by getPropertyModifier when every check passes.
    /// </summary>
    int m_bonusChange;

    public UnitTalentBackstab(NSMutableDictionary dict)
        : base(dict)
    {
        // Both keys are the ones convertSQLDictionaryToGameDictionary writes from columns p1 and
        // p2; the stored int is cast to eCharacterProperty without any range check.
        m_bonusStat = (eCharacterProperty)dict.objectForKey("bonus_stat").intValue();
        m_bonusChange = dict.objectForKey("bonus_change").intValue();
    }

    /// <summary>
    /// The static initializer passes this class's name, factory, editor export and SQL converter to
    /// IUnitTalentRegistrar.
    /// </summary>
    static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

    #region Type Registration


    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary exportDict = new NSMutableDictionary();
        exportDict.setObjectforKey(getNameStatic(), "name");
        // Each property's pindex and its key in "required" come from this counter, so Bonus Stat
        // is "0" and Bonus change is "1"; the converter reads pindex n from SQL column p(n+1).
        int propertyIndex = 0;
        NSMutableDictionary requiredPropertiesDict = new NSMutableDictionary();
        { // Define properties
            {
                NSMutableDictionary requiredPropertyDict = new NSMutableDictionary();
                requiredPropertyDict.setObjectforKey("Bonus Stat", "name");
                requiredPropertyDict.setObjectforKey(string.Empty, "tooltip");
                requiredPropertyDict.setObjectforKey(NSNumber.numberWithInt((int)NSObject.eNSObjectType.TYPE_NAME_ENUM_TYPE_CHARACTER_STAT), "type");
                requiredPropertyDict.setObjectforKey(NSNumber.numberWithInt(propertyIndex), "pindex");
                requiredPropertyDict.setObjectforKey(string.Empty, "sql");
                requiredPropertiesDict.setObjectforKey(requiredPropertyDict, NSNumber.numberWithInt(propertyIndex).stringValue());
                propertyIndex++;
            }
            {
                NSMutableDictionary requiredPropertyDict = new NSMutableDictionary();
                requiredPropertyDict.setObjectforKey("Bonus change", "name");
                requiredPropertyDict.setObjectforKey(string.Empty, "tooltip");
                requiredPropertyDict.setObjectforKey(NSNumber.numberWithInt((int)NSObject.eNSObjectType.TYPE_NAME_NUMBER), "type");
                requiredPropertyDict.setObjectforKey(NSNumber.numberWithInt(propertyIndex), "pindex");
                requiredPropertyDict.setObjectforKey(string.Empty, "sql");
                requiredPropertiesDict.setObjectforKey(requiredPropertyDict, NSNumber.numberWithInt(propertyIndex).stringValue());
                propertyIndex++;

            }
        }

        exportDict.setObjectforKey(requiredPropertiesDict, "required");

        return exportDict;
    }

    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        NSMutableDictionary dict = new NSMutableDictionary();
        // Copies id and type only when present; a missing column leaves that key out instead of
        // storing null.
        object oId = sql.objectForKey("id");
        if (oId != null)
        {
            dict.setObjectforKey(oId, "id");
        }
        // The type value is looked up under the column named by typeIdentifier and stored under
        // "type".
        object oType = sql.objectForKey(typeIdentifier);
        if (oType != null)
        {
            dict.setObjectforKey(oType, "type");
        }
        // Columns start at p1, one per editor property in export order, so p1 becomes bonus_stat
        // and p2 becomes bonus_change; reordering either list breaks the pairing.
        int idx = 1;
        {
            NSObject pBonusStat = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", idx));
            if (pBonusStat != null)
            {
                dict.setObjectforKey(pBonusStat, "bonus_stat");
            }
            idx++;
        }
        {
            NSObject pBonus = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", idx));
            if (pBonus != null)
            {
                dict.setObjectforKey(pBonus, "bonus_change");
            }
            idx++;
        }

        return dict;
    }

    #endregion

    #region IConstructable
    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitTalentBackstab(dict);
    }
    #endregion
    #region IUnitTalent Overrides
    public static string getNameStatic()
    {
        return "backstab";
    }
    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }
    /// <summary>
    /// Answers true for its own name and otherwise defers to the base check; typeName must not be
    /// null, because Equals is called on it.
    /// </summary>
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
    /// Registers the talent as a status effect on the owner after the base setup; removeFromUnit
    /// undoes this.
    /// </summary>
    public override void addToUnit(Unit owner)
    {
        base.addToUnit(owner);
        owner.addStatusEffect(this);
    }

    public override void removeFromUnit()
    {
        // The status effect is removed through getOwner() before base.removeFromUnit runs.
        getOwner().removeStatusEffect(this);
        base.removeFromUnit();
    }
    #region IUnitStatusEffect Implementation
    /// <summary>
    /// Returns m_bonusChange only for m_bonusStat, and only when there is an owner, the owner's
    /// attack talent has a target, and both units face the same general way.
    /// </summary>
    public override int getPropertyModifier(eCharacterProperty property)
    {
        // Check to see if the bonus stat modifier is for me
        if (property != m_bonusStat || getOwner() == null)
        {
            return 0;
        }

        // Get the target of my ongoing attack
        IUnitSkillAttack iUnitSkillAttack = (IUnitSkillAttack)getOwner().getTalent(IUnitSkillAttack.getNameStatic());
        // No attack talent, or an attack talent with no current target, means no bonus.
        if (iUnitSkillAttack == null || iUnitSkillAttack.getTarget() == null)
        {
            return 0;
        }

        // See if I am behind my target
        UnityEngine.Matrix4x4 matrixSelf = getOwner().getTransform();
        UnityEngine.Matrix4x4 matrixTarget = iUnitSkillAttack.getTarget().getTransform();
        // Column 1 of each transform, the local Y axis, is taken as the facing direction of each
        // unit.
        UnityEngine.Vector3 selfForwardVector = (UnityEngine.Vector3)getOwner().getTransform().GetColumn(1);
        UnityEngine.Vector3 targetForwardVector = (UnityEngine.Vector3)iUnitSkillAttack.getTarget().getTransform().GetColumn(1);

        // Dot product, positive when both face the same way.
        float dot = VectorMathHelpers.Vector3DotProduct(selfForwardVector, targetForwardVector);
        // If we are in front..
        if (dot <= 0)
        {
            // A dot of zero counts as not behind. An owner facing (0,1,0) against a target facing
            // (1,0,0) gives 0 and no bonus, while a target facing (0,1,0) gives 1 and the bonus.
            // Only facing is compared, not where the two units stand.
            return 0;
        }
        return m_bonusChange;
    }

    #endregion

    #endregion
}
