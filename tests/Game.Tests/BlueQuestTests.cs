using System;
using UnityEngine;
using Xunit;

// Blue quests: offered when the party leaves a settlement, finished with the reward for the gold put up.
public class BlueQuestTests
{
	[Fact]
	public void LeavingASettlementOffersABlueQuestAndFinishingItHandsTheReward()
	{
		BootToSettlement();
		BlueQuestStatus blueQuest = Adventure.it().getMapStatus().getBlueQuestStatus();
		Assert.Equal(BlueQuestState.eBlueQuestUndiscovered, blueQuest.getBlueQuestState());

		// leaving the village: after the routes the map checks the blue quest and offers one, for the vault (60)
		GameRunner.Tap("m_GoAdventuringButton");
		GameRunner.StepUntil(delegate { return ShownView() is EventViewTextLarge; }, 600, "the blue quest offer");
		Assert.Equal("new_blue_quest", TopState());
		Assert.Equal("A Job at the Gate", ((EventViewTextLarge)ShownView()).m_head.text);
		Assert.Equal(60, blueQuest.getBlueQuestLocationID());

		// the party puts up 40 gold and takes the job
		GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_eventGlobals).setObjectforKey(40, "player_select_gold");
		GameRunner.Tap("m_button");
		GameRunner.StepUntil(delegate { return TopState() == "user_active"; }, 600, "the map again");
		Assert.Equal(BlueQuestState.eBlueQuestDiscovered, blueQuest.getBlueQuestState());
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

	private static EventView ShownView()
	{
		IEventWithView withView = (EventManager.isActive() ? EventManager.it().getCurrentEvent() : null) as IEventWithView;
		return withView == null || !withView.m_view.unityWidget.gameObject.activeInHierarchy ? null : withView.m_view;
	}

	// A new game as the opening screen makes it, the map as the code opens it, then the party travels to the
	// village (37) and arrives: the map hands the party to the settlement.
	private static void BootToSettlement()
	{
		GameRunner.BootToOpeningScreen();
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController().isLoaded; }, 300, "the opening screen loaded");
		SaveGameManager.it().setActiveSlot(0);
		NSMutableDictionary dictionary = new NSMutableDictionary();
		dictionary.setObjectforKey("Blue Quest Party", "name");
		dictionary.setObjectforKey(NSNumber.numberWithInt((int)eDifficulty.eDifficultyCasual), "difficulty");
		AchievementManager.it().createNewGame(dictionary);
		Adventure.initialise();
		Adventure.it().createNewGame(dictionary, false);
		Adventure.it().initialiseDependencies();
		GameViewOptions options = GameViewOptions.optionsWithName("Meta Game Controller");
		GameControl.it().swapGameView(new GameViewInit("MetaGameController", "StandardLoadingController", options), 0.0f);
		GameRunner.StepUntil(delegate { return MapScreen.isActive(); }, 300, "the map");
		GameRunner.StepUntil(delegate { return TopState() == "user_active"; }, 600, "the map waiting for the player");
		GameRunner.Step(10);

		TapMapLocation(37);
		GameRunner.Tap("settlementTravelButton");
		GameRunner.StepUntil(delegate { return SettlementScreen.it().isInSettlement(); }, 900, "the settlement's square");
		GameRunner.Step(10);
	}

	// the name of the map state on top of MapScreen's stack
	private static string TopState()
	{
		System.Reflection.FieldInfo field = typeof(MapScreen).GetField("m_stateStack", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		StateStack<IMetaGameState> stack = (StateStack<IMetaGameState>)field.GetValue(MapScreen.it());
		return stack.getSize() > 0 ? stack.getState().getNameIMetaGameState() : null;
	}

	// A tap on the map where the location is drawn, as NGUI hands it on.
	private static void TapMapLocation(int locationID)
	{
		float x = 0, y = 0;
		MapLocationData.it().getMapLocation(locationID).getPosition(ref x, ref y);
		Vector3 viewport = ELROREL.Camera.getActiveCamera().unityCamera.WorldToViewportPoint(new Vector3(x, y, 0));
		UICamera.MouseOrTouch touch = new UICamera.MouseOrTouch();
		touch.pos = new Vector2(viewport.x * DeviceSettings.it().getTouchWidth(), viewport.y * Screen.height);
		UICamera.currentTouch = touch;
		GameRunner.Tap("MapFocus");
		UICamera.currentTouch = null;
		GameRunner.Step(5);
	}
}
