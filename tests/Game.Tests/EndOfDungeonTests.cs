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
		DungeonRunner.NewGameIntoTheFirstDungeon();

		DungeonRunner.EscapeByTheMenu();
		// An escape shows only the defeat's continue button, never the victory's.
		Assert.NotNull(GameObject.Find("m_defeatedContinueButton"));
		Assert.Null(GameObject.Find("m_victoriousContinueButton"));
		GameRunner.Tap("m_defeatedContinueButton");
		// no combat report: no XP is handed out
		Assert.Equal(DungeonStateDungeonFinished.getNameStatic(), Dungeon.it().getState().getNameDungeonState());

		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is MetaGameController && GameRunner.ShownEventView() is EventViewTextLarge; }, 600, "the outro on the map");
		// After 60 more frames with no tap, the outro must still be up.
		GameRunner.Step(60);
		Assert.Equal("Back in the Light", Assert.IsType<EventViewTextLarge>(GameRunner.ShownEventView()).m_head.text);
		GameRunner.Tap("m_button");
		GameRunner.StepUntil(delegate { return TopState() == "user_active"; }, 600, "the map waiting for the player");
		Assert.Null(GameRunner.CurrentEvent());
		// The escape left is_success false for the map.
		Assert.False(GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder).objectForKey("is_success").boolValue());
		// Location 40 must not have been revealed by the lost quest.
		Assert.NotEqual(MapLocationStatus.eMapLocationDiscovered, Adventure.it().getMapStatus().getLocationStatus(40));
	}
}
