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
		GameRunner.StepUntil(delegate { return GameRunner.CurrentEvent() == null; }, 300, "the quest update gone");

		// back on the map (the blue quest offered at the gate walked on from) Grey Hill shows its quest's card; the party
		// enters its dungeon and escapes from it: the quest stays taken, not complete
		LeaveTheSettlement();
		TravelFromTheQuestCardAndEnter(85, "The Broken Gate");
		Assert.IsType<DungeonController>(GameControl.it().getCurrentGameViewController());
		DungeonRunner.TapThroughTheIntro();
		GameRunner.StepUntil(delegate { return GameObject.Find("m_optionsButton") != null; }, 300, "the menu button");
		GameRunner.Tap("m_optionsButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayMainMenu); }, 100, "the in-game menu");
		GameRunner.Tap("m_escapeButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayMessageBox); }, 100, "the escape's question");
		GameRunner.TapMessageBoxButton("OK");
		GameRunner.StepUntil(delegate { return GameObject.Find("m_defeatedContinueButton") != null; }, 300, "the defeat");
		GameRunner.Tap("m_defeatedContinueButton");
		StepUntilTheMapReadingItsPages();
		Assert.Equal(WQQuestStatus.eQuestAccepted, GlobalMembersQuestHelper.getQuestStatus(3));
		Assert.False(GlobalMembersQuestHelper.isQuestComplete(3));

		// arriving at Millbrook again gives nothing
		ArriveAtMillbrookWithNoQuestUpdate();

		// Grey Hill's dungeon won: the quest is complete, the Lowmarch counts it, and from Millbrook Grey Hill is hidden
		LeaveTheSettlement();
		TravelFromTheQuestCardAndEnter(85, "The Broken Gate");
		GameRunner.SeedTheDice(1);
		DungeonRunner.TapThroughTheIntro();
		DungeonRunner.StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 300);
		DungeonRunner.WinTheObjectiveRoom(delegate { return GameObject.Find("m_victoriousContinueButton") != null; }, "the victory screen");
		GameRunner.Tap("m_victoriousContinueButton");
		GameRunner.StepUntil(delegate { return GameObject.Find("m_continueButton") != null && GameObject.Find("m_continueButton").GetComponent<UIWidget>().alpha > 0; }, 300, "the combat report's continue");
		GameRunner.Tap("m_continueButton");
		StepUntilTheMapReadingItsPages();
		Assert.Equal(WQQuestStatus.eQuestCompleted, GlobalMembersQuestHelper.getQuestStatus(3));
		Assert.Equal("1/9", GameObject.Find("m_stirlandQuestsCompleted").GetComponent<UILabel>().text);
		ArriveAtMillbrookWithNoQuestUpdate();
		LeaveTheSettlement();
		MapLocationRepresentation greyHill = (MapLocationRepresentation)MapScreen.it().getMapLocationRepresentations().objectForKey("85").pointerValue();
		Assert.Equal(MapLocationState.eMapLocationDisabled, greyHill.getState());
	}

	private static void LeaveTheSettlement()
	{
		GameRunner.Tap("m_GoAdventuringButton");
		StepUntilTheMapAnsweringTheBlueQuestOffer("the map again");
		GameRunner.Step(10);
	}

	// the pages the map shows as the party comes out of a dungeon (its outro, a place discovered) read
	private static void StepUntilTheMapReadingItsPages()
	{
		GameRunner.StepUntil(delegate
		{
			if (GameRunner.ShownEventView() is EventViewTextLarge)
			{
				GameRunner.Tap("m_button");
			}
			return GameControl.it().getCurrentGameViewController() is MetaGameController && TopState() == "user_active";
		}, 900, "the map waiting for the player");
		GameRunner.Step(10);
	}

	private static void ArriveAtMillbrookWithNoQuestUpdate()
	{
		TapMapLocation(37);
		GameRunner.Tap("settlementTravelButton");
		GameRunner.StepUntil(delegate { return SettlementScreen.isActive() && SettlementScreen.it().isInSettlement(); }, 900, "the settlement's square");
		for (int frame = 0; frame < 200; ++frame)
		{
			Assert.False(GameRunner.CurrentEvent() is EventQuestUpdate, "the quest is given again");
			GameRunner.Step(1);
		}
	}
}
