/*
 * Defines an invocation that damages every living, placed unit in each unit group whose first unit
 * is AI-controlled and of one configured race. The editor export describes seven parameters.
 * convertSQLDictionaryToGameDictionary turns database columns p1 to p7 into the named keys that
 * create passes to the constructor. canBeTriggered and performMechanic scan the dungeon's unit
 * groups with the same first-unit test, so the invocation is offered only when performMechanic
 * would find at least one matching group.
 */
using System;
using ExtensionMethods;

public class UnitInvocationDamageSingleRace : IUnitInvocation
{
    /// <summary>
    /// Race compared against the first unit of each group, read from the targetrace key as an
    /// integer and cast to the enum.
    /// </summary>
    private WQRace m_targetRace;
    /// <summary>
    /// Dice expression rolled for the owner to get the damage dealt to one matching group.
    /// </summary>
    private string m_damageString;

    public UnitInvocationDamageSingleRace(NSMutableDictionary dictionary)
        : base(dictionary)
    {
        m_targetRace = (WQRace)dictionary.objectForKey("targetrace").intValue();
        m_damageString = (string)dictionary.objectForKey("damage");

        // Self targeting fits because performMechanic never reads a chosen target and walks all
        // unit groups itself.
        setTargettingType(eTargettingType.eTargettingSelf);
    }
    /// <summary>
    /// Binds the name from getNameStatic to create, the editor export and the SQL conversion below.
    /// </summary>
    static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

    /// <summary>
    /// Builds the editor description: a name plus a required dictionary whose keys "0" to "6" each
    /// hold one parameter with a name, a tooltip, a value type, a pindex equal to its key and an
    /// empty sql field.
    /// </summary>
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary export = new NSMutableDictionary();

        export.setObjectforKey(getNameStatic(), "name");

        // index is both the string key in required and the pindex, so each block must increment it
        // after adding its entry to keep the two in step.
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
            i.setObjectforKey("Target RaceID", "name");
            i.setObjectforKey("race ID", "tooltip");
            // The only numeric parameter here; every other one is exported as a string.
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
    /// Maps a database row to the game dictionary. id is copied as id, and the column named by
    /// typeIdentifier is copied as type. Columns p1 to p7 then become animation, audio, effect,
    /// targeteffect, selectedtargeteffect, damage and targetrace, in the same order as the editor
    /// entries. A missing column leaves its key unset rather than storing null.
    /// </summary>
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        NSMutableDictionary required = new NSMutableDictionary();

        object id = sql.objectForKey("id");
        if (id != null) required.setObjectforKey(id, "id");

        object type = sql.objectForKey(typeIdentifier);
        if (type != null) required.setObjectforKey(type, "type");

        // Column numbering starts at 1, while the editor entries start at pindex 0.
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
        if (param7 != null) required.setObjectforKey(param7, "targetrace");
        ++index;

        return required;
    }

    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitInvocationDamageSingleRace(dict);
    }


    public static string getNameStatic()
    {
        return "inv_damage_single_race";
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
    /// For each group, only unit 0 decides whether the group is hit: it must be AI-controlled and
    /// of m_targetRace. Damage is rolled once per matching group, so every unit in that group takes
    /// the same amount, while separate groups roll separately. Units that are dead, not placed or
    /// lacking a get-hit talent are skipped. With no owner nothing is damaged, and
    /// base.performMechanic runs in every case.
    /// </summary>
    override public void performMechanic()
    {
        if (getOwner() != null)
        {
            int nGroups = Dungeon.it().getUnitGroupCount();
            for (int cGroup = 0; cGroup < nGroups; ++cGroup)
            {
                UnitGroup group = Dungeon.it().getUnitGroup(cGroup);
                // Null or empty groups are skipped before getUnit(0) is called on them.
                if (group == null || group.getUnitCount() < 1) continue;
                Unit unit = group.getUnit(0);
                bool isAI = unit.getPlayerType() == ePlayerType.ePlayerAI;
                bool isTargetRace = unit.getRace() == m_targetRace;
                if (isAI && isTargetRace)
                {
                    // The owner, not the victim, is passed to the roll, and the result is reused
                    // for each unit in this group.
                    int damage = DiceMaths.it().getResultFromStringForUnit(getOwner(), m_damageString, DiceRollMode.eDiceRollResult);
                    for (int cUnit = 0; cUnit < group.getUnitCount(); ++cUnit)
                    {
                        Unit unitInGroup = group.getUnit(cUnit);
                        if (!unitInGroup.isAlive() || !unitInGroup.isPlaced()) continue;
                        UnitTalentGetHit gh = (UnitTalentGetHit)unitInGroup.getGetHitTalent();
                        if (gh == null) continue;
                        // Each hit is registered and then applied at once, one unit at a time.
                        CombatResult result = CombatManager.it().registerMagicAttack(this, gh, damage);
                        CombatManager.it().applyAttack(ref result);
                    }
                }
            }
        }

        base.performMechanic();
    }

    /// <summary>
    /// Accepts any unit that is alive and placed, with no test of side or race.
    /// </summary>
    override protected bool isValidTarget(Unit target)
    {
        if (!target.isAlive() || !target.isPlaced()) return false;
        return true;
    }


    /// <summary>
    /// Returns false when the base check fails. Otherwise it returns true at the first group whose
    /// unit 0 is AI-controlled and of m_targetRace, and false if no group matches. It does not
    /// check whether any unit in that group is alive, placed or able to be hit.
    /// </summary>
    public override bool canBeTriggered()
    {
        if (!base.canBeTriggered()) return false;

        int nGroups = Dungeon.it().getUnitGroupCount();
        for (int cGroup = 0; cGroup < nGroups; ++cGroup)
        {
            UnitGroup group = Dungeon.it().getUnitGroup(cGroup);
            if (group == null || group.getUnitCount() < 1) continue;
            Unit unit = group.getUnit(0);
            bool isAI = unit.getPlayerType() == ePlayerType.ePlayerAI;
            bool isTargetRace = unit.getRace() == m_targetRace;
            if (isAI && isTargetRace) return true;
        }

        return false;
    }
};
