// a door in a room blueprint: the tile, in the room's own coordinates, that leads out of the room
public class BlueprintDoor
{
	private eDoorside m_side;
	private int m_x;
	private int m_y;

	public BlueprintDoor(eDoorside side, int x, int y)
	{
		m_side = side;
		m_x = x;
		m_y = y;
	}

	public BlueprintDoor(NSMutableDictionary dict)
	{
		m_side = (eDoorside)dict.objectForKey("side").intValue();
		m_x = dict.objectForKey("x").intValue();
		m_y = dict.objectForKey("y").intValue();
	}

	public eDoorside getSide()
	{
		return m_side;
	}

	public int getX()
	{
		return m_x;
	}

	public int getY()
	{
		return m_y;
	}
}
