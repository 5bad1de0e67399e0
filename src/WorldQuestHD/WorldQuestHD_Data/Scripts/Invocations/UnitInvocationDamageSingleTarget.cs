/*
 * Defines a line-of-sight invocation that deals one magic hit to its chosen target. The hit is a
 * damage roll made for the caster plus a per-race bonus roll made for the target. The constructor
 * reads the damage expression, an optional single-race restriction and eleven bonus expressions
 * keyed race0 to race10. convertSQLDictionaryToGameDictionary builds that dictionary from columns
 * p1 to p13, and the editor export lists thirteen parameters in the same order. isValidTarget and
 * canBeTriggered both apply the race restriction, so the invocation is offered only when some
 * visible enemy could pass it.
 */
using System;
using ExtensionMethods;

public class UnitInvocationDamageSingleTarget : IUnitInvocation
{
    /// <summary>
    /// Zero, the enum default, means no restriction; any other value limits targets to that race.
    /// </summary>
    private WQRace m_targetsSingleRace;
    /// <summary>
    /// Dice expression rolled for the caster, forming the base of the hit.
    /// </summary>
    private string m_damageString;
    /// <summary>
    /// One dice expression per race value, indexed by the target's race cast to int, so race values
    /// must lie from 0 to 10.
    /// </summary>
    private string[] m_racialBonus = new string[11];

    public UnitInvocationDamageSingleTarget(NSMutableDictionary dictionary)
        : base(dictionary)
    {
        m_targetsSingleRace = (WQRace)dictionary.objectForKey("targetrace").intValue();
        m_damageString = (string)dictionary.objectForKey("damage");

        // Slot x is filled from the key race x, for x from 0 to 10.
        for (int x = 0; x < 11; ++x)
        {
            m_racialBonus[x] = (string)dictionary.objectForKey(NSString.stringWithFormat("race%i", x));
        }

        // Line-of-sight targeting: performMechanic works only on the single unit returned by
        // getTarget.
        setTargettingType(eTargettingType.eTargettingLos);
    }
    /// <summary>
    /// Binds the name from getNameStatic to create, the editor export and the SQL conversion below.
    /// </summary>
    static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

    /// <summary>
    /// Builds thirteen editor entries under keys "0" to "12": six shared effect and damage fields,
    /// six named race bonuses, and the numeric single-race filter last.
    /// </summary>
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary export = new NSMutableDictionary();

        export.setObjectforKey(getNameStatic(), "name");

