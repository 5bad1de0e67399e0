/*
 * Chooses what the map screen does next. onPush disables camera input, pushes reveal_init and
 * decides whether an exit-dungeon flow is needed. Each update pushes one follow-up:
 * exit_dungeon_flow (once), map_travel while weeks of travel remain, arrived_at_location when a
 * target is set, or otherwise user_active. Travel and arrival are held back until the first
 * fall-through to user_active, unless the force_travel blackboard flag is set. That flag is reread
 * on resume and cleared on the fall-through.
 */
using System;
using ELROREL;

public class MetaGameStateDecider : IMetaGameState
{
    /// <summary>
    /// Set in onPush when the current location is a dungeon; consumed by the first update that sees
    /// it.
    /// </summary>
    private bool m_initiateExitDungeonFlow;
    /// <summary>
    /// Starts true and becomes false at the first fall-through to user_active. While true, pending
    /// travel or arrival is skipped unless m_forceTravel is set.
    /// </summary>
    private bool m_blockImmediateTravel;
    /// <summary>
    /// Mirrors force_travel in the event-globals blackboard. It is read at construction and on
    /// resume, and written back as false together with the local copy.
    /// </summary>
    private bool m_forceTravel;

    public MetaGameStateDecider(NSMutableDictionary dict)
    {
        m_initiateExitDungeonFlow = false;
        m_blockImmediateTravel = true;

        NSMutableDictionary globalBB = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_eventGlobals);
        m_forceTravel = globalBB.objectForKey("force_travel").boolValue();
    }

    static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(getNameStatic(), create);
    public static IMetaGameState create(NSMutableDictionary dict)
    {
        return new MetaGameStateDecider(dict);
    }
    public static string getNameStatic()
    {
        return "decider";
    }
    public override string getNameIMetaGameState()
    {
        return getNameStatic();
    }

    public override bool respondsToIMetaGameState(string typeName)
    {
        if (typeName.Equals(getNameStatic()))
        {
            return true;
        }
        return base.respondsToIMetaGameState(typeName);
    }
    public override void Dispose()
    {
        base.Dispose();
    }
    public override void onPush()
    {
        base.onPush();

        MapStatus mapStatus = Adventure.it().getMapStatus();
        MapLocation location = mapStatus.getCurrentLocation();

        MapScreen.it().getCameraControl().setEnableCamera(false);
        IMetaGameState revealInit = MetaGameStateFactory.it().createObject("reveal_init");
        MapScreen.it().pushState(revealInit);

        // A null current location never triggers the exit-dungeon flow.
        if (location != null)
        {
            if (location.getLocationType().isDungeon() == true)
            {
                // Hardcoded exception for the arc 3 dungeon transition at stony rock.
                if (location.getID() == 85 && Adventure.it().GetLastPlayerIntroLocation() == 85)
                {
                    // Traced case: location 85, last intro location 85 and outro_event_id 589 give
                    // no exit flow. The same location with a missing key or any other outro ID
                    // still gets the exit flow.
                    NSMutableDictionary transitionDict = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder);
                    DictionaryValueItem eventOutro = transitionDict.objectForKey("outro_event_id");
                    if (eventOutro != null && eventOutro.intValue() == 589)
                    {
                        // Returning to the mountain in arc 3: no exit dungeon flow.

                    }
                    else
                    {
                        m_initiateExitDungeonFlow = true;
                    }
                }
                else
                {
                    m_initiateExitDungeonFlow = true;
                }
            }
        }
    }
    public override void onPop()
    {
        base.onPop();
    }
    public override void onSuspend()
    {
        base.onSuspend();
    }
    public override void onResume()
    {
        base.onResume();

        // Rereads the flag after resuming, so a value set while other states sat above this one
        // takes effect at the next update.
        NSMutableDictionary globalBB = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_eventGlobals);
        m_forceTravel = globalBB.objectForKey("force_travel").boolValue();
    }
    public override void update(float timeStep)
    {
        base.update(timeStep);
        MapStatus mapStatus = Adventure.it().getMapStatus();

        if (m_initiateExitDungeonFlow)
        {
            // Cleared before pushing, so the exit flow is pushed only once; later updates go on to
            // the travel checks.
            m_initiateExitDungeonFlow = false;
            MapLocation location = mapStatus.getCurrentLocation();

            if (location != null)
            {
                // Recording the location here is what lets a later decider at location 85 match
                // the arc-3 check in onPush.
                Adventure.it().SetLastPlayerIntroLocation(location.getID());
            }

            IMetaGameState dungeonExit = MetaGameStateFactory.it().createObject("exit_dungeon_flow");
            MapScreen.it().pushState(dungeonExit);
        }
        else
        {
            // Travel is checked before arrival. A pushed map_travel returns early, so the target
            // check runs only when travel was not pushed.
            bool hasWeeksToTravel = mapStatus.getWeeksToTravel() > 0 ? true : false;
            if (hasWeeksToTravel)
            {
                // Example: the first update after construction, with 2 weeks to travel and
                // force_travel false, skips travel and arrival and falls through to user_active,
                // clearing the block. A later update, with weeks still above 0, then pushes
                // map_travel.
                if (!m_blockImmediateTravel || m_forceTravel)
                {
                    IMetaGameState mapTravel = MetaGameStateFactory.it().createObject("map_travel");
                    MapScreen.it().pushState(mapTravel);
                    return;
                }
            }
            bool hasTargetLocation = (mapStatus.getTargetLocationID() != 0) ? true : false;
            if (hasTargetLocation)
            {
                if (!m_blockImmediateTravel || m_forceTravel)
                {
                    IMetaGameState arrivedAtLocation = MetaGameStateFactory.it().createObject("arrived_at_location");
                    MapScreen.it().pushState(arrivedAtLocation);
                    return;
                }
            }

            // Both the local flag and the blackboard value are cleared, so a forced travel applies
            // to one decision only.
            m_blockImmediateTravel = false;

            m_forceTravel = false;
            NSMutableDictionary globalBB = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_eventGlobals);
            globalBB.setObjectforKey(false, "force_travel");

            IMetaGameState userActive = MetaGameStateFactory.it().createObject("user_active");
            MapScreen.it().pushState(userActive);
        }
    }

}
