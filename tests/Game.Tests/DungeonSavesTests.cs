using UnityEngine;
using Xunit;
using static DungeonRunner;

// The dungeon saves the game as each of the player's turns begins: a dungeon left by Quit to Title is continued where it
// was, and the first dungeon counts as played.
public class DungeonSavesTests
{
	[Fact]
	public void TheFirstDungeonLeftMidFightByQuitToTitleContinuesWithTheSameTurnUnitsAndWounds()
	{
		// a new game from the menu without the tutorial: the opening intro's pages, then the first dungeon's
		GameRunner.BootToOpeningScreen();
		GameRunner.StepUntilTheMenuShows();
		GameRunner.Tap("playButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayCreateParty); }, 100, "the create party screen");
		GameRunner.Tap("m_tutorialSwitch");
		GameRunner.Tap("m_startButton");
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewTextLarge; }, 300, "the opening intro's first event");
		GameRunner.Tap("m_button");
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewStandardTextDecision; }, 100, "the decision");
		GameRunner.TapEventButton("m_buttonsTwo", 1);
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewTextLarge; }, 100, "the chosen branch");
		GameRunner.Tap("m_button");
		GameRunner.StepUntil(delegate { return GameRunner.CurrentEvent() == null && !EventManager.it().hasEventsInQueue() && GameObject.Find("m_continueButton") != null; }, 100, "the end of the intro's chain");
		GameRunner.Tap("m_continueButton");
		GameRunner.StepUntil(delegate { return Dungeon.isActive() && GameRunner.ShownEventView() is EventViewTextLarge; }, 300, "the first dungeon's intro text");
		// the layout's dice came from the clock; the play's repeat from here
		GameRunner.SeedTheDice(1);
		GameRunner.Tap("m_button");
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewChooseWarrior; }, 100, "the warrior decision");
		GameRunner.Tap("finishButton");
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewTextLarge; }, 100, "the leader's page");
		GameRunner.Tap("m_button");
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 300);

		// a monster beside a warrior, who strikes at it; the enemies' turns go on until one wounds him, and the player's
		// next turn begins
		Unit warrior = Dungeon.it().getPlayerUnitGroup().getUnit(0);
		AttackOnce(warrior, SpawnMonsterNextTo(warrior, 255, 30));
		for (int enemyTurns = 0; enemyTurns < 20 && warrior.getWounds() == warrior.getProperty(eCharacterProperty.eMaxWounds); ++enemyTurns)
		{
			GameRunner.StepUntil(delegate { return GameObject.Find("m_endTurnButton") != null && GameObject.Find("m_endTurnButton").GetComponent<UIButton>().isEnabled; }, 100, "the end turn button");
			GameRunner.Tap("m_endTurnButton");
			StepUntilState(DungeonStateEnemyTurn.getNameStatic(), 100);
			StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		}
		int turn = Dungeon.it().getTurnCount();
		int groupCount = Dungeon.it().getUnitGroupCount();
		int wounds = warrior.getWounds();
		Assert.True(wounds < warrior.getProperty(eCharacterProperty.eMaxWounds), "the monster's blows missed");
		int x = ((StandST)warrior.getStand()).getTile().getX(), y = ((StandST)warrior.getStand()).getTile().getY();

		GameRunner.StepUntil(delegate { return GameObject.Find("m_optionsButton") != null; }, 30, "the in-game menu's button");
		GameRunner.Tap("m_optionsButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayMainMenu); }, 100, "the in-game menu");
		GameRunner.Tap("dungeonQuitButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayMessageBox); }, 100, "the message box");
		GameRunner.TapMessageBoxButton("OK");
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is OpeningScreenController; }, 300, "the title screen");
		GameRunner.StepUntilTheMenuShows();
		GameRunner.Tap("playButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlaySelectSave); }, 100, "the save slots");
		GameRunner.FindIn(GameObject.Find("m_summaryFrame").transform.GetChild(0), "m_continueButton").gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is DungeonController && Dungeon.isActive() && Dungeon.it().getState() != null; }, 300, "the saved dungeon");
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 100);

		Assert.Equal(turn, Dungeon.it().getTurnCount());
		Assert.Equal(groupCount, Dungeon.it().getUnitGroupCount());
		Unit loaded = Dungeon.it().getPlayerUnitGroup().getUnit(0);
		Assert.Equal(wounds, loaded.getWounds());
		Assert.Equal(x, ((StandST)loaded.getStand()).getTile().getX());
		Assert.Equal(y, ((StandST)loaded.getStand()).getTile().getY());
		// the first dungeon is played: once it is left, Continue opens the map instead of the opening intro
		Assert.True(SaveGameManager.it().loadGame(0).objectForKey("LoadedFirstDungeon").boolValue());
	}
}
