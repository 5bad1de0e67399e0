/*
 * The local player's turn. It keeps one selected unit per selection type and routes each tap first
 * to the selected friend's displayed options, then to whatever unit lies under the tap. Friendly
 * selections show that unit's options while it is idle. The options are hidden while the state is
 * suspended and shown again on resume or when the unit goes back to idle. Each update shows the
 * end turn and menu buttons unless a defeat has been detected. endTurn moves on to the turn-end
 * state only when nothing is animating.
 */
using UnityEngine;

// the player's turn: tap a warrior to select it, tap again to use the options its talents show; the end turn button finishes
public class DungeonStatePlayerTurn : DungeonState
{
	private static DungeonStateRegistrar s_registrar = new DungeonStateRegistrar(DungeonStatePlayerTurn.getNameStatic(), new DungeonStateCreationFunction(DungeonStatePlayerTurn.create), null, null);

	/// <summary>
	/// One slot per selection type, indexed by the eSelectionType value; the friend and enemy slots
	/// are used here.
	/// </summary>
	private Unit[] m_selectedUnits = new Unit[(int)eSelectionType.eSelectionTypeLast];

	public DungeonStatePlayerTurn(NSMutableDictionary dict) : base(dict)
	{
	}

	public static DungeonState create(NSMutableDictionary dict)
	{
		return new DungeonStatePlayerTurn(dict);
	}

	public static string getNameStatic()
	{
		return "playerturn";
	}

	public override string getNameDungeonState()
	{
		return DungeonStatePlayerTurn.getNameStatic();
	}

