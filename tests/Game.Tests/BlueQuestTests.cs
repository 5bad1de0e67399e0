using System;
using UnityEngine;
using Xunit;
using static MapRunner;

// Blue quests: offered when the party leaves a settlement, the gold put up chosen on the reels, finished with the reward.
public class BlueQuestTests
{
	[Fact]
	public void LeavingASettlementOffersABlueQuestAndFinishingItHandsTheReward()
	{
		BootToSettlement("Blue Quest Party");
		BlueQuestStatus blueQuest = Adventure.it().getMapStatus().getBlueQuestStatus();
		Assert.Equal(BlueQuestState.eBlueQuestUndiscovered, blueQuest.getBlueQuestState());

		Adventure.it().getParty().getWallet().addGold(100); // a new party has none

		// leaving the village: after the routes the map checks the blue quest and offers one, for the vault (60)
		GameRunner.Tap("m_GoAdventuringButton");
		GameRunner.StepUntil(delegate { return ShownView() is EventViewTextLarge; }, 600, "the blue quest offer");
		Assert.Equal("new_blue_quest", TopState());
		Assert.Equal("A Job at the Gate", ((EventViewTextLarge)ShownView()).m_head.text);
		Assert.Equal(60, blueQuest.getBlueQuestLocationID());

		// the party takes the job and puts up 40 of its 100 gold on the reels (units, tens, hundreds): it leaves the wallet
		int purse = Adventure.it().getParty().getWallet().getGold();
		GameRunner.Tap("m_button");
		GameRunner.StepUntil(delegate { return ShownView() is EventViewSelectGold; }, 100, "the reels");
		EventViewSelectGold reels = (EventViewSelectGold)ShownView();
		Assert.Equal(purse.ToString(), reels.m_playerGold.text);
		for (int i = 0; i < 4; ++i)
		{
			TapButton(reels.m_plusButtons.objectAtIndex(1));
		}
		GameRunner.Tap("m_button");
		GameRunner.StepUntil(delegate { return TopState() == "user_active"; }, 600, "the map again");
		Assert.Equal(BlueQuestState.eBlueQuestDiscovered, blueQuest.getBlueQuestState());
		Assert.Equal(purse - 40, Adventure.it().getParty().getWallet().getGold());
		int reward = blueQuest.getReward();
		Assert.True(reward >= 80, "reward " + reward);

		// the vault's dungeon won (its outro set), the map finishes the blue quest: the reward is paid
		int gold = Adventure.it().getParty().getWallet().getGold();
		GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder).setObjectforKey(1, "outro_event_id");
		MapScreen.it().pushState(MetaGameStateFactory.it().createObject("finished_blue_quest"));
		GameRunner.StepUntil(delegate { return ShownView() is EventViewTextLarge; }, 100, "the blue quest's end");
		Assert.Equal("The Job Done", ((EventViewTextLarge)ShownView()).m_head.text);
		Assert.Equal(gold + reward, Adventure.it().getParty().getWallet().getGold());
		GameRunner.Tap("m_button");
		GameRunner.StepUntil(delegate { return TopState() == "user_active"; }, 100, "the map again");
		Assert.Equal(BlueQuestState.eBlueQuestOutOfTime, blueQuest.getBlueQuestState());
	}

	private static void TapButton(ELROREL.UIButton button)
	{
		button.unityWidget.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		GameRunner.Step(1);
	}

	private static EventView ShownView()
	{
		IEventWithView withView = (EventManager.isActive() ? EventManager.it().getCurrentEvent() : null) as IEventWithView;
		return withView == null || !withView.m_view.unityWidget.gameObject.activeInHierarchy ? null : withView.m_view;
	}
}
