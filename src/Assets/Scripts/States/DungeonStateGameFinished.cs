/*
 * Runs the game-won state. When pushed, it prepares the victory overlay if the overlay manager has
 * one. Each update asks for that overlay to be shown again. When control returns to this state, it
 * pops itself off the dungeon. The static registrar is given the state's name and its create
 * factory.
 */
using UnityEngine;

public class DungeonStateGameFinished : DungeonState
{
    private static DungeonStateRegistrar s_registrar = new DungeonStateRegistrar(DungeonStateGameFinished.getNameStatic(), new DungeonStateCreationFunction(DungeonStateGameFinished.create), null, null);

    public DungeonStateGameFinished(NSMutableDictionary dict)
    {
    }

    public static DungeonState create(NSMutableDictionary dict)
    {
        return new DungeonStateGameFinished(dict);
    }

    public static string getNameStatic()
    {
        return "gamefinished";
    }

    public override string getNameDungeonState()
    {
        return DungeonStateGameFinished.getNameStatic();
    }

    public override bool respondsToDungeonState(string typeName)
    {
        // This state answers true for its own name and lets the base class answer for any other
        // name.
        if (!typeName.Equals(DungeonStateGameFinished.getNameStatic()))
            return base.respondsToDungeonState(typeName);
        return true;
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    public override void onPush()
    {
        base.onPush();
        OverlayGameVictoryScreen componentByEnum = (OverlayGameVictoryScreen) OverlayManager.it().getComponent(OverlayComponentType.eOverlayGameVictoryScreen);
        // If the overlay component is missing, set-up is skipped, but update still asks for it to
        // be shown every step.
        if (componentByEnum == null)
            return;
        componentByEnum.initialiseForDisplay();
    }

    public override void onResume()
    {
        base.onResume();
        // Once a state above this one gives control back, this state removes itself as well.
        Dungeon.it().popState();
    }

    public override void update(float timeStep)
    {
        base.update(timeStep);
        // This runs on every update, so the overlay is requested again each step rather than once.
        OverlayManager.it().showComponent(OverlayComponentType.eOverlayGameVictoryScreen);
    }
}
