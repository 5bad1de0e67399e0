using UnityEngine;
using Xunit;
using static MapRunner;

// Story (red) quests: a settlement gives the quest it hosts as the party arrives, and the quest's place opens on the map.
public class QuestsGivenTests
{
	[Fact]
	public void ArrivingAtTheVillageGivesItsQuestAndThePartyEntersTheQuestsDungeon()
	{
		// arriving at Millbrook (37): the quest it hosts (3, at Grey Hill, 85) is given, shown by itself for a while
		BootToSettlement("Given Quest Party");
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewQuestUpdate; }, 300, "the quest update");
		EventViewQuestUpdate update = (EventViewQuestUpdate)GameRunner.ShownEventView();
		Assert.Equal("The Broken Gate", update.m_questName.text);
		Assert.Equal("Discovered", update.m_questStatus.text);
		Assert.Equal(WQQuestStatus.eWQQuestStatusDiscovered, GlobalMembersQuestHelper.getQuestStatus(3));
		GameRunner.StepUntil(delegate { return GameRunner.CurrentEvent() == null; }, 300, "the quest update gone");

		// back on the map (the blue quest offered at the gate walked on from) Grey Hill shows its quest's card, and the
		// party travels there and enters its dungeon
		GameRunner.Tap("m_GoAdventuringButton");
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewStandardTextDecision; }, 600, "the blue quest offered at the gate");
		GameRunner.TapEventButton("m_buttonsTwo", 1);
		GameRunner.StepUntil(delegate { return TopState() == "user_active"; }, 600, "the map again");
		GameRunner.Step(10);
		TravelFromTheQuestCardAndEnter(85, "The Broken Gate");
		Assert.IsType<DungeonController>(GameControl.it().getCurrentGameViewController());
	}
}
