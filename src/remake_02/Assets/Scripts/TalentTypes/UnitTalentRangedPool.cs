/*
 * Picks a random set of the owner's attack talents at most once per enemy turn, then fires them
 * one at a time. IDs s1–s6 form a table indexed by the selection dice roll. performMechanic rolls
 * m_maxAttacks times and keeps each pick that lands on a positive ID whose talent the owner has
 * and can trigger. m_attacksToPerform is -1 until selection happens, then counts the kept attacks;
 * canBeTriggered and performAttack work from the end of m_attackList, so attacks fire in reverse
 * order of selection. Entering the enemy-turn state resets the counter to -1, so rollForMechanic
 * allows a fresh selection.
 */
using System;

public class UnitTalentRangedPool : IUnitTalent
{
    /// <summary>
    /// Pool size of six sets both array lengths. m_maxAttacks must stay at or below six, since each
    /// kept attack takes one slot of m_attackList, and the selection roll must give 1 to 6 to index
    /// m_attackIDs.
    /// </summary>
    enum eMaxAttacksInPool
    {
        eMaxAttacksInPool = 6,
    }

    /// <summary>
    /// Dice expression for picking a slot; the rolled result minus one is the index into
    /// m_attackIDs.
    /// </summary>
    private string m_selectionRoll;
    /// <summary>
    /// Number of selection rolls made per turn; repeated slots and skipped slots mean fewer attacks
    /// may be kept.
    /// </summary>
    private int m_maxAttacks;
    /// <summary>
    /// -1 means not yet selected this enemy turn; 0 or more is the number of attacks still to fire.
    /// </summary>
    private int m_attacksToPerform;

    /// <summary>
    /// Talent IDs by slot; 0 or less marks an empty slot.
    /// </summary>
    int[] m_attackIDs = new int[(int)eMaxAttacksInPool.eMaxAttacksInPool];
    /// <summary>
    /// Stack of talents resolved for this turn; only indices below m_attacksToPerform are
    /// meaningful.
    /// </summary>
    IUnitTalent[] m_attackList = new IUnitTalent[(int)eMaxAttacksInPool.eMaxAttacksInPool];

    public UnitTalentRangedPool(NSMutableDictionary dict)
        : base(dict)
    {
        m_maxAttacks = dict.objectForKey("maxattacks").intValue();
        m_selectionRoll = (string)dict.objectForKey("selection");
        m_attacksToPerform = -1;

        // Slot i loads from key s(i+1), so s1 fills index 0.
        for(int i = 0; i < (int)eMaxAttacksInPool.eMaxAttacksInPool; ++i)
        {
            m_attackIDs[i] = dict.objectForKey(NSString.stringWithFormat("s%i", i+1)).intValue();
            m_attackList[i] = null;
        }
    }
    
    static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

    /// <summary>
    /// Eight required prompts, indices "0" to "7": max attacks, the six slot IDs, then the
    /// selection roll. They match the p1–p8 order in convertSQLDictionaryToGameDictionary. The
    /// optional dictionary is left empty.
    /// </summary>
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary dict = new NSMutableDictionary();
        dict.setObjectforKey(getNameStatic(), "name");

        int requiredIndex = 0;

        NSMutableDictionary requiredDict = new NSMutableDictionary();{
            NSMutableDictionary subdict = new NSMutableDictionary();
            subdict.setObjectforKey("Max attacks", "name");
            subdict.setObjectforKey(string.Empty, "tooltip");
            subdict.setObjectforKey(NSNumber.numberWithInt((int)eUnitTalentPromptType.eUnitTalentPromptIntegerField), "type");
            subdict.setObjectforKey(NSNumber.numberWithInt(requiredIndex), "pindex");
            subdict.setObjectforKey(string.Empty, "sql");

            requiredDict.setObjectforKey(subdict, NSNumber.numberWithInt(requiredIndex).stringValue());
        }requiredIndex++;
        
        {
            NSMutableDictionary subdict = new NSMutableDictionary();
            subdict.setObjectforKey("Attack 1 id", "name");
            subdict.setObjectforKey(string.Empty, "tooltip");
            subdict.setObjectforKey(NSNumber.numberWithInt((int)eUnitTalentPromptType.eUnitTalentPromptIntegerField), "type");
            subdict.setObjectforKey(NSNumber.numberWithInt(requiredIndex), "pindex");
            subdict.setObjectforKey(string.Empty, "sql");

            requiredDict.setObjectforKey(subdict, NSNumber.numberWithInt(requiredIndex).stringValue());
        }requiredIndex++;