	public override bool respondsToDungeonState(string typeName)
	{
		if (!typeName.Equals(DungeonStatePlayerTurn.getNameStatic()))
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

	// the game is saved as each of the player's turns begins (a loaded dungeon starts where its save was made)
	public override void onPush()
	{
		base.onPush();
		// Saving is skipped while the dungeon is loading, so restoring a save does not write a new
		// one straight away.
		if (!Dungeon.it().isLoading())
		{
			SaveGameManager.it().saveGame();
		}
	}

	public override void onPop()
	{
		// Both selections are cleared before the pop, so no options or selection panel carry over
		// into the next state.
		deselectUnit(eSelectionType.eFriend, false);
		deselectUnit(eSelectionType.eEnemy, false);
		base.onPop();
	}

	public override void onSuspend()
	{
		base.onSuspend();
		// The selection is kept while suspended and only its options are hidden, so resume can
		// show them again.
		Unit selected = m_selectedUnits[(int)eSelectionType.eFriend];
		if (selected != null)
		{
			selected.stopDisplayingOptions();
		}
	}

	public override void onResume()
	{
		base.onResume();
		Unit selected = m_selectedUnits[(int)eSelectionType.eFriend];
		if (selected != null && selected.isAlive() && selected.isPlaced())
		{
			selected.startDisplayingOptions();
		}
		else
		{
			// A dead or unplaced unit is dropped here without updating the overlay slot.
			m_selectedUnits[(int)eSelectionType.eFriend] = null;
		}
	}

	public override void update(float timeStep)
	{
		base.update(timeStep);

		// Once a defeat is detected, none of the turn's overlays are shown.
		if (GlobalMembersDungeonHelper.checkForDungeonDefeated())
		{
			return;
		}

		OverlayManager.it().showComponent(OverlayComponentType.eOverlayEndTurnButton);
		OverlayManager.it().showComponent(OverlayComponentType.eOverlayMainMenuButton);
		if (m_selectedUnits[(int)eSelectionType.eFriend] != null)
		{
			OverlayManager.it().showComponent(OverlayComponentType.eOverlaySelectedUnit);
		}
	}

	public override bool onTap(Vector4 worldPos)
	{
		Unit selected = m_selectedUnits[(int)eSelectionType.eFriend];
		// The selected friend's options get the tap first; only if they do not use it is the tap
		// treated as picking a unit.
		if (selected != null && selected.isDisplayingOptions() && selected.onTap(worldPos))
		{
			return true;
		}

		Unit tapped = Dungeon.it().getUnitFromWorldPosition(worldPos);
		if (tapped == null)
		{
			// Returning false reports that the tap hit neither options nor a unit.
			return false;
		}
		if (tapped.getPlayerType() == ePlayerType.ePlayerLocal)
		{
			selectUnit(tapped);
		}
		else
		{
			selectUnit(tapped);
		}
		return true;
	}

	public void selectUnit(Unit unit)
	{
		if (unit == null)
		{
			return;
		}
		// Any unit that is not the local player's goes into the enemy slot.
		selectUnit(unit.getPlayerType() != ePlayerType.ePlayerLocal ? eSelectionType.eEnemy : eSelectionType.eFriend, unit);
	}

	public void selectUnit(eSelectionType selectionType, Unit unit)
	{
		if (unit == null)
		{
			return;
		}
		if (selectionType == eSelectionType.eEnemy)
		{
			// An enemy selection only fills the slot and the panel; no options are shown for it.
			m_selectedUnits[(int)eSelectionType.eEnemy] = unit;
			showSelection(unit, eSelectionType.eEnemy);
			return;
		}

		Unit previous = m_selectedUnits[(int)eSelectionType.eFriend];
		// The previous friend's options are hidden only when a different unit is chosen, so
		// tapping the same unit again keeps its options up.
		if (previous != null && previous != unit)
		{
			previous.stopDisplayingOptions();
		}
		m_selectedUnits[(int)eSelectionType.eFriend] = unit;
		showSelection(unit, eSelectionType.eFriend);

		// A busy unit gets its options later, through onUnitReturnedToIdle.
		if (unit.isIdle() && !unit.isDisplayingOptions())
		{
			unit.startDisplayingOptions();
		}
	}

	public void deselectUnit(eSelectionType selectionType, bool keepDisplayingOptions)
	{
		Unit selected = m_selectedUnits[(int)selectionType];
		if (selected == null)
		{
			return;
		}
		// Passing true clears the selection but leaves the unit's options on screen.
		if (!keepDisplayingOptions && selected.isDisplayingOptions())
		{
			selected.stopDisplayingOptions();
		}
		m_selectedUnits[(int)selectionType] = null;

		OverlaySelectedUnit overlay = (OverlaySelectedUnit)OverlayManager.it().getComponent(OverlayComponentType.eOverlaySelectedUnit);
		if (overlay != null)
		{
			overlay.deselectUnitForSlot(selectionType);
		}
	}

	private void showSelection(Unit unit, eSelectionType selectionType)
	{
		OverlaySelectedUnit overlay = (OverlaySelectedUnit)OverlayManager.it().getComponent(OverlayComponentType.eOverlaySelectedUnit);
		if (overlay != null)
		{
			overlay.selectUnitforSlot(unit, selectionType);
		}
	}

	public Unit getSelectedUnit(eSelectionType selectionType)
	{
		return m_selectedUnits[(int)selectionType];
	}

	// a unit finished what it was doing: show the selected unit's options again
	public void onUnitReturnedToIdle(Unit unit)
	{
		// Units other than the selected friend are ignored, so only the selection's options come
		// back.
		if (unit != m_selectedUnits[(int)eSelectionType.eFriend])
		{
			return;
		}
		if (unit.isAlive() && unit.isPlaced())
		{
			unit.startDisplayingOptions();
		}
		else
		{
			deselectUnit(eSelectionType.eFriend, false);
		}
	}

	public void endTurn()
	{
		// A request made while the dungeon or the choreographer is busy is ignored, not queued.
		if (!Dungeon.it().isIdle() || !Choreographer.it().isIdle())
		{
			return;
		}
		Dungeon.it().replaceState(DungeonStatePlayerTurnEnd.getNameStatic());
	}
}