        // index doubles as each entry's key and pindex and must be incremented after every block.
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
            i.setObjectforKey("Audio", "name");
            i.setObjectforKey(string.Empty, "tooltip");
            i.setObjectforKey(NSNumber.numberWithInt((int)eIUnitTalentExportType.eString), "type");
            i.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
            i.setObjectforKey(string.Empty, "sql");
            required.setObjectforKey(i, NSNumber.numberWithInt(index).stringValue());
            ++index;
        }
        {
            NSMutableDictionary i = new NSMutableDictionary();
            i.setObjectforKey("Cast effect", "name");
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
        {
            NSMutableDictionary i = new NSMutableDictionary();
            i.setObjectforKey("Damage", "name");
            i.setObjectforKey(string.Empty, "tooltip");
            i.setObjectforKey(NSNumber.numberWithInt((int)eIUnitTalentExportType.eString), "type");
            i.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
            i.setObjectforKey(string.Empty, "sql");
            required.setObjectforKey(i, NSNumber.numberWithInt(index).stringValue());
            ++index;
        }
        {
            NSMutableDictionary i = new NSMutableDictionary();
            i.setObjectforKey("Orc bonus", "name");
            i.setObjectforKey(string.Empty, "tooltip");
            i.setObjectforKey(NSNumber.numberWithInt((int)eIUnitTalentExportType.eString), "type");
            i.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
            i.setObjectforKey(string.Empty, "sql");
            required.setObjectforKey(i, NSNumber.numberWithInt(index).stringValue());
            ++index;
        }
        {
            NSMutableDictionary i = new NSMutableDictionary();
            i.setObjectforKey("Goblin bonus", "name");
            i.setObjectforKey(string.Empty, "tooltip");
            i.setObjectforKey(NSNumber.numberWithInt((int)eIUnitTalentExportType.eString), "type");
            i.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
            i.setObjectforKey(string.Empty, "sql");
            required.setObjectforKey(i, NSNumber.numberWithInt(index).stringValue());
            ++index;
        }
        {
            NSMutableDictionary i = new NSMutableDictionary();
            i.setObjectforKey("Critter bonus", "name");
            i.setObjectforKey(string.Empty, "tooltip");
            i.setObjectforKey(NSNumber.numberWithInt((int)eIUnitTalentExportType.eString), "type");
            i.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
            i.setObjectforKey(string.Empty, "sql");
            required.setObjectforKey(i, NSNumber.numberWithInt(index).stringValue());
            ++index;
        }
        {
            NSMutableDictionary i = new NSMutableDictionary();
            i.setObjectforKey("Skaven bonus", "name");
            i.setObjectforKey(string.Empty, "tooltip");
            i.setObjectforKey(NSNumber.numberWithInt((int)eIUnitTalentExportType.eString), "type");
            i.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
            i.setObjectforKey(string.Empty, "sql");
            required.setObjectforKey(i, NSNumber.numberWithInt(index).stringValue());
            ++index;
        }
        {
            NSMutableDictionary i = new NSMutableDictionary();
            i.setObjectforKey("Ogre bonus", "name");
            i.setObjectforKey(string.Empty, "tooltip");
            i.setObjectforKey(NSNumber.numberWithInt((int)eIUnitTalentExportType.eString), "type");
            i.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
            i.setObjectforKey(string.Empty, "sql");
            required.setObjectforKey(i, NSNumber.numberWithInt(index).stringValue());
            ++index;
        }
        {
            NSMutableDictionary i = new NSMutableDictionary();
            i.setObjectforKey("Undead bonus", "name");
            i.setObjectforKey(string.Empty, "tooltip");
            i.setObjectforKey(NSNumber.numberWithInt((int)eIUnitTalentExportType.eString), "type");
            i.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
            i.setObjectforKey(string.Empty, "sql");
            required.setObjectforKey(i, NSNumber.numberWithInt(index).stringValue());
            ++index;
        }
        {
            NSMutableDictionary i = new NSMutableDictionary();
            i.setObjectforKey("Targets Single RaceID", "name");
            i.setObjectforKey("race ID", "tooltip");
            // The only numeric entry; its value reaches m_targetsSingleRace through the targetrace
            // key, where 0 disables the filter.
            i.setObjectforKey(NSNumber.numberWithInt((int)eIUnitTalentExportType.eNumber), "type");
            i.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
            i.setObjectforKey(string.Empty, "sql");
            required.setObjectforKey(i, NSNumber.numberWithInt(index).stringValue());
            ++index;
        }

        export.setObjectforKey(required, "required");

        return export;
    }

    /// <summary>
    /// Copies id and the typeIdentifier column first. Columns p1 to p6 go to animation, audio,
    /// effect, targeteffect, selectedtargeteffect and damage, p7 to p12 go to race5 through race10,
    /// and p13 goes to targetrace. Keys race0 to race4 are never written here, so the constructor's
    /// lookups for them find nothing from this conversion. Absent columns leave their keys unset.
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
        if (param2 != null) required.setObjectforKey(param2, "audio");
        ++index;
        NSObject param3 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (param3 != null) required.setObjectforKey(param3, "effect");
        ++index;
        NSObject param4 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (param4 != null) required.setObjectforKey(param4, "targeteffect");
        ++index;
        NSObject param5 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (param5 != null) required.setObjectforKey(param5, "selectedtargeteffect");
        ++index;
        NSObject param6 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (param6 != null) required.setObjectforKey(param6, "damage");
        ++index;
        NSObject param7 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        // The six bonus columns land on race5 to race10, so p7 feeds m_racialBonus[5] and p12
        // feeds m_racialBonus[10].
        if (param7 != null) required.setObjectforKey(param7, "race5");
        ++index;
        NSObject param8 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (param8 != null) required.setObjectforKey(param8, "race6");
        ++index;
        NSObject param9 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (param9 != null) required.setObjectforKey(param9, "race7");
        ++index;
        NSObject param10 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (param10 != null) required.setObjectforKey(param10, "race8");
        ++index;
        NSObject param11 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (param11 != null) required.setObjectforKey(param11, "race9");
        ++index;
        NSObject param12 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (param12 != null) required.setObjectforKey(param12, "race10");
        ++index;
        
        // The race filter is the last column, p13, matching the last editor entry.
        NSObject param13 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if (param13 != null) required.setObjectforKey(param13, "targetrace");
        ++index;

        return required;
    }

    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitInvocationDamageSingleTarget(dict);
    }


    public  static string getNameStatic()
    {
        return "inv_damage_single_target";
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
    /// Deals no damage when there is no target, when the target's owner has no AI controller, or
    /// when the target has no get-hit talent, yet still calls base.performMechanic. Otherwise one
    /// magic attack is registered for the caster's damage roll plus the target's racial bonus roll.
    /// For example, a caster roll of 6 and a bonus roll of 2 give one attack of 8.
    /// </summary>
    override public void performMechanic()
    {
        if (getTarget() == null) { base.performMechanic(); return; } // null target pass-thru
        // Only targets whose owner has an AI controller take damage.
        if (getTarget().getOwner().getAIController() == null) { base.performMechanic(); return; }
        
        UnitTalentGetHit gh = (UnitTalentGetHit)getTarget().getGetHitTalent();
        if (gh == null) { base.performMechanic(); return; }
        int damage = DiceMaths.it().getResultFromStringForUnit(getOwner(), m_damageString, DiceRollMode.eDiceRollResult);
        // The target, not the caster, is passed to this roll, and the array index is the target's
        // race value, which must be within 0 to 10.
        int racial = DiceMaths.it().getResultFromStringForUnit(getTarget(), m_racialBonus[(int)getTarget().getRace()], DiceRollMode.eDiceRollResult);
        CombatResult result = CombatManager.it().registerMagicAttack(this, gh, damage+racial);
        CombatManager.it().applyAttack(ref result);

        base.performMechanic();
    }

    /// <summary>
    /// Applies the race test only after the enemy test, so a filter value of 0 leaves every enemy
    /// valid.
    /// </summary>
    override protected bool isValidTarget(Unit target)
    {
        //Has to be enemies to ignore friends
        if (!GlobalMembersBoardColourAsset.areEnemies(target.getPlayerType() , getOwner().getPlayerType()))
            return false;

		//Skip if there is a race restriction and the target does not match it
        if (m_targetsSingleRace != default(WQRace))
        {
            return target.getRace() == m_targetsSingleRace;
        }

        return true;
    }


    /// <summary>
    /// Returns false when the base check fails. Otherwise it collects the owner's visible enemies.
    /// With a nonzero race filter, it needs at least one enemy of that race; with the filter at 0,
    /// it needs the list to be non-empty.
    /// </summary>
    public override bool canBeTriggered()
    {
        if (!base.canBeTriggered()) return false;
        UnitList inSightUnitList = new UnitList();
        getOwner().getListOfVisibleEnemies(inSightUnitList, true);

        if (m_targetsSingleRace != default(WQRace))
        {            
            foreach (Unit unit in inSightUnitList)
            {
                if (unit.getRace() == m_targetsSingleRace) return true;
            }
            return false;
        }

        return (inSightUnitList.empty() == false);
    }
};
