/*
 * Shows a tutorial banner whose text, follow-on tutorial, dismiss condition, time limit and
 * portrait flags come from a row of the Tutorials table, looked up by ID. setupWithMessage loads
 * that row and applies controller aliases to the text. It also records baselines (selected unit
 * position, wizard wind power) and saves the state under "tutorial" in the dungeon blackboard
 * folder. Each frame, gameUpdate updates visibility, advances the timer and tests the dismiss
 * condition, calling nextMessage when the condition is met. nextMessage and dismissMessage stop
 * the display and clear the saved entry. After the timer runs out, gameUpdate sets up the chained
 * tutorial if there is one. checkBlackboardValues restores a saved tutorial by re-running
 * setupWithMessage.
 */
using UnityEngine;
using ExtensionMethods;
using ELROREL;

public class OverlayTutorialBanner: OverlayComponent
{
	#region Fields

	private ELROREL.UILabel m_tutorialLandscapeBannerText;
	private ELROREL.UILabel m_tutorialPortraitBannerText;
	public ELROREL.UILabel m_dismissPrompt;
	private UIImageView m_tutorialLandscapeBannerImage;
	private UIImageView m_tutorialPortraitBannerImage;
	private UIImageView m_tutorialPortraitBannerBackingImage;
	private bool m_displaying;
	private bool m_showInPortrait;
	private bool m_updateInPortrait;
	/// <summary>
	/// Orientation captured at init and setup; gameUpdate reads it again while it is still
	/// eDeviceOrientationNone.
	/// </summary>
	private GameDeviceOrientation m_gameOrientation;
	private int m_currentTutorialID;
	/// <summary>
	/// Zero means no chained tutorial follows; gameUpdate and nextMessage both test for this.
	/// </summary>
	private int m_nextTutorialID;
	/// <summary>
	/// Baseline for the SpellCast condition: the grey wizard's wind power plus additional power at
	/// setup time; the condition dismisses once the current total falls below this value.
	/// </summary>
	private int m_remainingWOP;
	/// <summary>
	/// Seconds left before the Time condition fires. A table value of 0 becomes float.MaxValue.
	/// After dismissal, nextMessage reuses this field as the delay before the chained tutorial.
	/// </summary>
	private float m_timeLimit;
	/// <summary>
	/// Position of the selected friendly unit at setup; the Move condition dismisses once that unit
	/// is at least 1 away from it. Only x and y are saved to the blackboard.
	/// </summary>
	private Vector4 m_unitPosition = new Vector4();
	private float m_portraitXPos;
	private float m_portraitBackingXPos;
	private WQTutorialConditions m_dismissCondition;
	/// <summary>
	/// First friendly unit seen selected during gameUpdate; the Portrait condition re-selects it
	/// when nothing is selected.
	/// </summary>
	private Unit mWarrior;
	/// <summary>
	/// Set when joystick button 1 is released while the prompt is visible; it hides the banner
	/// text, image and prompt until the next setup or inventory-stage change.
	/// </summary>
	bool userDismissed;
	/// <summary>
	/// Continuous seconds the options button has been visible and clickable for tutorial 4 on TV;
	/// reset to zero when it is not.
	/// </summary>
	float timeOptionsVisible;
	/// <summary>
	/// Reset to 0 on every setup and set to 2 or 3 by the tutorial 4 branch of gameUpdate; a change
	/// in value triggers a save.
	/// </summary>
	int accessInventoryStage;
	public bool hasShownInventoryMessage;
	public bool hasShownBackMessage;
	public bool hasShownEndTurnMessage;
	/// <summary>
	/// True on TV with a non-remote controller when the prompt was visible this frame or the
	/// previous one, so it stays true for one extra frame after the prompt hides; wasShowingDismiss
	/// holds the previous frame's value.
	/// </summary>
	public bool showingDismiss = false;
	bool wasShowingDismiss = false;
	#endregion

	#region Methods
	
	public override bool IsModal()
	{
		return false;
	}
	
