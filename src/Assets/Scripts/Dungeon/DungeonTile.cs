/*
 * Represents one board square: its world coordinates, the room it belongs to, the stand of any
 * unit on it and an optional event ID. Neighbour lookups go through Dungeon.it().getTileAt, and
 * they only cross into another room where this tile's room has a door joining the two tiles. The
 * adjacent-unit checks are built on those lookups. triggerEvent clears the tile's event, writes
 * the tile position to the dungeon blackboard, has the room record the event as used and then
 * requests the event chain.
 */
using UnityEngine;

// one square of the board, a unit wide, at whole-number world coordinates
public class DungeonTile
{
	/// <summary>
	/// Indexed by the eDirection value; any index outside the arrays gives no neighbour.
	/// </summary>
	private static readonly int[] s_directionX = new int[] { 0, 1, 0, -1, 1, 1, -1, -1 };
	private static readonly int[] s_directionY = new int[] { 1, 0, -1, 0, 1, -1, -1, 1 };

	private DungeonRoom m_room;
	private int m_x;
	private int m_y;
	private StandST m_stand;
	/// <summary>
	/// 0 means the tile has no event.
	/// </summary>
	private int m_eventID;

	public DungeonTile(DungeonRoom room, int x, int y, int eventID)
	{
		m_room = room;
		m_x = x;
		m_y = y;
		m_eventID = eventID;
	}

	public int getX()
	{
		return m_x;
	}

	public int getY()
	{
		return m_y;
	}

	public Vector4 getPosition()
	{
		return new Vector4(m_x, m_y, 0, 1);
	}

	public DungeonRoom getRoom()
	{
		return m_room;
	}

	public void setStand(StandST stand)
	{
		m_stand = stand;
	}

	public StandST getStand()
	{
		return m_stand;
	}

	public Unit getUnit()
	{
		// A tile without a stand counts as empty; getRandomEmptyTile relies on this.
		if (m_stand == null)
		{
			return null;
		}
		return m_stand.getOwner();
	}

	// the tile next to this one; walls stop the way into another room except through a door
	public DungeonTile getNeighbour(eDirection direction)
	{
		int index = (int)direction;
		if (index < 0 || index >= s_directionX.Length)
		{
			return null;
		}
		DungeonTile tile = Dungeon.it().getTileAt(m_x + s_directionX[index], m_y + s_directionY[index]);
		if (tile == null)
		{
			return null;
		}
		if (tile.m_room != m_room && !m_room.isDoorBetween(this, tile))
		{
			return null;
		}
		return tile;
	}

	public bool hasAdjacentEnemiesForPlayer(ePlayerType playerType)
	{
		for (int i = 0; i < (int)eDirection.eDirectionLast; ++i)
		{
			DungeonTile tile = getNeighbour((eDirection)i);
			Unit unit = (tile != null) ? tile.getUnit() : null;
			// Dead units count as neither enemies nor friends, here and in the other adjacency and
			// visibility checks.
			if (unit != null && unit.isAlive() && GlobalMembersBoardColourAsset.areEnemies(playerType, unit.getPlayerType()))
			{
				return true;
			}
		}
		return false;
	}

	public bool hasAdjacentFriendsForPlayer(ePlayerType playerType)
	{
		for (int i = 0; i < (int)eDirection.eDirectionLast; ++i)
		{
			DungeonTile tile = getNeighbour((eDirection)i);
			Unit unit = (tile != null) ? tile.getUnit() : null;
			if (unit != null && unit.isAlive() && GlobalMembersBoardColourAsset.areFriends(playerType, unit.getPlayerType()))
			{
				return true;
			}
		}
		return false;
	}

	public bool hasVisibleEnemiesForPlayer(ePlayerType playerType)
	{
		UnitList unitList = new UnitList();
		// The line-of-sight helper fills unitList with the units visible from this tile.
		GlobalMembersLosHelper.getVisibleUnits(this, unitList);
		foreach (Unit unit in unitList)
		{
			if (unit.isAlive() && GlobalMembersBoardColourAsset.areEnemies(playerType, unit.getPlayerType()))
			{
				return true;
			}
		}
		return false;
	}

	public int getEventID()
	{
		return m_eventID;
	}

	// fires the tile's event once, telling the event where it happened
	public void triggerEvent()
	{
		if (m_eventID == 0)
		{
			return;
		}
		// The event ID is cleared before anything else runs, so a repeated trigger of this tile
		// returns at the check above.
		int eventID = m_eventID;
		m_eventID = 0;

		NSMutableDictionary blackboard = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder);
		// The position is written before the chain is requested, so it is already on the
		// blackboard when the request is made.
		blackboard.setObjectforKey(NSNumber.numberWithFloat(m_x), "tile_event_position_x");
		blackboard.setObjectforKey(NSNumber.numberWithFloat(m_y), "tile_event_position_y");

		m_room.onTileEventTriggered(this);
		EventManager.it().requestEventChain(eventID);
	}
}
