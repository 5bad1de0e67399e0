using UnityEngine;
using Xunit;
using static MapRunner;

// Story (red) quests: a settlement gives the quest it hosts as the party arrives, the quest's place opens on the map, and
// the quest is complete once its dungeon is won.
public class QuestsGivenTests
{
	[Fact]
	public void TheVillagesQuestIsGivenOnceAndWinningItsDungeonCompletesIt()
	{
		// arriving at Millbrook (37): the quest it hosts (3, at Grey Hill, 85) is given and taken, shown by itself for a while
		BootToSettlement("Given Quest Party");
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewQuestUpdate; }, 300, "the quest update");
		EventViewQuestUpdate update = (EventViewQuestUpdate)GameRunner.ShownEventView();
		Assert.Equal("The Broken Gate", update.m_questName.text);
		Assert.Equal("Started", update.m_questStatus.text);
		// The update clears by itself; nothing is tapped to put it away.
		GameRunner.StepUntil(delegate { return GameRunner.CurrentEvent() == null; }, 300, "the quest update gone");

		// back on the map (the blue quest offered at the gate walked on from) Grey Hill shows its quest's card; the party
		// enters its dungeon and escapes from it: the quest stays taken, not complete
		LeaveTheSettlement();
		TravelFromTheQuestCardAndEnter(85, "The Broken Gate");
		Assert.IsType<DungeonController>(GameControl.it().getCurrentGameViewController());
		DungeonRunner.TapThroughTheIntro();
		DungeonRunner.EscapeByTheMenu();
		// Escaping ends on the defeated screen, yet the quest is left taken.
		GameRunner.Tap("m_defeatedContinueButton");
		StepUntilTheMapReadingItsPages();
		Assert.Equal(WQQuestStatus.eQuestAccepted, GlobalMembersQuestHelper.getQuestStatus(3));
		Assert.False(GlobalMembersQuestHelper.isQuestComplete(3));

		// arriving at Millbrook again does not give it again (the town's next quest instead)
		ArriveAt(37);
		StepAssertingNotGivenAgain("The Broken Gate");

		// Grey Hill's dungeon won: the quest is complete, the Lowmarch counts it, and from Millbrook Grey Hill is hidden
		LeaveTheSettlement();
		WinTheQuestAt(85, "The Broken Gate");
		Assert.Equal(WQQuestStatus.eQuestCompleted, GlobalMembersQuestHelper.getQuestStatus(3));
		// One quest complete out of the label's nine.
		Assert.Equal("1/9", GameObject.Find("m_stirlandQuestsCompleted").GetComponent<UILabel>().text);
		ArriveAt(37);
		StepAssertingNotGivenAgain("The Broken Gate");
		LeaveTheSettlement();
		// The map keys its representations by the location id as a string.
		MapLocationRepresentation greyHill = (MapLocationRepresentation)MapScreen.it().getMapLocationRepresentations().objectForKey("85").pointerValue();
		Assert.Equal(MapLocationState.eMapLocationDisabled, greyHill.getState());
	}

	/// <summary>
	/// Watches 200 frames and fails on the first update naming the quest; another quest's update is
	/// allowed. Then it waits for any event to end.
	/// </summary>
	private static void StepAssertingNotGivenAgain(string questName)
	{
		for (int frame = 0; frame < 200; ++frame)
		{
			Assert.False(GameRunner.ShownEventView() is EventViewQuestUpdate && ((EventViewQuestUpdate)GameRunner.ShownEventView()).m_questName.text == questName, questName + " is given again");
			GameRunner.Step(1);
		}
		GameRunner.StepUntil(delegate { return GameRunner.CurrentEvent() == null; }, 300, "the square");
	}
}
