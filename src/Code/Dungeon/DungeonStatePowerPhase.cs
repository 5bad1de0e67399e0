/*
 * Runs the start-of-turn power phase as a dungeon state. On push it fills the power store of each
 * living, placed player unit whose store appears in this phase, and shows overlay notifications.
 * It then rolls to decide whether an unexpected event follows. Update holds the phase for a
 * minimum time and until the dungeon is idle with no current event. It then either pushes a
 * random-event state aimed at the first placed player unit's room, or replaces itself with the
 * player's turn.
 */
using UnityEngine;

// start of each turn: the warriors' power stores are filled and rolled; a roll of 1 brings an unexpected event
public class DungeonStatePowerPhase : DungeonState
{
	private static DungeonStateRegistrar s_registrar = new DungeonStateRegistrar(DungeonStatePowerPhase.getNameStatic(), new DungeonStateCreationFunction(DungeonStatePowerPhase.create), null, null);

	/// <summary>
	/// Minimum seconds on screen, measured by m_timer from onPush.
	/// </summary>
	private const float c_minimumDuration = 1.0f;
	private float m_timer;
	/// <summary>
	/// Set in onPush and cleared before the event state is pushed. When that state pops, the next
	/// idle update moves on to the player turn instead of pushing a second event.
	/// </summary>
	private bool m_unexpectedEvent;

	public DungeonStatePowerPhase(NSMutableDictionary dict) : base(dict)
	{
	}

	public static DungeonState create(NSMutableDictionary dict)
	{
		return new DungeonStatePowerPhase(dict);
	}

	public static string getNameStatic()
	{
		return "powerphase";
	}

	public override string getNameDungeonState()
	{
		return DungeonStatePowerPhase.getNameStatic();
	}

	public override bool respondsToDungeonState(string typeName)
	{
		if (!typeName.Equals(DungeonStatePowerPhase.getNameStatic()))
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
		m_timer = 0;

		OverlayPowerPhase overlay = (OverlayPowerPhase)OverlayManager.it().getComponent(OverlayComponentType.eOverlayPowerPhase);
		if (overlay != null)
		{
			overlay.reset();
		}

		UnitGroup playerGroup = Dungeon.it().getPlayerUnitGroup();
		if (playerGroup != null)
		{
			for (int i = 0, imax = playerGroup.getUnitCount(); i < imax; ++i)
			{
				Unit unit = playerGroup.getUnit(i);
				UnitTalentPowerStore powerStore = unit.getPowerStore();
				// Units without a store, dead or unplaced units, and stores not shown in this
				// phase are skipped. They get no fill and no notification.
				if (powerStore == null || !unit.isAlive() || !unit.isPlaced() || !powerStore.getAppearsDuringPowerPhase())
				{
					continue;
				}
				powerStore.fillWithPower();
				if (overlay != null)
				{
					overlay.showNotificationForStore(powerStore);
				}
			}
		}
		if (overlay != null)
		{
			overlay.showNotificationForStartOfTurn();
		}

		// On turn 0 the && short-circuits, so no die is rolled and no event can happen.
		m_unexpectedEvent = Dungeon.it().getTurnCount() > 0 && Dungeon.it().rollD6() == 1;
	}

	public override void update(float timeStep)
	{
		base.update(timeStep);

		m_timer += timeStep;
		if (m_timer < c_minimumDuration || !Dungeon.it().isIdle() || EventManager.it().getCurrentEvent() != null)
		{
			return;
		}

		if (m_unexpectedEvent)
		{
			m_unexpectedEvent = false;

			DungeonRoom targetRoom = null;
			UnitGroup playerGroup = Dungeon.it().getPlayerUnitGroup();
			// With no placed unit the event dictionary carries no target room.
			Unit unit = (playerGroup != null) ? playerGroup.getFirstPlacedUnit() : null;
			if (unit != null)
			{
				targetRoom = unit.getRoom();
			}

			NSMutableDictionary eventDict = new NSMutableDictionary();
			eventDict.setObjectforKey(DungeonStateRandomEvent.getNameStatic(), "type");
			if (targetRoom != null)
			{
				eventDict.setObjectforKey(NSValue.valueWithPointer(targetRoom), IEvent.s_targetRoom);
			}
			// Pushed over this state rather than replacing it, so the power phase resumes once the
			// event state is popped.
			Dungeon.it().pushState(DungeonStateFactory.it().createObject(eventDict));
			return;
		}

		// Replaces the power phase, so it is not left under the player turn.
		Dungeon.it().replaceState(DungeonStatePlayerTurn.getNameStatic());
	}
}
