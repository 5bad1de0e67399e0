// the end of the dungeon: victory (the objective room won) or defeat is shown, or the end of the campaign after the last quest; continuing after a victory hands out the XP of the dungeon's fights, then the party returns to the map
public class DungeonStateDungeonFinished : DungeonState
{
	private static DungeonStateRegistrar s_registrar = new DungeonStateRegistrar(DungeonStateDungeonFinished.getNameStatic(), new DungeonStateCreationFunction(DungeonStateDungeonFinished.create), null, null);

	private enum eFinishedStage
	{
		eShowResult,
		eRewardXP,
		eLeaving
	}

	private eFinishedStage m_stage;
	private bool m_victorious;

	public DungeonStateDungeonFinished(NSMutableDictionary dict) : base(dict)
	{
	}

	public static DungeonState create(NSMutableDictionary dict)
	{
		return new DungeonStateDungeonFinished(dict);
	}

	public static string getNameStatic()
	{
		return "dungeonfinished";
	}

	public override string getNameDungeonState()
	{
		return DungeonStateDungeonFinished.getNameStatic();
	}

	public override bool respondsToDungeonState(string typeName)
	{
		if (!typeName.Equals(DungeonStateDungeonFinished.getNameStatic()))
			return base.respondsToDungeonState(typeName);
		return true;
	}

	public override bool broadcastOnPush()
	{
		return true;
	}

	public override bool broadcastOnPop()
	{
		return true;
	}

	public override void onPush()
	{
		base.onPush();

		// won when the objective room's completion events marked its fight complete (event 85) and a warrior still
		// stands; an escape is a loss
		UnitGroup playerGroup = Dungeon.it().getPlayerUnitGroup();
		m_victorious = false;
		if (playerGroup != null && GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder).objectForKey("combat_complete").boolValue())
		{
			for (int i = 0, imax = playerGroup.getUnitCount(); i < imax; ++i)
			{
				if (playerGroup.getUnit(i).isAlive())
				{
					m_victorious = true;
				}
			}
		}
		m_stage = eFinishedStage.eShowResult;

		// the story quest the dungeon was made for is complete once won; the last quest won ends the campaign: the victory
		// screen, then the XP report, then the map
		int questID = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_currentQuestInfo).objectForKey("current_quest_id").intValue();
		if (m_victorious && questID > 0)
		{
			GlobalMembersQuestHelper.setQuestStatus(questID, WQQuestStatus.eQuestCompleted);
			GlobalMembersQuestHelper.setQuestCompleteFlag(questID, true);
		}
		if (m_victorious && questID == 35)
		{
			m_stage = eFinishedStage.eRewardXP;
			Dungeon.it().pushState(DungeonStateFactory.it().createObject(DungeonStateGameFinished.getNameStatic()));
			return;
		}

		OverlayGamesdayEnd overlay = (OverlayGamesdayEnd)OverlayManager.it().getComponent(OverlayComponentType.eOverlayGamesdayEnd);
		if (overlay == null)
		{
			onContinueTapped();
			return;
		}
		overlay.dungeonState = this;
		if (m_victorious)
		{
			overlay.setToVictoriousScreen();
		}
		else
		{
			overlay.setToDefeatedScreen(false);
		}
		overlay.enableContinue();
	}

	public override void update(float timeStep)
	{
		base.update(timeStep);

		if (m_stage == eFinishedStage.eShowResult)
		{
			OverlayManager.it().showComponent(OverlayComponentType.eOverlayGamesdayEnd);
		}
	}

	public override void onResume()
	{
		base.onResume();

		if (m_stage == eFinishedStage.eRewardXP)
		{
			leaveDungeon();
		}
	}

	public void onContinueTapped()
	{
		if (m_stage != eFinishedStage.eShowResult)
		{
			return;
		}

		if (m_victorious)
		{
			m_stage = eFinishedStage.eRewardXP;
			Dungeon.it().pushState(DungeonStateFactory.it().createObject(DungeonEventRewardXP.getNameStatic()));
		}
		else
		{
			leaveDungeon();
		}
	}

	public void onReplayTapped()
	{
		if (m_stage == eFinishedStage.eLeaving)
		{
			return;
		}
		m_stage = eFinishedStage.eLeaving;

		GameViewOptions options = GameViewOptions.optionsWithName("DungeonController");
		options.objectVar = Dungeon.it().getStartDictionary().copyMutableDeep();
		GameViewInit init = new GameViewInit("DungeonController", "StandardLoadingController", options);
		GameControl.it().swapGameView(init, 0.5f);
	}

	private void leaveDungeon()
	{
		m_stage = eFinishedStage.eLeaving;

		// the map's exit and outro states read how the dungeon went
		NSMutableDictionary transition = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder);
		transition.setObjectforKey(NSNumber.numberWithBool(m_victorious), "is_success");
		transition.setObjectforKey(NSNumber.numberWithBool(m_victorious), "was_success");

		GameViewOptions options = GameViewOptions.optionsWithName("Meta Game Controller");
		GameViewInit init = new GameViewInit("MetaGameController", "StandardLoadingController", options);
		GameControl.it().swapGameView(init, 0.5f);
	}
}
