using UnityEngine;
using System;
using ExtensionMethods;

/// <summary>
/// Handles the careful move special for walking away from an enemy
/// </summary>

public class UnitSkillCarefulMove : UnitSkillMoveST
{
    private int m_moveRestriction;
    private string m_damageEffectSelf;
    private string m_damageEffectOthers;
    private float m_effectRange;
    private bool m_hasSlipped;

    public UnitSkillCarefulMove(NSMutableDictionary dict)
        : base(dict)
    {
        // Reads the config keys written by convertSQLDictionaryToGameDictionary. move_restriction
        // is the number of steps per turn that may be taken without rolling.
        m_moveRestriction = dict.objectForKey("move_restriction").intValue();
        m_damageEffectSelf = (string)dict.objectForKey("damage_effect_self");
        m_damageEffectOthers = (string)dict.objectForKey("damage_effect_others");
        m_effectRange = dict.objectForKey("effect_range").floatValue();
        m_hasSlipped = false;
    }

    #region IUnitTalent

    /// <summary>
    /// Registrar object that creates this skill type.
    /// </summary>

    static private IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(
                                                                               getNameStatic(),
                                                                               new IUnitTalentCreationFunction(create),
                                                                               new EditorExportFunction(getEditorExportDictionary),
                                                                               new EditorImportFunction(convertSQLDictionaryToGameDictionary)
                                                                              );

    /// <summary>
    /// To support the EditorExport system, returns an NSDictionary describing the variables used by this object
    /// </summary>
    /// <returns>
    /// The editor export dictionary.
    /// </returns>

    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary result = new NSMutableDictionary();
        result.setObjectforKey(getNameStatic(), "name");

        // varID carries on from the required entries into the optional ones, so the optional
        // entries get pindex 2 and 3. These line up with columns p3 and p4 in
        // convertSQLDictionaryToGameDictionary.
        int varID = 0;
        NSMutableDictionary reqVars = new NSMutableDictionary();

        {
            NSMutableDictionary dictionary = new NSMutableDictionary();

            dictionary.setObjectforKey("Move Allowed without penalty", "name");
            dictionary.setObjectforKey("Number of moves that are allowed without a penalty", "tooltip");
            dictionary.setObjectforKey(new NSNumber((int)IUnitTalent.varType.kIntType), "type");
            dictionary.setObjectforKey(new NSNumber(varID), "pindex");
            dictionary.setObjectforKey("", "sql");

            reqVars.setObjectforKey(dictionary, new NSNumber(varID).stringValue());
            ++varID;
        }

        {
            NSMutableDictionary dictionary = new NSMutableDictionary();

            dictionary.setObjectforKey("Damage Effect on Self", "name");
            dictionary.setObjectforKey("Number of Wounds caused on self if failed (dice roll)", "tooltip");
            dictionary.setObjectforKey(new NSNumber((int)IUnitTalent.varType.kStringType), "type");
            dictionary.setObjectforKey(new NSNumber(varID), "pindex");
            dictionary.setObjectforKey("", "sql");

            reqVars.setObjectforKey(dictionary, new NSNumber(varID).stringValue());
            ++varID;
        }

        result.setObjectforKey(reqVars, "required");

        NSMutableDictionary optVars = new NSMutableDictionary();

        {
            NSMutableDictionary dictionary = new NSMutableDictionary();

            dictionary.setObjectforKey("Damage Effect on other", "name");
            dictionary.setObjectforKey("Number of Wounds caused on others if failed (dice roll)", "tooltip");
            dictionary.setObjectforKey(new NSNumber((int)IUnitTalent.varType.kStringType), "type");
            dictionary.setObjectforKey(new NSNumber(varID), "pindex");
            dictionary.setObjectforKey("", "sql");

            optVars.setObjectforKey(dictionary, new NSNumber(varID).stringValue());
            ++varID;
        }

        {
            NSMutableDictionary dictionary = new NSMutableDictionary();

            dictionary.setObjectforKey("Effect Range", "name");
            dictionary.setObjectforKey("the range of others affected if failed", "tooltip");
            dictionary.setObjectforKey(new NSNumber((int)IUnitTalent.varType.kFloatType), "type");
            dictionary.setObjectforKey(new NSNumber(varID), "pindex");
            dictionary.setObjectforKey("", "sql");

            optVars.setObjectforKey(dictionary, new NSNumber(varID).stringValue());
            ++varID;
        }