        {
            NSMutableDictionary subdict = new NSMutableDictionary();
            subdict.setObjectforKey("Attack 2 id", "name");
            subdict.setObjectforKey(string.Empty, "tooltip");
            subdict.setObjectforKey(NSNumber.numberWithInt((int)eUnitTalentPromptType.eUnitTalentPromptIntegerField), "type");
            subdict.setObjectforKey(NSNumber.numberWithInt(requiredIndex), "pindex");
            subdict.setObjectforKey(string.Empty, "sql");

            requiredDict.setObjectforKey(subdict, NSNumber.numberWithInt(requiredIndex).stringValue());
        }requiredIndex++;

        {
            NSMutableDictionary subdict = new NSMutableDictionary();
            subdict.setObjectforKey("Attack 3 id", "name");
            subdict.setObjectforKey(string.Empty, "tooltip");
            subdict.setObjectforKey(NSNumber.numberWithInt((int)eUnitTalentPromptType.eUnitTalentPromptIntegerField), "type");
            subdict.setObjectforKey(NSNumber.numberWithInt(requiredIndex), "pindex");
            subdict.setObjectforKey(string.Empty, "sql");

            requiredDict.setObjectforKey(subdict, NSNumber.numberWithInt(requiredIndex).stringValue());
        }requiredIndex++;
        
        {
            NSMutableDictionary subdict = new NSMutableDictionary();
            subdict.setObjectforKey("Attack 4 id", "name");
            subdict.setObjectforKey(string.Empty, "tooltip");
            subdict.setObjectforKey(NSNumber.numberWithInt((int)eUnitTalentPromptType.eUnitTalentPromptIntegerField), "type");
            subdict.setObjectforKey(NSNumber.numberWithInt(requiredIndex), "pindex");
            subdict.setObjectforKey(string.Empty, "sql");

            requiredDict.setObjectforKey(subdict, NSNumber.numberWithInt(requiredIndex).stringValue());
        }requiredIndex++;
    
        {
            NSMutableDictionary subdict = new NSMutableDictionary();
            subdict.setObjectforKey("Attack 5 id", "name");
            subdict.setObjectforKey(string.Empty, "tooltip");
            subdict.setObjectforKey(NSNumber.numberWithInt((int)eUnitTalentPromptType.eUnitTalentPromptIntegerField), "type");
            subdict.setObjectforKey(NSNumber.numberWithInt(requiredIndex), "pindex");
            subdict.setObjectforKey(string.Empty, "sql");

            requiredDict.setObjectforKey(subdict, NSNumber.numberWithInt(requiredIndex).stringValue());
        }requiredIndex++;
                
        {
            NSMutableDictionary subdict = new NSMutableDictionary();
            subdict.setObjectforKey("Attack 6 id", "name");
            subdict.setObjectforKey(string.Empty, "tooltip");
            subdict.setObjectforKey(NSNumber.numberWithInt((int)eUnitTalentPromptType.eUnitTalentPromptIntegerField), "type");
            subdict.setObjectforKey(NSNumber.numberWithInt(requiredIndex), "pindex");
            subdict.setObjectforKey(string.Empty, "sql");

            requiredDict.setObjectforKey(subdict, NSNumber.numberWithInt(requiredIndex).stringValue());
        }requiredIndex++;
        {
            NSMutableDictionary subdict = new NSMutableDictionary();
            subdict.setObjectforKey("Selection roll", "name");
            subdict.setObjectforKey("default is 1D6", "tooltip");
            subdict.setObjectforKey(NSNumber.numberWithInt((int)eUnitTalentPromptType.eUnitTalentPromptComboBox), "type");
            subdict.setObjectforKey(NSNumber.numberWithInt(requiredIndex), "pindex");
            subdict.setObjectforKey(string.Empty, "sql");

            requiredDict.setObjectforKey(subdict, NSNumber.numberWithInt(requiredIndex).stringValue());
        }requiredIndex++;

        dict.setObjectforKey(requiredDict, "required");



        NSMutableDictionary optionalDict = new NSMutableDictionary();
        dict.setObjectforKey(optionalDict, "optional");

