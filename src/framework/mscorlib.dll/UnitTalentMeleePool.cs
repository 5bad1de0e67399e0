/*
 * Rolls a pool of up to six melee attacks from the owning unit's other talents, at most once per
 * enemy turn, and then hands them out one at a time. Entering the enemy turn state sets
 * m_attacksToPerform to -1, and that is the only state in which rollForMechanic returns true.
 * performMechanic then fills m_attackList through repeated selection rolls. canBeTriggered reports
 * whether the last queued attack can fire, and performAttack runs it and lowers the count, so the
 * queue is used up from its end. The six attack ids and the selection roll come from SQL columns
 * p2 to p8 through the converter.
 */
using System;
using System.Xml.Serialization;

public class UnitTalentMeleePool : IUnitTalent
{
    /// <summary>
    /// Pool size: sets the length of both arrays and the number of attack id slots, s1 to s6, that
    /// the constructor reads.
    /// </summary>
    private enum ePoolAttack
    {
        eMaxAttacksInPool = 6
    }
    public UnitTalentMeleePool(NSMutableDictionary dict) : base(dict)
    {
        // Upper bound on the number of selection rolls in performMechanic; the queue also stops
        // growing once it holds six entries.
        m_maxAttacks = dict.objectForKey("maxattacks").intValue();
        m_selectionRoll = (string)dict.objectForKey("selection");
        // -1 means the pool has not been rolled since the last enemy turn began; 0 or more is the
        // number of queued attacks left.
        m_attacksToPerform = -1;
        for (int i = 0; i < (int)ePoolAttack.eMaxAttacksInPool; ++i)
        {
            // Keys s1 to s6 map to array indexes 0 to 5. An id of 0 or less marks an empty slot,
            // which selection skips.
            m_attackIDs[i] = dict.objectForKey(NSString.stringWithFormat("s%i", i + 1)).intValue();
            m_attackList[i] = null;
        }
    }

