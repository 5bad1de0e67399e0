/*
 * Runs the arrival event chain for the current map location and then moves on. onPush reads
 * event_on_arrival for that location from the MapLocation table and asks EventManager to start the
 * chain. Each update checks whether EventManager still has a current event. Once it has none, the
 * state pops itself and pushes settlement_exit or dungeon_enter, depending on the location type.
 */
using System;
using ELROREL;

public class MetaGameStateArrivedEvent : IMetaGameState
{
    public MetaGameStateArrivedEvent(NSMutableDictionary dict)
    {
    }

    /// <summary>
    /// The static initializer registers create under getNameStatic, so the factory can build this
    /// state from the string "arrived_event".
    /// </summary>
    static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(getNameStatic(), create);
    public static IMetaGameState create(NSMutableDictionary dict)
    {
        return new MetaGameStateArrivedEvent(dict);
    }
    public static string getNameStatic()
    {
        return "arrived_event";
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
        MapLocation location = mapStatus.getCurrentLocation();

        string queryStr = NSString.stringWithFormat("SELECT event_on_arrival FROM MapLocation WHERE ID=%i",

            location.getID());
        SQLResult result = new SQLResult(Database.it().queryDatabase(queryStr));

        // Reads row 0, column 0 of the result, the single event_on_arrival value for the queried
        // ID, and passes it to EventManager as is.
        int arrivalID = result.intForColumnIndex(0, 0);
        EventManager.it().requestEventChain(arrivalID);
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
        if (EventManager.it().getCurrentEvent() == null)
        {
            MapStatus mapStatus = Adventure.it().getMapStatus();
            MapLocation location = mapStatus.getCurrentLocation();

            // Popping before pushing leaves the follow-up state in this state's place rather than
            // above it. A location that is neither a settlement nor a dungeon gets no follow-up,
            // so control returns to the state below.
            MapScreen.it().popState(this);

            if (location.isSettlement())
            {
                IMetaGameState settlementExit = MetaGameStateFactory.it().createObject("settlement_exit");
                MapScreen.it().pushState(settlementExit);
            }
            else if (location.isDungeon())
            {
                IMetaGameState dungeonEnter = MetaGameStateFactory.it().createObject("dungeon_enter");
                MapScreen.it().pushState(dungeonEnter);
            }
        }
    }
}