        return dict;
    }

    /// <summary>
    /// p1 gives max attacks, p2–p7 fill s1–s6 and p8 the selection string. Absent columns are left
    /// out, with no defaults.
    /// </summary>
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        NSMutableDictionary returnDict = new NSMutableDictionary();
        {
            object id = sql.objectForKey("id");
            if (id != null)
            {
                returnDict.setObjectforKey(id, "id");
            }
        }

        {
            object type = sql.objectForKey(typeIdentifier);
            if (type != null)
            {
                returnDict.setObjectforKey(type, "type");
            }
        }

        int parameterIndex = 1;
        {
            NSObject attacks = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", parameterIndex));
            if (attacks != null)
            {
                returnDict.setObjectforKey(attacks, "maxattacks");
            }
        }
        parameterIndex++;
        {
            NSObject attack = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", parameterIndex));
            if (attack != null)
            {
                returnDict.setObjectforKey(attack, "s1");
            }
        }
        parameterIndex++;
        {
            NSObject attack = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", parameterIndex));
            if (attack != null)
            {
                returnDict.setObjectforKey(attack, "s2");
            }
        }
        parameterIndex++;
        {
            NSObject attack = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", parameterIndex));
            if (attack != null)
            {
                returnDict.setObjectforKey(attack, "s3");
            }
        }
        parameterIndex++;
        {
            NSObject attack = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", parameterIndex));
            if (attack != null)
            {
                returnDict.setObjectforKey(attack, "s4");
            }
        }
        parameterIndex++;
        {
            NSObject attack = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", parameterIndex));
            if (attack != null)
            {
                returnDict.setObjectforKey(attack, "s5");
            }
        }
        parameterIndex++;
        {
            NSObject attack = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", parameterIndex));
            if (attack != null)
            {
                returnDict.setObjectforKey(attack, "s6");
            }
        }
        parameterIndex++;
        {
            NSObject attack = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", parameterIndex));
            if (attack != null)
            {
                returnDict.setObjectforKey(attack, "selection");
            }
        }
        parameterIndex++;
        return returnDict;
    }
    
    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitTalentRangedPool(dict);
    }

    public static new string getNameStatic()
    {
        return "ranged_pool";
    }

    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }
    public override bool respondsToIUnitTalent(string typeName)
    {
        if (typeName.Equals(getNameStatic()))
            return true;

        return IUnitTalentRespondsToIUnitTalent(typeName);
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    /// <summary>
    /// Only entering the enemy turn clears the selection, so the pool selects once per enemy turn.
    /// </summary>
    public override void onDungeonStateChangedTo(string stateName)
    {
        if (stateName != DungeonStateEnemyTurn.getNameStatic())
            return;

        m_attacksToPerform = -1;
    }
    
    /// <summary>
    /// True while attacks remain and the next one, the last kept, can itself trigger; false before
    /// selection and after all kept attacks have fired.
    /// </summary>
    public override bool canBeTriggered()
    {
        if (m_attacksToPerform <= 0)
            return false;

        IUnitTalent attackPattern = m_attackList[m_attacksToPerform-1];
        return attackPattern.canBeTriggered();
    }

    public override bool rollForMechanic()
    {
        // roll to decide yes or no  if we haven't already done so
        if (m_attacksToPerform != -1)
            return false;

        // Selection is refused once performMechanic has set the counter to 0 or more, and while
        // the owner is down or dead.
        if (getOwner().isStanding() == false)
            return false;

        if (getOwner().isAlive() == false)
            return false;

        //we need to roll to decide who to target
        return true;
    }

    /// <summary>
    /// For example, with selection 1D6, m_maxAttacks 2 and IDs [12, 0, …]: rolls of 1 and 2 give
    /// indices 0 and 1. Slot 0 keeps talent 12 if the owner has it and it can trigger, slot 1 is
    /// skipped, and m_attacksToPerform ends at 1.
    /// </summary>
    public override void performMechanic()
    {
        // Set before the loop, so even when nothing is kept, rollForMechanic refuses to select
        // again this turn.
        m_attacksToPerform = 0;

        for (int i = 0; i < m_maxAttacks; ++i)
        {
            int selectionRoll = DiceMaths.it().getResultFromString(m_selectionRoll, DiceRollMode.eDiceRollResult)-1;
            int attackID = m_attackIDs[selectionRoll];

            if (attackID <= 0)
                continue;

            IUnitTalent attackTalent = getOwner().getTalentWithID(attackID);
            if (attackTalent == null)
                continue;

            if (!attackTalent.canBeTriggered())
                continue;

            m_attackList[m_attacksToPerform] = attackTalent;
            m_attacksToPerform++;
        }
    }

    /// <summary>
    /// Fires the top of the stack, spends one of the owner's ranged attacks and pops. It expects
    /// canBeTriggered to have returned true, so that m_attacksToPerform is at least 1.
    /// </summary>
    public void performAttack()
    {
        IUnitTalent attackPattern = m_attackList[m_attacksToPerform-1];
        attackPattern.performMechanic();

        getOwner().setRangedAttacksRemaining(getOwner().getRangedAttacksRemaining()-1);
        m_attacksToPerform--;
    }
}
