/*
 * Defines an adjacent-target invocation that deals one magic hit to an enemy. The damage is a roll
 * within the caster's attack skill damage bounds or, failing that, the caster's strength. The
 * editor export lists three string parameters, but convertSQLDictionaryToGameDictionary reads five
 * columns. It always writes audio and effect, using an empty string when those columns are missing
 * or empty. canBeTriggered requires at least one adjacent enemy, and isValidTarget accepts only
 * enemies.
 */
using System;
using ExtensionMethods;


public class UnitInvocationDirtyBlow : IUnitInvocation
{
    public UnitInvocationDirtyBlow(NSMutableDictionary dictionary)
        : base(dictionary)
    {
        // Adjacent targeting pairs with canBeTriggered, which looks only at adjacent enemies.
        setTargettingType(eTargettingType.eTargettingAdjacent);
    }
    static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

    /// <summary>
    /// Three editor entries under keys "0" to "2", all strings: animation, target effect and
    /// selected target effect. Audio and cast effect are not exported.
    /// </summary>
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary export = new NSMutableDictionary();

        export.setObjectforKey(getNameStatic(), "name");

        int index = 0;
        NSMutableDictionary required = new NSMutableDictionary();

        {
            NSMutableDictionary i = new NSMutableDictionary();
            i.setObjectforKey("Animation", "name");
            i.setObjectforKey(string.Empty, "tooltip");
            i.setObjectforKey(NSNumber.numberWithInt((int)eIUnitTalentExportType.eString), "type");
            i.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
            i.setObjectforKey(string.Empty, "sql");
            required.setObjectforKey(i, NSNumber.numberWithInt(index).stringValue());
            ++index;
        }
        {
            NSMutableDictionary i = new NSMutableDictionary();
            i.setObjectforKey("Target effect", "name");
            i.setObjectforKey("eg 'target'", "tooltip");
            i.setObjectforKey(NSNumber.numberWithInt((int)eIUnitTalentExportType.eString), "type");
            i.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
            i.setObjectforKey(string.Empty, "sql");
            required.setObjectforKey(i, NSNumber.numberWithInt(index).stringValue());
            ++index;
        }
        {
            NSMutableDictionary i = new NSMutableDictionary();
            i.setObjectforKey("Selected target effect", "name");
            i.setObjectforKey("eg 'targetbright'", "tooltip");
            i.setObjectforKey(NSNumber.numberWithInt((int)eIUnitTalentExportType.eString), "type");
            i.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
            i.setObjectforKey(string.Empty, "sql");
            required.setObjectforKey(i, NSNumber.numberWithInt(index).stringValue());
            ++index;
        }

        export.setObjectforKey(required, "required");

        return export;
    }


    /// <summary>
    /// p1 to p3 fill animation, targeteffect and selectedtargeteffect only when present, while p4
    /// and p5 fill audio and effect unconditionally.
    /// </summary>
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        NSMutableDictionary required = new NSMutableDictionary();

        object id = sql.objectForKey("id");
        if (id != null) required.setObjectforKey(id, "id");

        object type = sql.objectForKey(typeIdentifier);
        if (type != null) required.setObjectforKey(type, "type");

        int index = 1;
        NSObject param1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (param1 != null) required.setObjectforKey(param1, "animation");
        ++index;
        NSObject param2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (param2 != null) required.setObjectforKey(param2, "targeteffect");
        ++index;
        NSObject param3 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (param3 != null) required.setObjectforKey(param3, "selectedtargeteffect");
        ++index;

        NSObject param4 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        // A missing column and one holding an empty string both become a new NSObject wrapping
        // string.Empty, so the audio key is set whatever the row holds.
        if ((param4 == null) || (typeof(string).IsInstanceOfType(param4.GetObject()) && param4.GetObject().Equals(string.Empty)))
            param4 = new NSObject(string.Empty);
        required.setObjectforKey(param4, "audio");
        ++index;
        NSObject param5 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        // Same rule for the effect key.
        if ((param5 == null) || (typeof(string).IsInstanceOfType(param5.GetObject()) && param5.GetObject().Equals(string.Empty)))
            param5 = new NSObject(string.Empty);
        required.setObjectforKey(param5, "effect");
        ++index;

        return required;
    }

    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitInvocationDirtyBlow(dict);
    }


    public  static string getNameStatic()
    {
        return "inv_dirty_blow";
    }


    override public string getNameIUnitTalent()
    {
        return getNameStatic();
    }
    
    override public bool respondsToIUnitTalent(string typeName)
    {
        if (typeName.Equals(getNameStatic()))
        {
            return true;
        }

        return IUnitTalentRespondsToIUnitTalent(typeName);
    }

    override public void Dispose()
    {
        base.Dispose();
    }

    /// <summary>
    /// Skips damage but still runs base.performMechanic when there is no target or the target has
    /// no get-hit talent. Otherwise the damage starts as the owner's strength. It is replaced by a
    /// roll within the attack skill's bounds only when that skill exists and max exceeds min.
    /// </summary>
    override public void performMechanic()
    {
        if (getTarget() == null) { base.performMechanic(); return; } // null target pass-thru
        
        UnitTalentGetHit gh = (UnitTalentGetHit)getTarget().getGetHitTalent();
        if (gh == null) { base.performMechanic(); return; }

        int str = getOwner().getProperty(eCharacterProperty.eStrength);
        if (getOwner().getAttackSkill()!=null)
        {
            int min = 0;
            int max = 0;
            getOwner().getAttackSkill().getDamageBounds(ref min, ref max);
            // When max does not exceed min, the strength value stands, so bounds of 4 to 4 deal
            // the owner's strength, not 4.
            if (max > min)
            {
                int range = max - min;
                // With min 2 and max 5, range is 3 and the call is rollDice(1, 4). A roll r gives
                // 2 + r - 1, so rolls 1 to 4 give 2 to 5.
                str = min + Dungeon.it().rollDice(1, range + 1) - 1;
            }
        }

        CombatResult result = CombatManager.it().registerMagicAttack(this, gh, str);
        CombatManager.it().applyAttack(ref result);

        base.performMechanic();
    }

    override protected bool isValidTarget(Unit target)
    {
        // Only side is checked here, with no alive, placed or race test.
        return GlobalMembersBoardColourAsset.areEnemies(target.getPlayerType(), getOwner().getPlayerType());
    }


    /// <summary>
    /// True only when the base check passes and the owner has at least one adjacent enemy.
    /// </summary>
    public override bool canBeTriggered()
    {
        if (!base.canBeTriggered()) return false;
        UnitList inSightUnitList = new UnitList();
        getOwner().getListOfAdjacentEnemies(inSightUnitList);
        return (inSightUnitList.empty() == false);
    }
};
