using UnityEngine;
using Xunit;
using static MapRunner;

// The end of the campaign: the last quest won shows the victory screen, then the combat report, then the map; the quest
// is complete.
public class VictoryTests
{
	[Fact]
	public void WinningTheLastQuestShowsTheVictoryScreenAndReturnsToTheMap()
	{
		// the party goes to Southmere (15) by fast travel; the town gives its quests one an arrival, the last quest (35, at
		// 50) after the other three are taken
		GameRunner.BootToOpeningScreen();
		NewPartyOnTheMap("The Last Lanterns");
		// The three earlier quests are taken one per arrival. Each one is read, the party leaves,
		// and it arrives at 15 again for the next.
		FastTravelTo("m_averlandButton");
		foreach (string quest in new string[] { "Lanterns Below", "The Sunken Chapel", "Into the Furnace" })
		{
			ReadTheQuestGiven(quest);
			LeaveTheSettlement();
			ArriveAt(15);
		}
		ReadTheQuestGiven("The Last Descent");
		LeaveTheSettlement();

		// its dungeon entered, its final room won: the campaign's end instead of the dungeon's victory page
		TravelFromTheQuestCardAndEnter(50, "The Last Descent");
		// Seeding the dice fixes the fight's rolls, so the win and the story text on the victory
		// screen repeat from run to run.
		GameRunner.SeedTheDice(1);
		DungeonRunner.TapThroughTheIntro();
		DungeonRunner.StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 300);
		DungeonRunner.WinTheObjectiveRoom(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayGameVictoryScreen); }, "the victory screen");
		Assert.Equal(DungeonStateGameFinished.getNameStatic(), Dungeon.it().getState().getNameDungeonState());
		// The dungeon's own victory page never appears; the campaign's end replaces it.
		Assert.Null(GameObject.Find("m_victoriousContinueButton"));
		Transform screen = OverlayManager.it().getComponent(OverlayComponentType.eOverlayGameVictoryScreen).view.unityPanel.transform;
		string story = GameRunner.FindIn(screen, "m_introTextPart1").GetComponent<UILabel>().text;
		Assert.StartsWith("The long road is over. Here ends the tale of The Last Lanterns", story);
		Assert.Contains("You told the town the necromancer still lived", story);
		Assert.Contains("Not one of the gatekeeper's riddles was answered", story);
		Assert.Equal("The Last Lanterns will be remembered in every village of the valley.", GameRunner.FindIn(screen, "m_introTextPart2").GetComponent<UILabel>().text);

		// continue: the combat report, then the map, with the last quest's page
		GameRunner.FindIn(screen, "m_continueButton").gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayCombatComplete); }, 300, "the combat report");
		Transform report = OverlayManager.it().getComponent(OverlayComponentType.eOverlayCombatComplete).view.unityPanel.transform;
		// The report's continue button fades in, so it is clicked only once it is visible.
		GameRunner.StepUntil(delegate { return GameRunner.FindIn(report, "m_continueButton").GetComponent<UIWidget>().alpha > 0; }, 300, "the combat report's continue");
		GameRunner.FindIn(report, "m_continueButton").gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is MetaGameController && GameRunner.ShownEventView() is EventViewTextLarge; }, 600, "the last quest's page on the map");
		Assert.Equal("The Long Road Ends", ((EventViewTextLarge)GameRunner.ShownEventView()).m_head.text);
		GameRunner.Tap("m_button");
		GameRunner.StepUntil(delegate { return TopState() == "user_active"; }, 600, "the map waiting for the player");
		Assert.True(GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder).objectForKey("is_success").boolValue());
		Assert.Equal(WQQuestStatus.eQuestCompleted, GlobalMembersQuestHelper.getQuestStatus(35));
		// The map gets a few frames to update the quest count before it is read.
		GameRunner.Step(10);
		Assert.Equal("1/13", GameObject.Find("m_averlandQuestsCompleted").GetComponent<UILabel>().text);
	}
}
