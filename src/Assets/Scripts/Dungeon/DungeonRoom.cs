/*
 * Builds one room from its dictionary and blueprint and lays out a DungeonTile for every blueprint
 * cell, at world coordinates offset by the room's origin. Rooms are built in a chain: the
 * constructor needs the previous room to place this one, and connectTo joins an exit tile to the
 * next room's entrance tile with one DungeonDoor kept by both rooms. Tiles are stored row by row,
 * so index y * width + x is used both by getLocalTile and in "used_tile_events". The room also
 * keeps the units standing in it, and prepareForSave copies the revealed flag back into the
 * dictionary.
 */
using UnityEngine;

// a room (or corridor, corner, junction) laid on the board from its blueprint
public class DungeonRoom
{
	private int m_index;
	private NSMutableDictionary m_dictionary;
	private Blueprint m_blueprint;
	/// <summary>
	/// World coordinates of local tile (0, 0); every tile position and getTransform are offset by
	/// them.
	/// </summary>
	private int m_originX;
	private int m_originY;
	private DungeonTileList m_tiles = new DungeonTileList();
	private DungeonDoorList m_doors = new DungeonDoorList();
	/// <summary>
	/// addUnit keeps this list free of duplicates.
	/// </summary>
	private UnitList m_units = new UnitList();
	private bool m_revealed;

	public DungeonRoom(int index, NSMutableDictionary dict, DungeonRoom previousRoom)
	{
		m_index = index;
		m_dictionary = dict;
		m_blueprint = new Blueprint(dict);
		m_revealed = dict.objectForKey("revealed").boolValue();

		// rooms follow one another northwards, each entrance just past the exit of the room before
		int entranceX = m_blueprint.getDoor(eDoorside.eEntrance).getX();
		// The first room is placed so that its entrance lies at world x 0. For example, an
		// entrance at local x 3 gives origin (-3, 0).
		if (previousRoom == null)
		{
			m_originX = -entranceX;
			m_originY = 0;
		}
		else
		{
			// This puts the entrance in the same column as the previous exit, one row past the
			// previous room. For example, a previous origin of (-3, 0), exit x 5 and height 8,
			// with this entrance at x 2, give origin (0, 8); both door tiles are then at world x
			// 2.
			m_originX = previousRoom.m_originX + previousRoom.m_blueprint.getDoor(eDoorside.eExit).getX() - entranceX;
			m_originY = previousRoom.m_originY + previousRoom.getHeight();
		}

		NSArray usedEvents = (NSArray)dict.objectForKey("used_tile_events");
		for (int y = 0; y < m_blueprint.getHeight(); ++y)
		{
			for (int x = 0; x < m_blueprint.getWidth(); ++x)
			{
				int eventID = m_blueprint.getTileEventID(x, y);
				// Any tile whose index is listed in "used_tile_events" gets event 0. An event
				// recorded by onTileEventTriggered is therefore not placed again when a room is
				// built from this dictionary.
				if (eventID != 0 && usedEvents != null)
				{
					foreach (object used in usedEvents)
					{
						// This is the row-major index. For example, on a blueprint 6 wide, local
						// tile (2, 1) is index 8.
						if (ExtensionMethods.Extensions.intValue(used) == y * m_blueprint.getWidth() + x)
						{
							eventID = 0;
						}
					}
				}
				m_tiles.Add(new DungeonTile(this, m_originX + x, m_originY + y, eventID));
			}
		}
	}

	public int getIndex()
	{
		return m_index;
	}

	public NSMutableDictionary getDictionary()
	{
		return m_dictionary;
	}

	public DungeonTileList getTiles()
	{
		return m_tiles;
	}

	public int getHeight()
	{
		return m_blueprint.getHeight();
	}

	public WQTileType getRoomType()
	{
		return (WQTileType)m_dictionary.objectForKey("tiletype").intValue();
	}

	public bool getRevealed()
	{
		return m_revealed;
	}

	public void setRevealed(bool revealed)
	{
		m_revealed = revealed;
	}

	public Matrix4x4 getTransform()
	{
		return Matrix4x4.TRS(new Vector3(m_originX, m_originY, 0), Quaternion.identity, Vector3.one);
	}

	public Blueprint getBlueprint()
	{
		return m_blueprint;
	}

