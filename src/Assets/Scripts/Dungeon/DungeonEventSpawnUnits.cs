// brings new unit groups ("units") into the target room, shows who arrived and waits for the player to continue
public class DungeonEventSpawnUnits : DungeonStateWithTargetRoom
{
	private static DungeonStateRegistrar s_registrar = new DungeonStateRegistrar(DungeonEventSpawnUnits.getNameStatic(), new DungeonStateCreationFunction(DungeonEventSpawnUnits.create), null, null);

	/// <summary>
	/// Set by continueRequested, or in onPush when there is no spawn overlay; update pops the state
	/// once it is true.
	/// </summary>
	private bool m_continueRequested;

	public DungeonEventSpawnUnits(NSMutableDictionary dict) : base(dict)
	{
	}

	public static new DungeonState create(NSMutableDictionary dict)
	{
		return new DungeonEventSpawnUnits(dict);
	}

	public static new string getNameStatic()
	{
		return "spawnunits";
	}

	public override string getNameDungeonState()
	{
		return DungeonEventSpawnUnits.getNameStatic();
	}

	public override bool respondsToDungeonState(string typeName)
	{
		if (!typeName.Equals(DungeonEventSpawnUnits.getNameStatic()))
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

	// the units are on the board before the dungeon tells the unit groups of this state
	public override void onPush()
	{
		base.onPush();
		m_continueRequested = false;

		// The overlay gets this state and the "group_name" entry before any unit is placed, and
		// onAllUnitsSpawned after all of them are placed.
		OverlaySpawnUnits overlay = (OverlaySpawnUnits)OverlayManager.it().getComponent(OverlayComponentType.eOverlaySpawnUnits);
		if (overlay != null)
		{
			overlay.onUnitsSpawnedWithStateandGroupName(this, (string)m_dictionary.objectForKey("group_name"));
		}

		DungeonRoom room = getTargetRoom();
		// Rooms are tried in this order: the target room, then the room of the player group's
		// first placed unit, then room 0. With no player unit placed, new units go to room 0.
		if (room == null)
		{
			UnitGroup playerGroup = Dungeon.it().getPlayerUnitGroup();
			Unit playerUnit = (playerGroup != null) ? playerGroup.getFirstPlacedUnit() : null;
			room = (playerUnit != null) ? playerUnit.getRoom() : Dungeon.it().getRoom(0);
		}

		// "units" is an array of unit group dictionaries; each group is built from copyMutableDeep
		// of its entry and added to the dungeon before its units are placed.
		NSArray groups = (NSArray)m_dictionary.objectForKey("units");
		if (groups != null)
		{
			foreach (NSMutableDictionary groupDict in groups)
			{
				UnitGroup group = new UnitGroup(groupDict.copyMutableDeep());
				Dungeon.it().addUnitGroup(group);
				for (int i = 0, imax = group.getUnitCount(); i < imax; ++i)
				{
					Unit unit = group.getUnit(i);
					// Units that are already placed keep their tile; when no room can be found,
					// new units are left off the board.
					if (unit.isPlaced() || room == null)
					{
						continue;
					}
					DungeonTile tile = room.getRandomEmptyTile();
					// A full room has no empty tile, so getRandomEmptyTile returns null and that
					// unit stays unplaced.
					if (tile != null)
					{
						((StandST)unit.getStand()).placeOnBoard(tile);
					}
				}
			}
		}

		if (overlay != null)
		{
			overlay.onAllUnitsSpawned();
		}
		else
		{
			// Without an overlay the player has no way to continue, so the state ends on its first
			// update.
			m_continueRequested = true;
		}
	}

	public override void update(float timeStep)
	{
		base.update(timeStep);

		if (m_continueRequested)
		{
			Dungeon.it().popState();
			return;
		}
		OverlayManager.it().showComponent(OverlayComponentType.eOverlaySpawnUnits);
	}

	public void continueRequested()
	{
		m_continueRequested = true;
	}
}
