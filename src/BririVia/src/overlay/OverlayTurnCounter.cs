/*
 * Counts dungeon turns down to a target turn and then fires an event chain. This non-modal overlay
 * can show the turns left. The target is kept as an absolute turn number, the current turn count
 * plus the requested turns, and the turns left are recomputed from Dungeon's turn count on every
 * update. The target turn, the event ID and the silent flag are mirrored in a "turn_counter"
 * dictionary in the dungeon blackboard folder, which checkTurnCounterStatus reads back. An option
 * can delay firing until the dungeon is in its enemy-turn state.
 */
using UnityEngine;
using ELROREL;
using ExtensionMethods;

public class OverlayTurnCounter : OverlayComponent {
	private ELROREL.UILabel m_turnsRemaining;
	private int m_turnToExecuteEvent;
	private int m_eventID;
	private bool m_isCounting;
	private bool m_isSilent;
	private bool m_fireAtEndOfPlayerTurn;

	public OverlayTurnCounter() {
	}

	public override bool IsModal ()
	{
		return false;
	}

	/// <summary>
	/// If the blackboard has no "turn_counter" entry, counting stops and the label reads "0".
	/// </summary>
	public virtual void checkTurnCounterStatus() {
		NSMutableDictionary dungeonFolder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder);
		NSMutableDictionary turnCounter = dungeonFolder.objectForKey("turn_counter").pointerValue() as NSMutableDictionary;

		if (turnCounter != null) {
			m_isCounting = true;
			m_turnToExecuteEvent = (turnCounter.objectForKey("turn_counter_turns_to_execute_event")).intValue();
			m_eventID = (turnCounter.objectForKey("turn_counter_event_to_trigger")).intValue();
			m_isSilent = (turnCounter.objectForKey("turn_counter_is_silent")).boolValue();
		}else {
			m_isCounting = false;
			m_isSilent = false;
			m_turnToExecuteEvent = - 1;
			m_turnsRemaining.text = "0";
		}

	}


	public virtual void removeTurnCounterFolderFromBlackboard() {
		NSMutableDictionary dungeonFolder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder);
		dungeonFolder.removeObjectForKey("turn_counter");
	}


	/// <summary>
	/// Turns the relative count into an absolute target. For example, at turn 12 with turns 3 the
	/// target is 15, and at turn 14 getTurnsRemaining returns 1.
	/// </summary>
	public virtual void setTurnCounterplayEventIDisSilentfireEndOfPlayerturn(int turns, int eventID, bool isSilent, bool fireEndOfPlayerturn) {

		int turnsMinusPlayerTurn = Dungeon.it().getTurnCount();
		m_turnToExecuteEvent = turnsMinusPlayerTurn + turns;
		m_eventID = eventID;
		m_isCounting = true;
		m_isSilent = isSilent;
		m_fireAtEndOfPlayerTurn = fireEndOfPlayerturn;

		NSMutableDictionary timeCounter = new NSMutableDictionary();
		timeCounter.setObjectforKey(m_turnToExecuteEvent, "turn_counter_turns_to_execute_event");
		timeCounter.setObjectforKey(m_eventID, "turn_counter_event_to_trigger");
		timeCounter.setObjectforKey(m_isSilent, "turn_counter_is_silent");
		NSMutableDictionary dungeonFolder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder);
		dungeonFolder.setObjectforKey(timeCounter, "turn_counter");
	}


	public virtual void stopCounting() {
		m_isCounting = false;
	}

	public virtual int getTurnsRemaining() {
		int turnsMinusPlayerTurn = Dungeon.it().getTurnCount();
		return m_turnToExecuteEvent - turnsMinusPlayerTurn;
	}

	public override void dealloc() {
		m_turnsRemaining.release();

		base.dealloc();
	}

	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType) {
		if (base.initWithViewofType(view, theType) != null) {
			name = "OverlayTurnCounter";
			showAnimation = OverlayAnimation.eOverlayAnimationFade;
			hideAnimation = OverlayAnimation.eOverlayAnimationFade;
			showAnimationDuration = 0.25f;
			hideAnimationDuration = 0.25f;
			m_isCounting = false;
			m_isSilent = false;
		}

		return this;
	}

	/// <summary>
	/// Leaving the dungeon stops the counting but keeps the blackboard entry.
	/// </summary>
	public override void gameUpdate(float timeStep) {
		if (!m_isCounting) {
			return;
		}
		
		if (!Dungeon.isActive()) {
			m_isCounting = false;
			return;
		}

		if (!m_isSilent) {
			OverlayManager.it().showComponent(OverlayComponentType.eOverlayTurnCounter);
		}

		int turnsRemaining = getTurnsRemaining();

		// On interface idioms other than iPhone, the localised word for turns is added after the
		// number.
		if (DeviceSettings.it().getInterfaceIdiom() != TargetIdiom.iPhone) 
		{
			m_turnsRemaining.text = NSString.stringWithFormat("%i %", turnsRemaining, Localisation.GetLocalisedString("LOC_TURNS"));
		} else {
			m_turnsRemaining.text = NSString.stringWithFormat("%i", turnsRemaining);
		}
		
		DungeonState currentDungeonState = Dungeon.it().getState();
		string stateName = currentDungeonState.getNameDungeonState();
		// The player's turn counts as finished when the current dungeon state has the enemy-turn
		// state's name.
		bool playerTurnCompleted = (stateName == DungeonStateEnemyTurn.getNameStatic());
		
		// When the count reaches zero or below, the counter fires right away unless it is set to
		// wait for the end of the player's turn. The blackboard entry is removed before the event
		// is requested.
		if (turnsRemaining <= 0) {
			if(!m_fireAtEndOfPlayerTurn || playerTurnCompleted){
				m_isCounting = false;
				removeTurnCounterFolderFromBlackboard();
				EventManager.it().requestEventChain(m_eventID);
			}
		}
	}
}