	public DungeonTile getLocalTile(int x, int y)
	{
		// Coordinates outside the blueprint give null. getTileFromWorldPosition and connectTo rely
		// on this instead of checking bounds themselves.
		if (x < 0 || y < 0 || x >= m_blueprint.getWidth() || y >= m_blueprint.getHeight())
		{
			return null;
		}
		return m_tiles[y * m_blueprint.getWidth() + x];
	}

	public DungeonTile getTileFromWorldPosition(Vector4 worldPos)
	{
		// World coordinates are rounded to the nearest tile. For example, (0.4, 8.6) with origin
		// (0, 8) gives local tile (0, 1).
		return getLocalTile(Mathf.RoundToInt(worldPos.x) - m_originX, Mathf.RoundToInt(worldPos.y) - m_originY);
	}

	// the next room starts just past this room's exit
	public void connectTo(DungeonRoom next)
	{
		BlueprintDoor exit = m_blueprint.getDoor(eDoorside.eExit);
		BlueprintDoor entrance = next.m_blueprint.getDoor(eDoorside.eEntrance);
		DungeonTile fromTile = getLocalTile(exit.getX(), exit.getY());
		DungeonTile toTile = next.getLocalTile(entrance.getX(), entrance.getY());
		// If either door cell lies outside its blueprint, no door is made, and getNeighbour will
		// not cross between the two rooms.
		if (fromTile == null || toTile == null)
		{
			return;
		}
		DungeonDoor door = new DungeonDoor(fromTile, toTile);
		m_doors.Add(door);
		// The same door goes into both rooms' lists, so isDoorBetween finds it whichever of the
		// two tiles asks.
		next.m_doors.Add(door);
	}

	public bool isDoorBetween(DungeonTile a, DungeonTile b)
	{
		foreach (DungeonDoor door in m_doors)
		{
			if (door.joins(a, b))
			{
				return true;
			}
		}
		return false;
	}

	public DungeonDoor getDoorFromWorldPosition(Vector4 worldPos, float radius)
	{
		foreach (DungeonDoor door in m_doors)
		{
			Vector4 doorPos = door.getPosition();
			float dx = doorPos.x - worldPos.x;
			float dy = doorPos.y - worldPos.y;
			// Squared distances are compared to avoid a square root. The first door within radius
			// of its midpoint is returned, not the nearest one.
			if (dx * dx + dy * dy <= radius * radius)
			{
				return door;
			}
		}
		return null;
	}

	public void addUnit(Unit unit)
	{
		if (!m_units.Contains(unit))
		{
			m_units.Add(unit);
		}
	}

	public void removeUnit(Unit unit)
	{
		m_units.Remove(unit);
	}

	public UnitList getUnitList()
	{
		return m_units;
	}

	public Unit getFirstUnitForPlayerType(ePlayerType playerType)
	{
		foreach (Unit unit in m_units)
		{
			if (unit.getPlayerType() == playerType)
			{
				return unit;
			}
		}
		return null;
	}

	// a room the layout marks as fallen in: nothing can stand there
	public bool getCollapsed()
	{
		return m_dictionary.objectForKey("collapsed").boolValue();
	}

	public DungeonTile getRandomEmptyTile()
	{
		DungeonTileList empty = new DungeonTileList();
		foreach (DungeonTile tile in m_tiles)
		{
			if (tile.getUnit() == null)
			{
				empty.Add(tile);
			}
		}
		// When every tile holds a unit the result is null, and callers must check for it.
		if (empty.Count == 0)
		{
			return null;
		}
		return empty[Dungeon.it().rand() % empty.Count];
	}

	public void onTileEventTriggered(DungeonTile tile)
	{
		// The list is created the first time it is needed. The index stored is the same row-major
		// index the constructor checks against.
		NSMutableArray usedEvents = (NSMutableArray)m_dictionary.objectForKey("used_tile_events");
		if (usedEvents == null)
		{
			usedEvents = new NSMutableArray();
			m_dictionary.setObjectforKey(usedEvents, "used_tile_events");
		}
		usedEvents.addObject(m_tiles.IndexOf(tile));
	}

	public void prepareForSave()
	{
		// Only the revealed flag needs copying here; "used_tile_events" is already written
		// directly into the dictionary.
		m_dictionary.setObjectforKey(m_revealed, "revealed");
	}
}