	public virtual void setupWithMessage(int tutorialID)
	{
		// These flags are persisted by saveBlackboard and restored by checkBlackboardValues.
		if(tutorialID == 12)
			hasShownBackMessage = true;
		if(tutorialID == 25 || tutorialID == 6)
			hasShownEndTurnMessage = true;
		
		accessInventoryStage = 0;
		
		// Only row 0 of the result is read for every column below.
		string sql = NSString.stringWithFormat("SELECT * FROM Tutorials WHERE ID=%i", tutorialID);
		SQLResult results = new SQLResult(Database.it().queryDatabase(sql));
		string locId = results.stringForColumn(0, "display_text");
		string display_text = Localisation.GetLocalisedString(locId);
		userDismissed = false;

		// On TV, aliases map phrases in the text to controller-specific wording. The alias choice
		// depends on whether only a remote, only a non-remote controller, or both or neither were
		// found.
		if (GameStartup.tvMode)
		{
			AliasManager.it().setAlias("drag", "long press and move");
			if(GameStartup.remoteFound && !GameStartup.nonRemoteFound)
			{
				AliasManager.it().setAlias("A or Select", Localisation.GetLocalisedString("CONTROLLER_SELECT"));
				AliasManager.it().setAlias("Back button", Localisation.GetLocalisedString("CONTROLLER_BACK_BUTTON"));
			}
			else
			{
				AliasManager.it().setAlias("A or Select", Localisation.GetLocalisedString("CONTROLLER_A_OR_SELECT"));
				AliasManager.it().setAlias("Back button", Localisation.GetLocalisedString("CONTROLLER_BACK_OR_B_BUTTON"));
			}
			if(GameStartup.remoteFound && !GameStartup.nonRemoteFound)
				AliasManager.it().setAlias("Back or X button", Localisation.GetLocalisedString("CONTROLLER_BACK_BUTTON"));
			else if(GameStartup.nonRemoteFound && !GameStartup.remoteFound)
				AliasManager.it().setAlias("Back or X button", Localisation.GetLocalisedString("CONTROLLER_X_BUTTON"));
			else
				AliasManager.it().setAlias("Back or X button", Localisation.GetLocalisedString("CONTROLLER_BACK_OR_X_BUTTON"));
			// A "_CONTROLLER" variant replaces the text when the string table has one; the next
			// two checks may then append to the text or replace it again.
			if(StringTable.ContainsKey(locId+"_CONTROLLER"))
				display_text = Localisation.GetLocalisedString(locId+"_CONTROLLER");
			if(tutorialID == 25 && GameStartup.nonRemoteFound)
				display_text += Localisation.GetLocalisedString(locId+"_CONTROLLER_HOLD");
			if(tutorialID == 22 && GameStartup.nonRemoteFound)
				display_text = Localisation.GetLocalisedString(locId+"_CONTROLLER_X");
		}
		else
			AliasManager.it().setAlias("drag", "drag");
		// Aliases are substituted when the text is set, so both labels get the same final text.
		m_tutorialLandscapeBannerText.setText(AliasManager.replaceAliasesStatic(display_text));
		m_tutorialPortraitBannerText.setText(AliasManager.replaceAliasesStatic(display_text));
		
		m_currentTutorialID = tutorialID;
		m_nextTutorialID = results.intForColumn(0, "chained_tutorial");
		m_dismissCondition = (WQTutorialConditions)results.intForColumn(0, "dismiss_condition");
		// Any non-zero column value counts as true.
		m_showInPortrait = results.intForColumn(0, "show_in_portrait") != 0;
		m_updateInPortrait = results.intForColumn(0, "update_in_portrait") != 0;

		m_gameOrientation = GameOrientationControl.it().getDeviceOrientation();
		OverlayCharacterView charView = (OverlayCharacterView)OverlayManager.it().getComponent(OverlayComponentType.eOverlayCharacterView);
		bool isCharViewShowing = charView != null && charView.state == OverlayComponentState.eOverlayComponentShowing;
		// The banner is hidden while the character view is showing unless show_in_portrait is set;
		// the image uses alpha 0.5 on phone UI.
		m_tutorialLandscapeBannerText.alpha = (isCharViewShowing && !m_showInPortrait) ? 0f : 1f;
		m_tutorialLandscapeBannerImage.alpha = (isCharViewShowing && !m_showInPortrait) ? 0f : AssetManager.shouldUsePhoneUI() ? 0.5f : 1f;
		if(m_dismissPrompt != null)
		{
			// The dismiss prompt shows only on TV with a non-remote controller and only when the
			// banner image is visible.
			if(GameStartup.tvMode && GameStartup.nonRemoteFound && m_tutorialLandscapeBannerImage.alpha > 0)
				m_dismissPrompt.alpha = 1;
			else
				m_dismissPrompt.alpha = 0;
		}
		
		m_timeLimit = results.floatForColumn(0, "time_limit");
		
		// A stored limit of 0 means no limit; MaxValue keeps the Time condition from firing.
		if(m_timeLimit == 0)
		{
			m_timeLimit = float.MaxValue;
		}

		m_displaying = true;

		// All tutorial highlights are switched off first and then re-enabled by tutorial ID, but
		// only when a friendly unit is selected during the player turn (ID 5 needs only the player
		// turn).
		OverlaySelectedUnit selectedUnitOverlay = (OverlaySelectedUnit)OverlayManager.it().getComponent(OverlayComponentType.eOverlaySelectedUnit);
		if(selectedUnitOverlay != null)
		{
			selectedUnitOverlay.setEnableAttackTutorialHighlight(false);
			selectedUnitOverlay.setEnableSpellTutorialHighlight(false);
		}
		OverlayCharacterView characterPortraitContainerOverlay = (OverlayCharacterView)(OverlayManager.it().getComponent(OverlayComponentType.eOverlayCharacterView));
		if(characterPortraitContainerOverlay != null)
		{
			characterPortraitContainerOverlay.setEnableTutorialHighlight(false);
		}

		if(Dungeon.isActive())
		{
			DungeonState state = Dungeon.it().getState();
			if(state.getNameDungeonState()==DungeonStatePlayerTurn.getNameStatic()){

				DungeonStatePlayerTurn playerTurnState = (DungeonStatePlayerTurn)state;
				Unit unit = playerTurnState.getSelectedUnit(eSelectionType.eFriend);
				if(unit != null)
				{
					m_unitPosition = unit.getPosition();

					if(selectedUnitOverlay != null)
					{
						if(tutorialID == 24)
							selectedUnitOverlay.setEnableAttackTutorialHighlight(true);
						if(tutorialID == 15)
							selectedUnitOverlay.setEnableSpellTutorialHighlight(true);
						if(tutorialID == 37)
							selectedUnitOverlay.setEnableJournalTutorialHighlight(true);
					}
				}
				if(characterPortraitContainerOverlay != null && tutorialID == 5)
					characterPortraitContainerOverlay.setEnableTutorialHighlight(true);
			}
		}
		
		// If the grey wizard is not found, the previous baseline value is kept.
		if(Adventure.isActive())
		{
			Unit u = Adventure.it().getParty().getWarriorUnit(WQWarriorType.eWQWarriorGreyWizard);
			if(u != null)
			{
				m_remainingWOP = u.getPowerStore() != null ? (u.getPowerStore().getWindPower() + u.getPowerStore().getAdditionalPower()) : 0;
			}
		}
		
		// Saving last means a restore re-runs setup with the same ID and flags.
		saveBlackboard();
	}
	
