/*
 * Plays a unit's death and then removes it from play. performMechanic pushes the state. onPush
 * marks the unit's combat report as not survived and picks the critical or normal death animation.
 * Animation events award gold once for AI-controlled owners, record the kill and pop the state.
 * onPop takes the unit off the board, re-checks pinning for enemy neighbours and asks
 * CombatManager to check for the end of combat.
 */
using System;

public class UnitStateDeath : IUnitState
{
	/// <summary>
	/// Splits the work so the gold award and the rest of the death handling happen on separate
	/// animation events.
	/// </summary>
	private bool			m_hasAwardedGold;
	// Unit State Registration
	private static IUnitStateRegistrar s_registrar = new IUnitStateRegistrar( getNameStatic(), create, null, null );

	public UnitStateDeath(NSMutableDictionary dict) : base(dict)
	{
		m_hasAwardedGold = false;
	}

	public static IUnitState create(NSMutableDictionary dict)
	{
		return new UnitStateDeath(dict);
	}

	public static string getNameStatic()
	{
		return "death";
	}
	public override string getNameIUnitState()
	{
		return getNameStatic();
	}
	public override bool respondsToIUnitState(string typeName)
	{
		if(typeName.Equals(getNameStatic()) == true)
		{
			return true;
		}
		return base.respondsToIUnitState(typeName);
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	public override void onAnimationEvent(AnimationEvent eventVar)
	{
		// For AI-controlled owners, the first event only awards gold and returns; the achievement,
		// local-player handling and pop wait for the next event. Other owners go straight to those
		// steps.
		if ( ( m_hasAwardedGold == false ) && ( getOwner().getOwner().getAIController() != null ) )
		{
			UnitCombatReport report = CombatManager.it().getCombatReportForUnit ( getOwner() );
			
			float goldMultiplier = ( report != null ) ? report.getGoldMultiplier() : 1.0f;
			goldMultiplier *= Math.Max(1, GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder).objectForKey("loot_multiplier").intValue());
			// Gold is the CSID's unit value × the report multiplier (1.0 without a report) ×
			// loot_multiplier floored at 1, then truncated. For example, value 15, multiplier 1.5
			// and loot_multiplier 0 give 15 × 1.5 × 1 = 22.5, awarded as 22.
			int goldToAward = (int)( GlobalMembersDungeonHelper.getUnitValue(getOwner().getOwner().getCSID()) * goldMultiplier );
			
			OverlayWalletCounter overlay = (OverlayWalletCounter)OverlayManager.it().getComponent(OverlayComponentType.eOverlayWalletCounter);
			overlay.displayGoldGiveoverSeconds(goldToAward, 1.0f);
			AudioManager.it().playSFX ( GlobalMembersMetaGameEnums.s_hud_gold, eAudioChannel.eAudioChannelUI, false );
			CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1.0f, UIColor.yellowColor, 1.0f, NSString.stringWithFormat("+%i %", goldToAward, Localisation.GetLocalisedString("LOC_GOLD")));
			
			m_hasAwardedGold = true;
			return;
		}
		AchievementManager.it().eventTriggered(eAchievementEvent.eUnitKilled, getOwner());

    if ( getOwner().getOwner().isLocalPlayer() )
    {
      sendLocalyticWarriorDeath();
      // On hardcore difficulty the local player's dead warrior is also saved.
      if ( Adventure.it().getDifficulty() == eDifficulty.eDifficultyHardcore )
      {
        GlobalMembersWarriorHelper.SaveDeadWarrior( getOwner() );
      }
    }

		getOwner().popState(this);
	}

	public override void onPush()
	{
		base.onPush();
		
		UnitCombatReport report = CombatManager.it().getCombatReportForUnit ( getOwner() );
		if ( report != null )
		{
			report.setSurvived(false);
		}
		UnitTalentGetHit talent = getOwner().getGetHitTalent();
		// critical_death is used only when the last hit was critical and the unit has that
		// animation.
		if ( ( talent != null ) && ( talent.getlastHitWasCritical() == true ) && ( getOwner().hasAnimation ( "critical_death" ) ) )
		{// Death animation, not floorshit animation
			getOwner().requestAnimation( "critical_death", false, 1.0f);
		}
		else
		{// Death animation, not floorshit animation
			getOwner().requestAnimation( "death", false, 1.0f);
		}
		
		getOwner().setTarget(null);
	}

	public override void onPop()
	{
		base.onPop();
		getOwner().prepareForDeath();
		
		IStand stand = getOwner().getStand();
		// Room and adjacent units are read before removeFromBoard, because an unplaced stand
		// reports no neighbours.
		DungeonRoom room = stand.getRoom ( );
		UnitList unitList = new UnitList();
		stand.getListOfAdjacentUnits(unitList);
		
		if(stand.isPlaced())
		{
			stand.removeFromBoard();
		}
		
		if ( room != null )
		{
			// Uses the room captured before removal, whether or not the stand was placed.
			room.removeUnit ( getOwner ( ) );
		}
		
		ePlayerType ownerPlayerType = getOwner().getPlayerType();
		foreach(var unit in unitList)
		{
			// Only pinned enemy neighbours re-check their pinning now that this unit is gone.
			if (!GlobalMembersBoardColourAsset.areEnemies(unit.getPlayerType(), ownerPlayerType))
			{
				continue;
			}
			IUnitSkillMove unitSkillMove = (IUnitSkillMove)unit.getTalent(IUnitSkillMove.getNameStatic());
			if(unitSkillMove != null && unitSkillMove.isPinned())
			{
				unitSkillMove.checkForPinning(false);
			}
		}		
		// Requested last, after the unit has left the board.
		CombatManager.it().requestCheckForEndOfCombat();
	}

	public override bool rollForMechanic()
	{
		// Death always goes ahead once triggered.
		return true;
	}
	
	public override void performMechanic()
	{
		getOwner().pushState(this);
	}

	public override bool destroyOnPop()
	{
		return true;
	}
  private void sendLocalyticWarriorDeath()
  {
	  NSMutableDictionary temp = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_currentQuestInfo);
	  DictionaryValueItem questIDValueItem = temp.objectForKey("current_quest_id");
	
	  int turnCount = Dungeon.it().getTurnCount();
	  int roomsRevealed = Dungeon.it().getRoomsRevealedCount();
	  UnitTalentGetHit getHitTalent = getOwner().getGetHitTalent();
	  int attackerCSID = getHitTalent.getLastAttackerCSID();
    int diff = (int) Adventure.it().getDifficulty();
    int warriorTypeId = (int) getOwner().getWarriorTypeID();
    int level = getOwner().getLevel();
	  NSDictionary warriorDeadDict = 
	    NSDictionary.dictionaryWithObjectsAndKeys(
	      GlobalMembersMetaGameEnums.s_warriorTypeNames[warriorTypeId], "warrior type", level, "warrior level",
	      questIDValueItem, "quest id", turnCount, "turns", roomsRevealed, "rooms revealed", attackerCSID, "attcker CSID", diff, "difficulty", null);
  }
};
