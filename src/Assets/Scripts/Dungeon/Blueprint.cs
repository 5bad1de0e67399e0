// a room blueprint as read from its .blueprint file: size in tiles, doors, tile events and the figures standing in it
public class Blueprint
{
	private int m_width;
	private int m_height;
	private BlueprintDoorList m_doors = new BlueprintDoorList();
	private NSArray m_tileEvents;
	private NSArray m_units;

	/// <summary>
	/// A width or height of zero or less becomes 3. For example, a blueprint with width 0 and
	/// height 5 is read as 3 by 5.
	/// </summary>
	public Blueprint(NSMutableDictionary dict)
	{
		m_width = dict.objectForKey("width").intValue();
		m_height = dict.objectForKey("height").intValue();
		if (m_width <= 0)
		{
			m_width = 3;
		}
		if (m_height <= 0)
		{
			m_height = 3;
		}

		// The doors entry is optional, and each of its elements is read as one door dictionary.
		NSArray doors = (NSArray)dict.objectForKey("doors");
		if (doors != null)
		{
			foreach (NSMutableDictionary doorDict in doors)
			{
				m_doors.Add(new BlueprintDoor(doorDict));
			}
		}
		// Every blueprint ends up with both doors. A missing entrance goes in the middle of the
		// first row, so width 5 gives (2,0). A missing exit goes in the middle of the last row, so
		// width 5 and height 4 give (2,3).
		if (getDoor(eDoorside.eEntrance) == null)
		{
			m_doors.Add(new BlueprintDoor(eDoorside.eEntrance, m_width / 2, 0));
		}
		if (getDoor(eDoorside.eExit) == null)
		{
			m_doors.Add(new BlueprintDoor(eDoorside.eExit, m_width / 2, m_height - 1));
		}

		m_tileEvents = (NSArray)dict.objectForKey("tile_events");
		m_units = (NSArray)dict.objectForKey("units");
	}

	public int getWidth()
	{
		return m_width;
	}

	public int getHeight()
	{
		return m_height;
	}

	/// <summary>
	/// If two doors share a side, the first one added wins.
	/// </summary>
	public BlueprintDoor getDoor(eDoorside side)
	{
		foreach (BlueprintDoor door in m_doors)
		{
			if (door.getSide() == side)
			{
				return door;
			}
		}
		return null;
	}

	// each: csid (CharacterSheets id), x, y (the tile) and player (ePlayerType)
	public NSArray getUnits()
	{
		return m_units;
	}

	/// <summary>
	/// Linear search where the first entry matching both x and y wins. A result of 0 means no
	/// events at all, or none on that tile.
	/// </summary>
	public int getTileEventID(int x, int y)
	{
		if (m_tileEvents == null)
		{
			return 0;
		}
		foreach (NSMutableDictionary tileEvent in m_tileEvents)
		{
			if (tileEvent.objectForKey("x").intValue() == x && tileEvent.objectForKey("y").intValue() == y)
			{
				return tileEvent.objectForKey("event_id").intValue();
			}
		}
		return 0;
	}
}
