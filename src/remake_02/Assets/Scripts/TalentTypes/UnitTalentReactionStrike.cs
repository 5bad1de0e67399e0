/*
 * Gives the owner a bonus attack against an adjacent enemy that has a "firstattack" talent, set up
 * when the spawn-units event ends. Leaving that state queues a talent roll with the choreographer,
 * which waits until idle. rollForMechanic picks a random eligible neighbour into m_target and
 * turns the owner to face it. performMechanic then hands that target to the owner's attack skill
 * as a bonus attack.
 */
using System;

public class UnitTalentReactionStrike : IUnitTalent
{
    /// <summary>
    /// Set by rollForMechanic and read by performMechanic, so the roll must come first.
    /// </summary>
    Unit m_target;
    public UnitTalentReactionStrike(NSMutableDictionary dict)
        : base(dict)
    {
        m_target = null;
    }
    
    static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary dict = new NSMutableDictionary();
        dict.setObjectforKey(getNameStatic(), "name");

        return dict;
    }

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

        return returnDict;
    }

    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitTalentReactionStrike(dict);
    }

    public static new string getNameStatic()
    {
        return "reaction_strike";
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
    /// The base handler runs for every state; only the end of the spawn-units event queues the
    /// roll.
    /// </summary>
    public override void onDungeonStateChangedFrom(string stateName)
    {
        base.onDungeonStateChangedFrom(stateName);

        if (stateName != DungeonEventSpawnUnits.getNameStatic())
            return;

        CATalentRoll action = new CATalentRoll(this);
        action.setWaitUntilIdle(true);

        Choreographer.it().queueChoreographedAction(action);
    }

    /// <summary>
    /// Fails when the owner has no attacks left, is not standing or lacks an attack skill, or when
    /// no neighbour qualifies.
    /// </summary>
    public override bool rollForMechanic()
    {   
        if (getOwner().getAttacksRemaining() == 0)
            return false;

        if (getOwner().isStanding() == false)
            return false;

        IUnitTalent attackTalent = getOwner().getTalent(IUnitSkillAttack.getNameStatic());
        if (attackTalent == null)
            return false;

        UnitList neighbourList = new UnitList();
        getOwner().getListOfAdjacentUnits(neighbourList);

        ePlayerType ownerType = getOwner().getPlayerType();
        // Keeps only neighbours that are enemies of the owner and carry a "firstattack" talent.
        neighbourList.RemoveAll(unit => {
            if (GlobalMembersBoardColourAsset.areEnemies(ownerType, unit.getPlayerType()) == false)
                return true;

            Unit tu = unit;
            if (tu.getTalent("firstattack") == null)
                return true;

            return false;
        });

        if (neighbourList.empty() == true)
            return false;

        int randomTarget = Dungeon.it().rollDice(1, neighbourList.size())-1;

        int counter;
        // The loop only advances counter to randomTarget, capped at the list count; with three
        // candidates and randomTarget 2, the third is chosen.
        for (counter = 0; (counter<randomTarget) && (counter!=neighbourList.count()); counter++);

        m_target = neighbourList[counter];
        getOwner().setTargetFacing(GlobalMembersDungeonHelper.getFacing(getOwner(), m_target));
        
        return true;
    }

    /// <summary>
    /// Shows the talent's display name over the owner, aims the attack skill at m_target as a bonus
    /// attack and pushes it as the owner's state before the base mechanic runs.
    /// </summary>
    public override void performMechanic()
    {
        CombatTextManager.it().triggerCombatTextUp(getOwner().getTransform().GetColumn(3), 1.0f, UIColor.whiteColor, 1.0f, getDisplayName());

        IUnitSkillAttack attackUnitSkill = (IUnitSkillAttack)getOwner().getTalent(IUnitSkillAttack.getNameStatic());
        if (attackUnitSkill != null)
        {
            attackUnitSkill.setTarget(m_target);
            attackUnitSkill.setIsBonusAttack();

            getOwner().pushState(attackUnitSkill);
        }
        base.performMechanic();
    }
}