    #region class_construction
    /// <summary>
    /// Hands the name, factory, editor export and SQL converter to IUnitTalentRegistrar during
    /// static initialization.
    /// </summary>
    private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), UnitTalentMeleePool.create, getEditorExportDictionary, UnitTalentMeleePool.convertSQLDictionaryToGameDictionary);
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary dict = new NSMutableDictionary();
        dict.setObjectforKey(getNameStatic(), "name");
        // Eight required fields get pindex 0 to 7, in the same order in which the converter reads
        // p1 to p8: max attacks, attack ids 1 to 6, then the selection roll.
        int paramIndex = 0;

        // gather required dict
        NSMutableDictionary required = new NSMutableDictionary();
        {
            // specific requirements
            {
                NSMutableDictionary temp = new NSMutableDictionary();
                temp.setObjectforKey("Max attacks", "name");
                temp.setObjectforKey("", "tooltip");
                temp.setObjectforKey(NSNumber.numberWithInt((int)EditorFieldType.NaturalNumber), "type");
                temp.setObjectforKey(NSNumber.numberWithInt(paramIndex), "pindex");
                temp.setObjectforKey("", "sql");
                required.setObjectforKey(temp, NSNumber.numberWithInt(paramIndex).stringValue());
                paramIndex++;
            }
            {
                NSMutableDictionary temp = new NSMutableDictionary();
                temp.setObjectforKey("Attack 1 id", "name");
                temp.setObjectforKey("", "tooltip");
                temp.setObjectforKey(NSNumber.numberWithInt((int)EditorFieldType.NaturalNumber), "type");
                temp.setObjectforKey(NSNumber.numberWithInt(paramIndex), "pindex");
                temp.setObjectforKey("", "sql");
                required.setObjectforKey(temp, NSNumber.numberWithInt(paramIndex).stringValue());
                paramIndex++;
            }
            {
                NSMutableDictionary temp = new NSMutableDictionary();
                temp.setObjectforKey("Attack 2 id", "name");
                temp.setObjectforKey("", "tooltip");
                temp.setObjectforKey(NSNumber.numberWithInt((int)EditorFieldType.NaturalNumber), "type");
                temp.setObjectforKey(NSNumber.numberWithInt(paramIndex), "pindex");
                temp.setObjectforKey("", "sql");
                required.setObjectforKey(temp, NSNumber.numberWithInt(paramIndex).stringValue());
                paramIndex++;
            }
            {
                NSMutableDictionary temp = new NSMutableDictionary();
                temp.setObjectforKey("Attack 3 id", "name");
                temp.setObjectforKey("", "tooltip");
                temp.setObjectforKey(NSNumber.numberWithInt((int)EditorFieldType.NaturalNumber), "type");
                temp.setObjectforKey(NSNumber.numberWithInt(paramIndex), "pindex");
                temp.setObjectforKey("", "sql");
                required.setObjectforKey(temp, NSNumber.numberWithInt(paramIndex).stringValue());
                paramIndex++;
            }
            {
                NSMutableDictionary temp = new NSMutableDictionary();
                temp.setObjectforKey("Attack 4 id", "name");
                temp.setObjectforKey("", "tooltip");
                temp.setObjectforKey(NSNumber.numberWithInt((int)EditorFieldType.NaturalNumber), "type");
                temp.setObjectforKey(NSNumber.numberWithInt(paramIndex), "pindex");
                temp.setObjectforKey("", "sql");
                required.setObjectforKey(temp, NSNumber.numberWithInt(paramIndex).stringValue());
                paramIndex++;
            }
            {
                NSMutableDictionary temp = new NSMutableDictionary();
                temp.setObjectforKey("Attack 5 id", "name");
                temp.setObjectforKey("", "tooltip");
                temp.setObjectforKey(NSNumber.numberWithInt((int)EditorFieldType.NaturalNumber), "type");
                temp.setObjectforKey(NSNumber.numberWithInt(paramIndex), "pindex");
                temp.setObjectforKey("", "sql");
                required.setObjectforKey(temp, NSNumber.numberWithInt(paramIndex).stringValue());
                paramIndex++;
            }
            {
                NSMutableDictionary temp = new NSMutableDictionary();
                temp.setObjectforKey("Attack 6 id", "name");
                temp.setObjectforKey("", "tooltip");
                temp.setObjectforKey(NSNumber.numberWithInt((int)EditorFieldType.NaturalNumber), "type");
                temp.setObjectforKey(NSNumber.numberWithInt(paramIndex), "pindex");
                temp.setObjectforKey("", "sql");
                required.setObjectforKey(temp, NSNumber.numberWithInt(paramIndex).stringValue());
                paramIndex++;
            }
            {
                NSMutableDictionary temp = new NSMutableDictionary();
                temp.setObjectforKey("Selection roll", "name");
                temp.setObjectforKey("", "tooltip");
                temp.setObjectforKey(NSNumber.numberWithInt((int)EditorFieldType.RealDiceMaths), "type");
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
        // Missing columns are simply left out of the game dictionary, with no default value put in
        // their place.
        NSObject temp2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", nextIndex));
        if(temp2 != null)
        {
            dict.setObjectforKey(temp2, "maxattacks");
        }
        nextIndex++;

        temp2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", nextIndex));
        if(temp2 != null)
        {
            dict.setObjectforKey(temp2, "s1");
        }
        nextIndex++;

        temp2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", nextIndex));
        if(temp2 != null)
        {
            dict.setObjectforKey(temp2, "s2");
        }
        nextIndex++;

        temp2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", nextIndex));
        if(temp2 != null)
        {
            dict.setObjectforKey(temp2, "s3");
        }
        nextIndex++;

        temp2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", nextIndex));
        if(temp2 != null)
        {
            dict.setObjectforKey(temp2, "s4");
        }
        nextIndex++;

        temp2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", nextIndex));
        if(temp2 != null)
        {
            dict.setObjectforKey(temp2, "s5");
        }
        nextIndex++;

        temp2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", nextIndex));
        if(temp2 != null)
        {
            dict.setObjectforKey(temp2, "s6");
        }
        nextIndex++;

        temp2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", nextIndex));
        if(temp2 != null)
        {
            dict.setObjectforKey(temp2, "selection");
        }
        nextIndex++;

        return dict;
    }
    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitTalentMeleePool(dict);
    }
    public static string getNameStatic()
    {
        return "melee_pool";
    }
    public override string getNameIUnitTalent()
    {
        return UnitTalentMeleePool.getNameStatic();
    }
    public override bool respondsToIUnitTalent(string typeName)
    {
        // The talent's own name matches; other names go to the base check.
        if (typeName.Equals(UnitTalentMeleePool.getNameStatic()))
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

    // select attack
    private string m_selectionRoll;
    private int m_maxAttacks;
    private int m_attacksToPerform;
    /// <summary>
    /// Talent id for each slot, indexed by the selection roll minus one.
    /// </summary>
    private int[] m_attackIDs = new int[(int)ePoolAttack.eMaxAttacksInPool];
    /// <summary>
    /// Queued attack talents; only indexes below m_attacksToPerform are read.
    /// </summary>
    private IUnitTalent[] m_attackList = new IUnitTalent[(int)ePoolAttack.eMaxAttacksInPool];

    public override void onDungeonStateChangedTo(string stateName)
    {
        // Resetting to -1 at the start of each enemy turn re-arms rollForMechanic, so the pool is
        // rolled at most once per enemy turn.
        if (stateName == DungeonStateEnemyTurn.getNameStatic())
        {
            m_attacksToPerform = -1;
        }
    }
    public override bool canBeTriggered()
    {
        // Nothing is queued, or the pool has not been rolled yet (-1).
        if (m_attacksToPerform <= 0)
        {
            return false;
        }
        // Checks the last queued attack because performAttack takes attacks from the end of the
        // list.
        IUnitTalent nextAttack = (IUnitTalent)m_attackList[m_attacksToPerform - 1];
        return nextAttack.canBeTriggered();
    }
    public override bool rollForMechanic()
    {
        // True only before this turn's pool is rolled and while the owner is standing and alive.
        // Once performMechanic sets the count to 0 or more, this stays false until the next enemy
        // turn.
        if (m_attacksToPerform == -1 && getOwner().isStanding() && getOwner().isAlive())
        {
            return true;
        }
        return false;
    }
    public override void performMechanic()
    {
        // From here on the count is at least 0, which blocks rollForMechanic for the rest of the
        // turn even when no attack gets queued.
        m_attacksToPerform = 0;
        // At most m_maxAttacks rolls are made, and rolling stops early once all six queue slots
        // are filled. A roll that picks an empty or untriggerable slot still uses up one of the
        // m_maxAttacks tries.
        for (int i = 0; i < m_maxAttacks && m_attacksToPerform < m_attackList.Length; ++i)
        {
            int diceRoll = DiceMaths.it().getResultFromString(m_selectionRoll, DiceRollMode.eDiceRollResult);
            // The selection roll must give a value from 1 to 6 to index the six slots. Example:
            // with max attacks 3, rolls of 2, 5 and 2, s2 = 14 and s5 = 0, the first roll queues
            // talent 14, the second hits an empty slot and the third queues talent 14 again,
            // leaving two attacks. Duplicates are allowed.
            int nextAttackIndex = diceRoll - 1;
            int nextAttackCardID = m_attackIDs[nextAttackIndex];
            if (nextAttackCardID > 0)
            {
                // The id is looked up among the owner's own talents, so the pooled attacks must be
                // talents the owner already has.
                IUnitTalent nextAttack = getOwner().getTalentWithID(nextAttackCardID);
                if (nextAttack != null && nextAttack.canBeTriggered())
                {
                    m_attackList[m_attacksToPerform] = nextAttack;
                    m_attacksToPerform++;
                }
                else
                {
                    // card can not be used
                    continue;
                }
            }
        }
    }
    public void performAttack()
    {
        // Requires m_attacksToPerform to be at least 1, which canBeTriggered checks; the queued
        // attack's own performMechanic does the work. In the example above, this runs index 1
        // first and then index 0.
        IUnitTalent nextAttack = (IUnitTalent)m_attackList[m_attacksToPerform - 1];
        nextAttack.performMechanic();
        m_attacksToPerform--;
    }
}
