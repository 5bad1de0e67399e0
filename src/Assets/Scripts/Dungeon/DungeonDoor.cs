using UnityEngine;

// the way between two rooms: a tile on each side
public class DungeonDoor
{
	private DungeonTile m_fromTile;
	private DungeonTile m_toTile;

	public DungeonDoor(DungeonTile fromTile, DungeonTile toTile)
	{
		m_fromTile = fromTile;
		m_toTile = toTile;
	}

	public DungeonTile getFromTile()
	{
		return m_fromTile;
	}

	public DungeonTile getToTile()
	{
		return m_toTile;
	}

	public bool joins(DungeonTile a, DungeonTile b)
	{
		return (a == m_fromTile && b == m_toTile) || (a == m_toTile && b == m_fromTile);
	}

	// the point halfway between the two tiles
	public Vector4 getPosition()
	{
		Vector4 a = m_fromTile.getPosition();
		Vector4 b = m_toTile.getPosition();
		return new Vector4((a.x + b.x) * 0.5f, (a.y + b.y) * 0.5f, 0, 1);
	}
}
