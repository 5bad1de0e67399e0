/*
 * Completes a journey. On push it makes the target location the current one, clears the target and
 * reports a location-visited achievement. It then pushes the next state: arrived_event when the
 * location has an arrival event, otherwise settlement_exit or dungeon_enter by location type. Its
 * own update only pops it.
 */
using System;
using ELROREL;

public class MetaGameStateArrivedLocation : IMetaGameState
{
    public MetaGameStateArrivedLocation(NSMutableDictionary dict)
    {
    }

    static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(getNameStatic(), create);
    public static IMetaGameState create(NSMutableDictionary dict)
    {
        return new MetaGameStateArrivedLocation(dict);
    }
    public static string getNameStatic()
    {
        return "arrived_at_location";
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

        //kick off event for this location
        MapStatus mapStatus = Adventure.it().getMapStatus();
        MapLocation location = mapStatus.getTargetLocation();

        // With no target there is nothing to arrive at: map status stays untouched, no state is
        // pushed, and update still pops this state.
        if (location == null)
        {
            return;
        }

        // The target ID must be read before the next line resets it. A target of 0 is what the
        // decider treats as "no target", so travel is not retriggered.
        mapStatus.setCurrentLocation(mapStatus.getTargetLocationID());
        mapStatus.setTargetLocation(0);
        AchievementManager.it().eventTriggered(eAchievementEvent.eLocationVisited, location);

        string queryStr = NSString.stringWithFormat("SELECT event_on_arrival FROM MapLocation WHERE ID=%i",
            location.getID());
        SQLResult result = new SQLResult(Database.it().queryDatabase(queryStr));

        int arrivalID = result.intForColumnIndex(0, 0);
        // For example, an event_on_arrival of 12 pushes arrived_event, which reads the same column
        // again and later routes to settlement or dungeon itself. A value of 0 or less routes
        // directly by location type here.
        if (arrivalID > 0)
        {
            IMetaGameState state = MetaGameStateFactory.it().createObject("arrived_event");
            MapScreen.it().pushState(state);
        }
        else if (location.isSettlement())
        {
            IMetaGameState state = MetaGameStateFactory.it().createObject("settlement_exit");
            MapScreen.it().pushState(state);
        }
        else if (location.isDungeon())
        {
            IMetaGameState state = MetaGameStateFactory.it().createObject("dungeon_enter");
            MapScreen.it().pushState(state);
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
    }
    public override void update(float timeStep)
    {
        base.update(timeStep);
        MapScreen.it().popState(this);
    }
}
