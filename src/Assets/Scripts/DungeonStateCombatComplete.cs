/*
 * Ends a combat: when this state is pushed it chooses a room from the player units' rooms, applies
 * the hardest-difficulty recovery and unpins units, and on its first update it resets the threat
 * level, ends combat and pops itself. A static registrar lists the state under the name
 * "combatcomplete" with create as its factory. During onPush, units whose top state is the void
 * state are collected first and only put back on the board after the loop, once the destination
 * room is final.
 */
using System;

using UnityEngine;

public class DungeonStateCombatComplete : DungeonState
{
    /// <summary>
    /// The dictionary is accepted to match the factory signature but is not read.
    /// </summary>
    public DungeonStateCombatComplete(NSMutableDictionary dict)
    {
    }
    //=============================

    private static DungeonStateRegistrar s_registrar = new DungeonStateRegistrar(getNameStatic(), create, null, null);
    public static DungeonState create(NSMutableDictionary dict)
    {
        return new DungeonStateCombatComplete(dict);
    }
    //=============================

    public static string getNameStatic()
    {
        return "combatcomplete";
    }

    public override string getNameDungeonState()
    {
        return getNameStatic();
    }

    //=============================

    public override bool respondsToDungeonState(string typeName)
    {
        if (typeName.Equals(getNameStatic()))
        {
            return true;
        }
        else
        {
            return base.respondsToDungeonState(typeName);
        }
    }

    //=============================

    public override void Dispose()
    {
        base.Dispose();
    }

    //=============================

    public override void onPush()
    {
        base.onPush();

        UnitList stateUnits = new UnitList();

        // Destination for units coming out of the void; it stays null if no player unit is in a
        // room.
        DungeonRoom woundRoom = null;

        UnitGroup playerUnits = Dungeon.it().getPlayerUnitGroup();
        if (playerUnits != null)
        {
            for (int i = 0, imax = playerUnits.getUnitCount(); i < imax; ++i)
            {
                Unit playerUnit = playerUnits.getUnit(i);

                // teleport back
                DungeonRoom playerRoom = playerUnit.getRoom();
                if (playerRoom != null)
                {
                    // The first room found is taken, and each later unit's room replaces it on an
                    // odd random value. With three units in rooms, the third unit's room wins with
                    // probability 1/2, and the first and second with 1/4 each.
                    if (woundRoom == null)
                    {
                        woundRoom = playerRoom;
                    }
                    else if (Dungeon.it().rand() % 2 != 0)
                    {
                        woundRoom = playerRoom;
                    }
                }

                // healing
                if (Adventure.it().getDifficulty() == Difficulty.MISSION_IMPOSSIBLE)
                {
                    if (playerUnit.getWounds() <= 0)
                    {
                        UnitTalentGetHit getHitTalent = playerUnit.getGetHitTalent();
                        getHitTalent.applyHealing(1, true);
                    }

                    if (playerUnit.isTopState(UnitStateInVoid.getNameStatic()))
                    {
                        stateUnits.Add(playerUnit);
                    }
                }

                IUnitSkillMove skillMove = (IUnitSkillMove)playerUnit.getTalent(IUnitSkillMove.getNameStatic());
                // A pinned move skill is asked to re-check its pinning with false.
                if (skillMove != null && skillMove.isPinned())
                {
                    skillMove.checkForPinning(false);
                }
            }
        }

        // With no room found, collected units stay in the void. The void state is popped before a
        // tile is looked for, so if the room has no empty tile the unit leaves the void but is not
        // placed.
        if (woundRoom != null)
        {
            foreach (Unit unit in stateUnits)
            {
                unit.popState(UnitStateInVoid.getNameStatic());

                DungeonTile randomTile = woundRoom.getRandomEmptyTile();
                if (randomTile != null)
                {
                    StandST stand = (StandST)unit.getStand();
                    stand.placeOnBoard(randomTile);
                }
            }
        }
    }

    public override void update(float timeStep)
    {
        base.update(timeStep);

        // All of this runs on the first update and ends by popping the state. The threat level is
        // zeroed before combat is ended.
        GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder).setObjectforKey(0, "current_threat_level");
        CombatManager.it().endCombat(true);

        Dungeon.it().popState();
    }

    //=============================

    public override bool broadcastOnPush()
    {
        return true;
    }

    public override bool broadcastOnPop()
    {
        return true;
    }
}
