using System;
using UnityEngine;
using Xunit;
using static MapRunner;

// Blue quests: offered when the party leaves a settlement, the gold put up chosen on the reels, finished by the map with
// the reward when the party comes back from the quest's dungeon won.
public class BlueQuestTests
{
	/// <summary>
	/// Every step bound below is a limit on frames. Reaching it fails the test with the given name
	/// rather than hanging.
	/// </summary>
	[Fact]
	public void LeavingASettlementOffersABlueQuestAndFinishingItHandsTheReward()
	{
		BootToSettlement("Blue Quest Party");
		BlueQuestStatus blueQuest = Adventure.it().getMapStatus().getBlueQuestStatus();
		Assert.Equal(BlueQuestState.eBlueQuestUndiscovered, blueQuest.getBlueQuestState());

		Adventure.it().getParty().getWallet().addGold(100); // a new party has none

		// leaving the village: after the routes the map checks the blue quest and offers one, for the vault (60) (the dice
		// the settlement's loading screen took from the clock seeded again; the vault's dungeon, made from the clock on
		// entry, may hold any of the mill's denizens)
		GameRunner.SeedTheDice(1);
		GameRunner.Tap("m_GoAdventuringButton");
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewStandardTextDecision; }, 600, "the blue quest offer");
		Assert.Equal("new_blue_quest", TopState());
		Assert.Equal("A Job at the Gate", ((EventViewStandardTextDecision)GameRunner.ShownEventView()).m_header.text);
		Assert.Equal(60, blueQuest.getBlueQuestLocationID());

		// the party takes the job and puts up 40 of its 100 gold on the reels (units, tens, hundreds): it leaves the wallet
		int purse = Adventure.it().getParty().getWallet().getGold();
		GameRunner.TapEventButton("m_buttonsTwo", 0);
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewSelectGold; }, 100, "the reels");
		EventViewSelectGold reels = (EventViewSelectGold)GameRunner.ShownEventView();
		Assert.Equal(purse.ToString(), reels.m_playerGold.text);
		// Four taps on the second reel (tens) put up 4 × 10 = 40 gold.
		for (int i = 0; i < 4; ++i)
		{
			TapButton(reels.m_plusButtons.objectAtIndex(1));
		}
		GameRunner.Tap("m_button");
		GameRunner.StepUntil(delegate { return TopState() == "user_active"; }, 600, "the map again");
		Assert.Equal(BlueQuestState.eBlueQuestDiscovered, blueQuest.getBlueQuestState());
		// The 40 leaves the wallet once the reels are confirmed, before the quest is played.
		Assert.Equal(purse - 40, Adventure.it().getParty().getWallet().getGold());
		int reward = blueQuest.getReward();
		// At least 80, twice the 40 put up.
		Assert.True(reward >= 80, "reward " + reward);

		// the party travels to the vault from the quest's card and enters its dungeon through the party select
		GameRunner.Step(10);
		TravelFromTheQuestCardAndEnter(60, "A Job at the Gate");
		// Seeded after entry: the dungeon itself came from the clock, so this seed fixes only the
		// turns that follow.
		GameRunner.SeedTheDice(1);
		DungeonRunner.StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 300);

		// its objective room opened and its fight won: the way out leads back to the map, the outro plays, and the map
		// finishes the blue quest by itself: the reward is paid
		WinTheObjectiveRoom();
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is MetaGameController && GameRunner.ShownEventView() is EventViewTextLarge; }, 600, "the outro on the map");
		// Read while the outro shows, so the gold won in the dungeon is already counted and the
		// last check sees only the reward.
		int gold = Adventure.it().getParty().getWallet().getGold();
		Assert.Equal("Out of the Depths", ((EventViewTextLarge)GameRunner.ShownEventView()).m_head.text);
		GameRunner.Tap("m_button");
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewTextLarge && TopState() == "finished_blue_quest"; }, 600, "the blue quest's end");
		Assert.Equal("The Job Done", ((EventViewTextLarge)GameRunner.ShownEventView()).m_head.text);
		Assert.Equal(gold + reward, Adventure.it().getParty().getWallet().getGold());
		GameRunner.Tap("m_button");
		GameRunner.StepUntil(delegate { return TopState() == "user_active"; }, 300, "the map again");
		// A finished blue quest reads as out of time, not as a separate state.
		Assert.Equal(BlueQuestState.eBlueQuestOutOfTime, blueQuest.getBlueQuestState());
	}

	// the objective room won, and the way out past the victory and the combat report
	private static void WinTheObjectiveRoom()
	{
		DungeonRunner.WinTheObjectiveRoom(delegate { return GameObject.Find("m_victoriousContinueButton") != null; }, "the victory screen");
		DungeonRunner.ContinuePastTheVictoryAndTheReport();
	}

	private static void TapButton(ELROREL.UIButton button)
	{
		// The tap goes in as the OnClick a click would send. DontRequireReceiver keeps a button
		// with no handler from raising an error.
		button.unityWidget.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		// One frame so each tap lands before the next, or four taps could count as fewer.
		GameRunner.Step(1);
	}
}