        result.setObjectforKey(optVars, "optional");

        return result;
    }

    /// <summary>
    /// Provides the conversion dictionary that converts SQL variable names into configuration dictionary names so the
    /// correct game object can be created
    /// </summary>
    /// <returns>
    /// The converted SQL dictionary.
    /// </returns>
    /// <param name='sql'>
    /// Sql.
    /// </param>

    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        NSMutableDictionary res = new NSMutableDictionary();

        if (sql.objectForKey("id") != null)
            res.setObjectforKey(sql.objectForKey("id"), "id");
        if (sql.objectForKey(typeIdentifier) != null)
            res.setObjectforKey(sql.objectForKey(typeIdentifier), "type");

        int iter_sql = 1;

        if (sql.objectForKey(NSString.stringWithFormat("p%i", iter_sql)) != null)
            res.setObjectforKey(sql.objectForKey(NSString.stringWithFormat("p%i", iter_sql)), "move_restriction");
        ++iter_sql;

        if (sql.objectForKey(NSString.stringWithFormat("p%i", iter_sql)) != null)
            res.setObjectforKey(sql.objectForKey(NSString.stringWithFormat("p%i", iter_sql)), "damage_effect_self");
        ++iter_sql;

        // An absent or empty-string value becomes 0. The two required columns above are copied
        // only when present and get no default.
        NSObject damageEffectOthers = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", iter_sql));
        if (damageEffectOthers == null || (typeof(string).IsInstanceOfType(damageEffectOthers.GetObject()) && damageEffectOthers.GetObject().Equals("")))
            damageEffectOthers = (NSObject)NSNumber.numberWithFloat(0f);
        res.setObjectforKey(damageEffectOthers, "damage_effect_others");
        ++iter_sql;

        NSObject effectRange = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", iter_sql));
        if (effectRange == null || (typeof(string).IsInstanceOfType(effectRange.GetObject()) && effectRange.GetObject().Equals("")))
            effectRange = (NSObject)NSNumber.numberWithFloat(0f);
        res.setObjectforKey(effectRange, "effect_range");
        ++iter_sql;

        return res;
    }

    /// <summary>
    /// Function called by the executable / factory responsible for creation of new objects of this type.
    /// </summary>
    /// <param name="dict">
    /// Configuration data.
    /// </param>
    /// <returns>
    /// An object of this type.
    /// </returns>

    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitSkillCarefulMove(dict);
    }

    /// <summary>
    /// Static function to gain access to the type's unique identifier.
    /// </summary>
    /// <returns>
    /// The name static.
    /// </returns>

    public static string getNameStatic()
    {
        return "careful_move";
    }

    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }

    /// <summary>
    /// callback executed on this object when a visitor-traversal of the unit's components search for components
    /// that support a given name.
    /// </summary>
    /// <returns>
    /// true if this class wants to be notified about one of its parents' events with the given string name
    /// </returns>
    /// <param name='typeName'>
    /// Type name.
    /// </param>

    override public bool respondsToIUnitTalent(string typeName)
    {
        if (typeName.Equals(getNameStatic()))
            return true;
        else
            return base.respondsToIUnitTalent(typeName);
    }

    /// <summary>
    /// Destructor.
    /// </summary>

    override public void Dispose()
    {
        base.Dispose();
    }

    #endregion


    /// <summary>
    /// UnitState function called after something was added to the stack and became the top-most item
    /// </summary>

    override public void onPush()
    {
        int movement = getOwner().getProperty(eCharacterProperty.eMovement);
        int stepsRemaining = getOwner().getStepsRemaining();
        int stepsTaken = movement - stepsRemaining;

        // check how many moves were made this turn
        // if within m_moveRestriction, allow the move
        int movesRestricted = Mathf.Max(m_moveRestriction - stepsTaken, 0);

        // otherwise, see if we're going to slip
        int totalSteps = m_pathToDestination.size();
        // Only path steps beyond the remaining free moves are rolled for. For example, with
        // move_restriction 2, movement 6 and 5 steps remaining, one step has been taken and one
        // free move is left. A 4-step path then gives 3 steps to roll for. The Max(...,0) guards
        // give zero rolls when the path fits within the free moves.
        int stepsPotentiallyAffected = Mathf.Max(totalSteps - movesRestricted, 0);
        int failureGate = 0;

        // The loop counts down, so the first roll made is for i equal to the number of affected
        // steps. The first failure stops the loop and records i, which means an early failure
        // records a larger gate.
        for (int i = stepsPotentiallyAffected; i > 0; --i)
        {
            bool failed = (DiceMaths.it().rollD6() == 1);

            if (failed)
            {
                // check for halfling or elf - roll again if one of these
                if (getOwner().getRace() == WQRace.eWQRaceHalfling || getOwner().getRace() == WQRace.eWQRaceElf)
                {
                    // Halflings and elves reroll a failed die, so for them a step fails only on
                    // two 1s in a row.
                    failed = (DiceMaths.it().rollD6() == 1);
                }
            }

            if (failed)
            {
                failureGate = i;
                break;
            }
        }

        // A failureGate of 0 means every roll passed and the path is left untouched.
        m_hasSlipped = failureGate > 0;

        if (m_hasSlipped)
        {
            // trim the path
            for (int i = 1; i < failureGate; ++i)
            {
                // Removes failureGate - 1 entries from the front of the path. For example, a
                // failureGate of 3 pops 2 entries, and a failureGate of 1 pops none but still
                // counts as a slip.
                m_pathToDestination.pop_front();
            }
        }

        // The path is trimmed and m_hasSlipped set before base.onPush() runs, so the base class
        // sees the shortened path.
        base.onPush();
    }

    /// <summary>
    /// update function called every timeunit the state is top-most item on the unit state stack
    /// </summary>
    /// <param name='timeStep'>
    /// the time elapsed since the action started
    /// </param>

    override public void update(float timeStep)
    {
        base.update(timeStep);

        // Slip damage applies once spline progress reaches the end of the trimmed path, after
        // base.update has advanced it.
        if (m_hasSlipped && m_splineProgress >= m_spline.getMaxTCatmullrom())
        {
            int damage = DiceMaths.it().getResultFromStringForUnit(getOwner(), m_damageEffectSelf, DiceRollMode.eDiceRollResult);
            UnitTalentGetHit getHitTalent = getOwner().getGetHitTalent();

            if (getHitTalent != null)
            {
                getHitTalent.takeDamage(damage, null, true);
            }

            // Splash damage needs a damage string and a range of at least 1. Conversion defaults
            // effect_range to 0, which leaves splash off when that column is empty.
            if (m_damageEffectOthers != null && m_effectRange >= 1)
            {
                // cycle over nearby units. Within effect range?
                for (int groupIter = 0, groupCount = Dungeon.it().getUnitGroupCount(); groupIter < groupCount; ++groupIter)
                {
                    UnitGroup group = Dungeon.it().getUnitGroup(groupIter);

                    if (group == null)
                    {
                        continue;
                    }

                    for (int unitIter = 0, unitCount = group.getUnitCount(); unitIter < unitCount; ++unitIter)
                    {
                        Unit unit = group.getUnit(unitIter);

                        // The mover itself, dead units and units outside m_effectRange are
                        // skipped.
                        if (unit == getOwner() || !unit.isAlive() || !isWithinRange(unit))
                        {
                            continue;
                        }

                        // Each nearby unit gets a fresh roll, evaluated with the owner as the
                        // reference unit rather than the victim.
                        damage = DiceMaths.it().getResultFromStringForUnit(getOwner(), m_damageEffectOthers, DiceRollMode.eDiceRollResult);
                        getHitTalent = unit.getGetHitTalent();

                        if (getHitTalent != null)
                        {
                            getHitTalent.takeDamage(damage, null, true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// onOwnerDeath this instance. A static event.
    /// </summary>
    override public void onOwnerDeath()
    {
        base.onOwnerDeath();
        EventManager.it().requestEventChain(84);
    }

    private bool isWithinRange(Unit unit)
    {
        Vector4 ownerPosition = getOwner().getPosition();
        Vector4 unitPosition = unit.getPosition();

        // The range test is inclusive: with a range of 2, a unit exactly 2 away is hit.
        if (VectorMathHelpers.Vector4Distance(ownerPosition, unitPosition) <= m_effectRange)
        {
            return true;
        }

        return false;
    }
}
