using System;
using UnityEngine;
using Xunit;
using static MapRunner;

// The end of a dungeon: an escape is a defeat, the result shows its one continue button, and the page the map shows
// afterwards stays up until it is tapped.
public class EndOfDungeonTests
{
	// A new game without the tutorial (the opening intro by the forest road), the first dungeon entered and escaped from
	// through the in-game menu: the defeat shows, continuing goes straight back to the map, where the dungeon's outro
	// stays up until tapped; then the map waits for the player, the quest lost and the next place still hidden.
	[Fact]
	public void AnEscapeIsADefeatAndTheOutroOnTheMapClosesOnATap()
	{
		GameRunner.BootToOpeningScreen();
		GameRunner.StepUntilTheMenuShows();
		GameRunner.Tap("playButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayCreateParty); }, 100, "the create party screen");
		GameRunner.Tap("m_tutorialSwitch");
		GameRunner.Tap("m_startButton");
		ReadThePage("the opening intro's page");
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewStandardTextDecision; }, 100, "the choice of roads");
		GameRunner.TapEventButton("m_buttonsTwo", 1);
		ReadThePage("the forest road's page");
		GameRunner.StepUntil(delegate { return GameRunner.CurrentEvent() == null && !EventManager.it().hasEventsInQueue() && GameObject.Find("m_continueButton") != null; }, 100, "the end of the intro");
		GameRunner.Tap("m_continueButton");
		ReadThePage("the first dungeon's intro");
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewChooseWarrior; }, 100, "the warrior decision");
		GameRunner.Tap("finishButton");
		ReadThePage("the leader's page");
		DungeonRunner.StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);

		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayMainMenuButton); }, 100, "the menu button");
		GameRunner.Tap("m_optionsButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayMainMenu); }, 100, "the in-game menu");
		GameRunner.Tap("m_escapeButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayMessageBox); }, 100, "the escape's question");
		GameRunner.TapMessageBoxButton("OK");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayGamesdayEnd); }, 300, "the result");
		Assert.NotNull(GameObject.Find("m_defeatedContinueButton"));
		Assert.Null(GameObject.Find("m_victoriousContinueButton"));
		GameRunner.Tap("m_defeatedContinueButton");
		// no combat report: no XP is handed out
		Assert.Equal(DungeonStateDungeonFinished.getNameStatic(), Dungeon.it().getState().getNameDungeonState());

		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is MetaGameController && GameRunner.ShownEventView() is EventViewTextLarge; }, 600, "the outro on the map");
		GameRunner.Step(60);
		Assert.Equal("Back in the Light", Assert.IsType<EventViewTextLarge>(GameRunner.ShownEventView()).m_head.text);
		GameRunner.Tap("m_button");
		GameRunner.StepUntil(delegate { return TopState() == "user_active"; }, 600, "the map waiting for the player");
		Assert.Null(GameRunner.CurrentEvent());
		Assert.False(GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder).objectForKey("is_success").boolValue());
		Assert.NotEqual(MapLocationStatus.eMapLocationDiscovered, Adventure.it().getMapStatus().getLocationStatus(40));
	}

	private static void ReadThePage(string what)
	{
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewTextLarge; }, 300, what);
		GameRunner.Tap("m_button");
	}
}
