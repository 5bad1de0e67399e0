/*
 * Runs the tutorial-finished state, which does all its work in onPush. It reads the dungeon's turn
 * count and builds a dictionary holding it under "turns". It then dismisses the tutorial banner
 * and swaps the game view to the opening intro, with a standard loading view. There is no update
 * or resume logic.
 */
using UnityEngine;

public class DungeonStateTutorialFinished : DungeonState
{
    private static DungeonStateRegistrar s_registrar = new DungeonStateRegistrar(DungeonStateTutorialFinished.getNameStatic(), new DungeonStateCreationFunction(DungeonStateTutorialFinished.create), null, null);

    public DungeonStateTutorialFinished(NSMutableDictionary dict)
    {
    }

    public static DungeonState create(NSMutableDictionary dict)
    {
        return new DungeonStateTutorialFinished(dict);
    }

    public static string getNameStatic()
    {
        return "tutorialfinished";
    }

    public override string getNameDungeonState()
    {
        return DungeonStateTutorialFinished.getNameStatic();
    }

    public override bool respondsToDungeonState(string typeName)
    {
        // This state answers true for its own name, and the base class answers for any other name.
        if (!typeName.Equals(DungeonStateTutorialFinished.getNameStatic()))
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
        int num = Dungeon.it().getTurnCount();
        // The array lists the value before its key and ends with a null terminator, so it holds
        // one pair: "turns" mapped to the count.
        NSDictionary nsDictionary = NSDictionary.dictionaryWithObjectsAndKeys(new object[3]
        {
      num,
      "turns",
      null
        });
        this.unloadDungeonAndMoveToMetaGame();
    }

    private void unloadDungeonAndMoveToMetaGame()
    {
        // The banner is cast and used with no null check, so the tutorial banner overlay must be
        // registered when this state is pushed.
        OverlayTutorialBanner componentByEnum = (OverlayTutorialBanner)OverlayManager.it().getComponent(OverlayComponentType.eOverlayTutorialBanner);

        componentByEnum.dismissMessage();

        GameViewOptions options = GameViewOptions.optionsWithName("OpeningIntroController");
        // The first name matches the options' name and is the target view; the second names the
        // loading controller used during the swap.
        GameViewInit init = new GameViewInit("OpeningIntroController", "StandardLoadingController", options);
        GameControl.it().swapGameView(init, 4f);
    }
}