	/// <summary>
	/// Replaces the whole "tutorial" entry in the dungeon folder with a fresh dictionary; only x
	/// and y of the unit position are stored.
	/// </summary>
	void saveBlackboard()
	{
		NSMutableDictionary savedDict = new NSMutableDictionary();
		savedDict.setObjectforKey(m_currentTutorialID, "tutorial_current_tutorial");
		savedDict.setObjectforKey(m_remainingWOP, "remaining_wop");
		savedDict.setObjectforKey(m_unitPosition.x, "unit_position_x");
		savedDict.setObjectforKey(m_unitPosition.y, "unit_position_y");
		savedDict.setObjectforKey(hasShownBackMessage, "hasShownBackMessage");
		savedDict.setObjectforKey(hasShownEndTurnMessage, "hasShownEndTurnMessage");
		savedDict.setObjectforKey(hasShownInventoryMessage, "hasShownInventoryMessage");
		NSMutableDictionary folder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder);
		folder.setObjectforKey(savedDict, "tutorial");
	}
	
	/// <summary>
	/// With a chained tutorial, the timer is set to hideAnimationDuration (0.5 s from init), so
	/// gameUpdate waits that long before setting up the next one. Without one, the timer is left as
	/// it is and nothing follows.
	/// </summary>
	public virtual void nextMessage()
	{
		if(m_nextTutorialID != 0)
			m_timeLimit = hideAnimationDuration;
		dismissMessage();
	}
	
	/// <summary>
	/// Clearing the saved entry stops a later restore from reopening this tutorial; a chained setup
	/// saves a new entry.
	/// </summary>
	public virtual void dismissMessage()
	{
		m_displaying = false;
		clearTutorialBlackboard();
	}
	
	/// <summary>
	/// Resets to not displaying, then restores only when a saved entry exists and the dungeon is
	/// flagged as a tutorial dungeon. The flags are restored before setupWithMessage runs. Setup
	/// may overwrite the restored wind-power baseline and unit position with live values.
	/// </summary>
	public virtual void checkBlackboardValues()
	{
		NSMutableDictionary gameFolder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder);
		NSMutableDictionary savedDict = (NSMutableDictionary)gameFolder.objectForKey("tutorial");
		DictionaryValueItem isTutorialDungeon = gameFolder.objectForKey("is_tutorial_dungeon");
		
		m_displaying = false;
		m_nextTutorialID = 0;
		m_currentTutorialID = 0;
		if(savedDict != null && isTutorialDungeon.boolValue())
		{
			int tutorial_id = savedDict.objectForKey("tutorial_current_tutorial").intValue();
			m_remainingWOP = savedDict.objectForKey("remaining_wop").intValue();
			m_unitPosition.x = savedDict.objectForKey("unit_position_x").floatValue();
			m_unitPosition.y = savedDict.objectForKey("unit_position_y").floatValue();
			
			hasShownBackMessage = savedDict.objectForKey("hasShownBackMessage").boolValue();
			hasShownEndTurnMessage = savedDict.objectForKey("hasShownEndTurnMessage").boolValue();
			hasShownInventoryMessage = savedDict.objectForKey("hasShownInventoryMessage").boolValue();
			
			setupWithMessage(tutorial_id);
		}
	}
	
	public virtual void clearTutorialBlackboard()
	{
		NSMutableDictionary gameFolder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder);
		gameFolder.removeObjectForKey("tutorial");
	}
	
	/// <summary>
	/// Only the Tap condition advances on a tap; the Tap case in gameUpdate never sets
	/// shouldDismiss.
	/// </summary>
	public virtual void onTapped()
	{
		if(m_dismissCondition == WQTutorialConditions.eWQTutorialConditionTap)
		{
			nextMessage();
		}
	}
	
	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
	{
		if(base.initWithViewofType(view, theType) != null)
		{
			showAnimation = OverlayAnimation.eOverlayAnimationFade;
			hideAnimation = OverlayAnimation.eOverlayAnimationFade;
			showAnimationDuration = 0.5f;
			hideAnimationDuration = 0.5f;
			isPortrait = false;
			
			// Records the portrait banner's starting x positions from the current frames.
			m_portraitXPos = m_tutorialPortraitBannerImage.frame.origin.x;
			m_portraitBackingXPos = m_tutorialPortraitBannerBackingImage.frame.origin.x;
			
			m_gameOrientation = GameOrientationControl.it().getDeviceOrientation();
			// Every label and image starts fully transparent until setup or gameUpdate sets its
			// alpha.
			m_tutorialLandscapeBannerText.alpha = 0;
			m_tutorialPortraitBannerText.alpha = 0;
			m_tutorialLandscapeBannerImage.alpha = 0;
			m_tutorialPortraitBannerImage.alpha = 0;
			m_tutorialPortraitBannerBackingImage.alpha = 0;
		}
		
		return this;
	}
	
	public override void dealloc()
	{
		m_tutorialLandscapeBannerText.release();
		m_tutorialPortraitBannerText.release();
		
		m_tutorialLandscapeBannerImage.release();
		m_tutorialPortraitBannerImage.release();
		m_tutorialPortraitBannerBackingImage.release();
		
		base.dealloc();
	}
	
	public override void hide()
	{
		base.hide();
		// Hiding also removes the saved entry, so a hidden banner is not restored.
		clearTutorialBlackboard();
	}
	
	public override void gameUpdate(float timeStep) 
	{
		// The dismiss flag is computed before the early return, so it is refreshed every frame
		// even outside a tutorial dungeon.
		showingDismiss = false;
		if(m_dismissPrompt != null)
		{
			bool currentlyShowing = m_tutorialLandscapeBannerText.alpha > 0 && m_dismissPrompt.alpha > 0;
			if(GameStartup.tvMode && GameStartup.nonRemoteFound)
			{
				if(currentlyShowing || wasShowingDismiss)
					showingDismiss = true;
			}
			wasShowingDismiss = currentlyShowing;
		}
		
		NSMutableDictionary gameFolder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder);
		DictionaryValueItem isTutorialDungeon = gameFolder.objectForKey("is_tutorial_dungeon");
		
		// Outside an active tutorial dungeon nothing else runs, and the timer does not advance.
		if(!Dungeon.isActive() || !isTutorialDungeon.boolValue())
			return;
		
		if(m_gameOrientation == GameDeviceOrientation.eDeviceOrientationNone)
		{
			m_gameOrientation = GameOrientationControl.it().getDeviceOrientation();
		}
		
		OverlayCharacterView charView = (OverlayCharacterView)OverlayManager.it().getComponent(OverlayComponentType.eOverlayCharacterView);
		bool isCharViewShowing = charView != null && charView.state == OverlayComponentState.eOverlayComponentShowing;
		// Same visibility rule as setup, with the addition that a user dismissal also hides the
		// banner.
		m_tutorialLandscapeBannerText.alpha = (isCharViewShowing && !m_showInPortrait) || userDismissed ? 0f : 1f;
		m_tutorialLandscapeBannerImage.alpha = (isCharViewShowing && !m_showInPortrait) || userDismissed ? 0f : AssetManager.shouldUsePhoneUI() ? 0.5f : 1f;
		if(m_dismissPrompt != null)
		{
			// The prompt is visible only on TV with a non-remote controller, when
			// DungeonCrawler.Active or the character view is showing, and only if the banner
			// itself is not hidden.
			if(GameStartup.tvMode)
			{
				if(DungeonCrawler.Active || isCharViewShowing)
				{
					if(GameStartup.nonRemoteFound)
						m_dismissPrompt.alpha = (isCharViewShowing && !m_showInPortrait) || userDismissed ? 0 : 1;
					else
						m_dismissPrompt.alpha = 0;
				}
				else
					m_dismissPrompt.alpha = 0;
			}
			else
				m_dismissPrompt.alpha = 0;
			if(Input.GetKeyUp(KeyCode.JoystickButton1) && m_dismissPrompt.alpha > 0)
				userDismissed = true;
		}
		
		// The timer counts down every frame, but adding timeStep back below pauses it while the
		// character view is open and update_in_portrait is off; for example, a 3 s limit stays at
		// 3 s until that view closes.
		m_timeLimit -= timeStep;
		
		if(m_displaying)
		{
			if(isCharViewShowing && !m_updateInPortrait)
			{
				m_timeLimit += timeStep;
				return;
			}
			
			// For tutorial 5 the portrait highlight is switched off and on again every frame while
			// displaying, which re-applies it.
			if(m_currentTutorialID == 5)
			{
				OverlayCharacterView characterPortraitContainerOverlay;
				characterPortraitContainerOverlay = (OverlayCharacterView)OverlayManager.it().getComponent(OverlayComponentType.eOverlayCharacterView);
				characterPortraitContainerOverlay.setEnableTutorialHighlight(false);
				characterPortraitContainerOverlay.setEnableTutorialHighlight(true);
			}
			
			// The show request is repeated every frame while displaying.
			OverlayManager.it().showComponent(OverlayComponentType.eOverlayTutorialBanner);
		}
		else
		{
			// Once dismissed, this branch waits for the timer to reach zero and then sets up the
			// chained tutorial; after nextMessage with a 0.5 s hide duration, the next message
			// appears about 0.5 s later.
			if(m_timeLimit > 0)
				return;
			
			if(m_nextTutorialID != 0)
				setupWithMessage(m_nextTutorialID);
			
			return;
		}
		
		// For tutorial 15, the spell highlight follows whether the selected friendly unit is the
		// grey wizard.
		if(m_currentTutorialID == 15)
		{
			bool isWizardSelected = false;
			DungeonState state = Dungeon.it().getState();
			if(state.getNameDungeonState()==DungeonStatePlayerTurn.getNameStatic()){
				
				DungeonStatePlayerTurn playerTurnState = (DungeonStatePlayerTurn)state;
				Unit unit = playerTurnState.getSelectedUnit(eSelectionType.eFriend);
				isWizardSelected = unit != null && unit.getWarriorTypeID() == WQWarriorType.eWQWarriorGreyWizard;
			}
			
			OverlaySelectedUnit selectedUnit = (OverlaySelectedUnit)OverlayManager.it().getComponent(OverlayComponentType.eOverlaySelectedUnit);
			
			if(selectedUnit!=null)
			{
				selectedUnit.setEnableSpellTutorialHighlight(isWizardSelected);
			}
		}

		// mWarrior is captured once, from the first friendly unit seen selected during the player
		// turn.
		if(mWarrior == null && Dungeon.isActive())
		{
			DungeonState state = Dungeon.it().getState();
			if(state != null && state.getNameDungeonState() == DungeonStatePlayerTurn.getNameStatic())
			{
				DungeonStatePlayerTurn playerTurnState = (DungeonStatePlayerTurn)state;
				Unit unit = playerTurnState.getSelectedUnit(eSelectionType.eFriend);
				if(unit != null)
				{
					mWarrior = unit;
				}
			}
		}
		
		bool shouldDismiss = false;
		// Cases that read Dungeon state rely on the earlier return, which guarantees an active
		// dungeon.
		switch(m_dismissCondition)
		{
		case WQTutorialConditions.eWQTutorialConditionTap:
			break;
		case WQTutorialConditions.eWQTutorialConditionTime:
			// Fires when the countdown reaches zero; a limit stored as 0 became MaxValue and does
			// not fire.
			shouldDismiss = m_timeLimit <= 0;
			break;
		case WQTutorialConditions.eWQTutorialConditionSelect:
		{
			DungeonState state = Dungeon.it().getState();
			if(state.getNameDungeonState()==DungeonStatePlayerTurn.getNameStatic()){
				DungeonStatePlayerTurn playerTurnState = (DungeonStatePlayerTurn)state;
				shouldDismiss = playerTurnState.getSelectedUnit(eSelectionType.eFriend) != null;
			}
			break;
		}
		case WQTutorialConditions.eWQTutorialConditionDeselect:
		{
			DungeonState state = Dungeon.it().getState();
			if(state.getNameDungeonState()==DungeonStatePlayerTurn.getNameStatic()){
				DungeonStatePlayerTurn playerTurnState = (DungeonStatePlayerTurn)state;
				shouldDismiss = playerTurnState.getSelectedUnit(eSelectionType.eFriend) == null;
			}
			break;
		}
		case WQTutorialConditions.eWQTutorialConditionPlayerEndTurn:
		{
			DungeonState state = Dungeon.it().getState();
			string name = state.getNameDungeonState();
			// The player's turn counts as ended once the state is either the enemy turn or combat
			// complete.
			shouldDismiss = name == DungeonStateEnemyTurn.getNameStatic() || name == DungeonStateCombatComplete.getNameStatic();
			break;
		}
		case WQTutorialConditions.eWQTutorialConditionEnemyEndTurn:
		{
			DungeonState state = Dungeon.it().getState();
			string name = state.getNameDungeonState();
			shouldDismiss = name == DungeonStatePlayerTurn.getNameStatic() || name == DungeonStateCombatComplete.getNameStatic();
			break;
		}
		case WQTutorialConditions.eWQTutorialConditionCombatComplete:
		{
			DungeonState state = Dungeon.it().getState();
			shouldDismiss = state.getNameDungeonState() == DungeonStateCombatComplete.getNameStatic();
			break;
		}
		case WQTutorialConditions.eWQTutorialConditionPortrait:
			
			// Dismisses as soon as the character view shows; until then, the remembered warrior is
			// re-selected whenever no friendly unit is selected.
			shouldDismiss = isCharViewShowing;
			if(!shouldDismiss)
			{
				DungeonState state = Dungeon.it().getState();
				
				if(state.getNameDungeonState() == DungeonStatePlayerTurn.getNameStatic())
				{
					DungeonStatePlayerTurn playerTurnState = (DungeonStatePlayerTurn)state;
					if(playerTurnState.getSelectedUnit(eSelectionType.eFriend) == null)
					{
						playerTurnState.selectUnit(eSelectionType.eFriend, mWarrior);	
					}
				}
			}
			
			break;
		case WQTutorialConditions.eWQTutorialConditionLandscape:
			shouldDismiss = !isCharViewShowing;
			break;
		case WQTutorialConditions.eWQTutorialConditionAttack:
		{
			DungeonState state = Dungeon.it().getState();
			string name = state.getNameDungeonState();
			if (name == DungeonStatePlayerTurn.getNameStatic()) 
			{
				DungeonStatePlayerTurn playerTurnState = (DungeonStatePlayerTurn)state;
				Unit unit = playerTurnState.getSelectedUnit(eSelectionType.eFriend);
				// Dismisses once the selected unit has fewer melee or ranged attacks remaining
				// than its property value; for example, eAttacks 2 with 1 remaining dismisses.
				// Combat complete also dismisses.
				shouldDismiss = unit != null && (unit.getAttacksRemaining() < unit.getProperty(eCharacterProperty.eAttacks) || unit.getRangedAttacksRemaining() < unit.getProperty(eCharacterProperty.eRangedAttacks));
			}
			else if(name == DungeonStateCombatComplete.getNameStatic())
			{
				shouldDismiss = true;
			}
			break;
		}
		case WQTutorialConditions.eWQTutorialConditionAllAttacksUsed:
		{
			DungeonState state = Dungeon.it().getState();
			string name = state.getNameDungeonState();
			if (name == DungeonStatePlayerTurn.getNameStatic()) {
			
				DungeonStatePlayerTurn playerTurnState = (DungeonStatePlayerTurn)state;
				Unit unit = playerTurnState.getSelectedUnit(eSelectionType.eFriend);
				// Only melee attacks are counted here: dismisses when none remain, or when combat
				// is complete.
				shouldDismiss = unit != null && unit.getAttacksRemaining() == 0;
			} 
			else if(name == DungeonStateCombatComplete.getNameStatic())
			{
				shouldDismiss = true;
			}
			break;
		}
		case WQTutorialConditions.eWQTutorialConditionMove:
		{
			DungeonState state = Dungeon.it().getState();
			if (state.getNameDungeonState() == DungeonStatePlayerTurn.getNameStatic()) 
			{

				DungeonStatePlayerTurn playerTurnState = (DungeonStatePlayerTurn)state;
				Unit unit = playerTurnState.getSelectedUnit(eSelectionType.eFriend);
				// A missing selected unit counts as distance 0, so it never dismisses; a unit
				// moved 1 or more from the baseline does.
				float distance = unit!=null ? VectorMathHelpers.Vector4Distance(m_unitPosition, unit.getPosition()) : 0;
				shouldDismiss = distance >= 1;
			
			}
			break;
		}
		case WQTutorialConditions.eWQTutorialConditionHealWizard:
		{
			Party wqAPI_party = Adventure.it().getParty();
			Unit wizard = wqAPI_party.getWarriorUnit(WQWarriorType.eWQWarriorGreyWizard);
			// Dismisses when the wizard is alive and has a wounds value above 5.
			shouldDismiss = wizard.isAlive() && wizard.getWounds() > 5;
			break;
		}
		case WQTutorialConditions.eWQTutorialConditionJournalOpened:
		{
			OverlayComponent journal = OverlayManager.it().getComponent(OverlayComponentType.eOverlayJournal);
			// Dismisses only while the journal is in its transition-to-show state, not once it is
			// fully shown.
			shouldDismiss = journal != null && journal.state == OverlayComponentState.eOverlayComponentTransitionToShow;
		}
			break;
		case WQTutorialConditions.eWQTutorialConditionJournalClosed:
		{
			OverlayComponent journal = OverlayManager.it().getComponent(OverlayComponentType.eOverlayJournal);
			shouldDismiss = journal != null && journal.state == OverlayComponentState.eOverlayComponentTransitionToHide;
		}
			break;
		case WQTutorialConditions.eWQTutorialConditionWoMInfoOpened:
		{
			OverlayComponent talent = OverlayManager.it().getComponent(OverlayComponentType.eOverlayTalent);
			shouldDismiss = talent != null && talent.state == OverlayComponentState.eOverlayComponentTransitionToShow;
		}
			break;
		case WQTutorialConditions.eWQTutorialConditionWoMInfoClosed:
		{
			OverlayComponent talent = OverlayManager.it().getComponent(OverlayComponentType.eOverlayTalent);
			// Same transition-state rule as the journal, applied to the talent overlay closing.
			shouldDismiss = talent != null && talent.state == OverlayComponentState.eOverlayComponentTransitionToHide;
		}
			break;
		case WQTutorialConditions.eWQTutorialConditionEquipHammer:
		{
			Party wqAPI_party = Adventure.it().getParty();
			InventoryFixedSize wqAPI_stash = wqAPI_party.getStash();
			int length = wqAPI_stash.getTotalSlots();
			bool foundHammer = false;
			// Scans the stash until it finds an item with template 308; dismisses once no such
			// item is left in the stash.
			for(int i = 0; i < length; i++)
			{
				ItemSlot slot = wqAPI_stash.getItemSlot(i);
				ItemInstance item = slot != null ? slot.getItem() : null;
				foundHammer = item != null ? item.getItemTemplateID() == 308 : false;
				if(foundHammer)
				{
					break;
				}
			}
			shouldDismiss = !foundHammer;
			break;
		}
		case WQTutorialConditions.eWQTutorialConditionSpellCast:
		{
			Unit u = Adventure.it().getParty().getWarriorUnit(WQWarriorType.eWQWarriorGreyWizard);
			if(u != null)
			{
				int currentWOP = u.getPowerStore() != null ? (u.getPowerStore().getWindPower() + u.getPowerStore().getAdditionalPower()) : 0;
				// Dismisses once the wizard's wind power plus additional power drops below the
				// baseline captured at setup.
				shouldDismiss = currentWOP < m_remainingWOP;
			}
			break;
		}
		case WQTutorialConditions.eWQTutorialConditionSpellSelected:
		{
			Unit u = Adventure.it().getParty().getWarriorUnit(WQWarriorType.eWQWarriorGreyWizard);
			shouldDismiss = u != null && u.isdisplayingNonAutomaticOptions();
			break;
		}
		case WQTutorialConditions.eWQTutorialConditionOnSwipe:
		{
			OverlaySelectedUnit selectedUnit = (OverlaySelectedUnit)OverlayManager.it().getComponent(OverlayComponentType.eOverlaySelectedUnit);
			if(selectedUnit != null)
			{
				shouldDismiss = selectedUnit.isShowingTalentSelector();
			}
			break;
		}
		case WQTutorialConditions.eWQTutorialConditionOnSelectWizard:
		{
			DungeonState state = Dungeon.it().getState();
			if(state.getNameDungeonState()==DungeonStatePlayerTurn.getNameStatic()){
				
				DungeonStatePlayerTurn playerTurnState = (DungeonStatePlayerTurn)state;
				Unit unit = playerTurnState.getSelectedUnit(eSelectionType.eFriend);
				shouldDismiss = unit != null && unit.getWarriorTypeID() == WQWarriorType.eWQWarriorGreyWizard;
			}
			break;
		}
		// Event, like Tap, never dismisses from this switch.
		case WQTutorialConditions.eWQTutorialConditionEvent:
			break;
		}
		
		// On dismissal nextMessage runs; otherwise the tutorial 4 TV branch may update the text.
		if(shouldDismiss)
		{
			nextMessage();
		}
		else if (GameStartup.tvMode && m_currentTutorialID == 4)
		{
			OverlayMainMenuButton overlayMainMenu = (OverlayMainMenuButton)OverlayManager.it().getComponent(OverlayComponentType.eOverlayMainMenuButton);
			if (overlayMainMenu != null && overlayMainMenu.m_optionsButton.IsVisibleAndClickable())
			{
				timeOptionsVisible += Time.deltaTime;
				if (timeOptionsVisible > 0.5f)
				{
					int previousStage = accessInventoryStage;
					accessInventoryStage = DungeonCrawler.Active ? 2 : 3;
					if(DungeonCrawler.Active)
						hasShownBackMessage = true;
					else
						hasShownInventoryMessage = true;
					string msg = AliasManager.replaceAliasesStatic(Localisation.GetLocalisedString("TUTORIAL_INVENTORY_CONTROLLER_"+(DungeonCrawler.Active ? "2" : "3")));
					if(!DungeonCrawler.Active && GameStartup.nonRemoteFound)
						msg += Localisation.GetLocalisedString("TUTORIAL_INVENTORY_CONTROLLER_4");
					m_tutorialLandscapeBannerText.setText(msg);
					if(accessInventoryStage != previousStage)
					{
						userDismissed = false;
						saveBlackboard();
					}
				}
			}
			else
				timeOptionsVisible = 0;
		}
	}
	#endregion
}
