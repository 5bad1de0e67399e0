/*
 * Represents a unit standing on a single dungeon tile. It keeps the tile, that tile's room and the
 * owner's position in step, answers neighbourhood and line-of-sight queries, and round-trips
 * placement through the unit's dictionary. The constructor places the unit from saved x/y and
 * knocked-down keys, and prepareForSave writes them back. placeOnBoard notifies registered
 * listeners after moving. The adjacency, visibility and room queries return false, null or an
 * unchanged list while the stand is unplaced.
 */
using System.Collections.Generic;
using ExtensionMethods;

public class StandST : IStand
{
  private NSMutableDictionary			m_dictionary;
  private List<IStandSTListener>	m_listenerList = new ListHelper<IStandSTListener>();
  private DungeonTile						m_tile;
  /// <summary>
  /// Position reported when unplaced: both coordinates at float.MaxValue.
  /// </summary>
  private static readonly UnityEngine.Vector4 s_offTheMap = new UnityEngine.Vector4(float.MaxValue, float.MaxValue, 0, 1);
  
  public StandST(Unit owner, NSMutableDictionary dict) : base(owner)
  {
    m_dictionary = dict;
    
    m_tile       = null;

    DictionaryValueItem x = dict.objectForKey("x");
    DictionaryValueItem y = dict.objectForKey("y");
    
    // Placed on board
    if ((x != null) && (y != null))
    {
      float fX = x.floatValue();
      float fY = y.floatValue();
      // Saved coordinates are mapped back to a tile; if none matches, the unit stays off the
      // board.
      DungeonTile tile = Dungeon.it().getTileFromWorldPosition(new UnityEngine.Vector4(fX, fY, 0, 1));
      if(tile != null)
      {
        placeOnBoard(tile);
        owner.setPosition(tile.getPosition());
      }
    }
    // Only the key's presence matters, not its value.
    if ( dict.objectForKey ( "knockeddown" ) != null )
    {
      knockDown();
    }    
  }

  public override void Dispose()
  {
    m_dictionary.release();
    base.Dispose();
  }
  
  public override void prepareForSave()
  {
    base.prepareForSave();

    // Unplaced stands drop x and y so that reloading leaves them off the board.
    if (m_tile == null)
    {
      m_dictionary.removeObjectForKey ( "x" );
      m_dictionary.removeObjectForKey ( "y" );
    }
    else
    {
      m_dictionary.setObjectforKey ( NSNumber.numberWithFloat ( m_tile.getPosition().x ), "x" );
      m_dictionary.setObjectforKey ( NSNumber.numberWithFloat ( m_tile.getPosition().y ), "y" );
    }
    if ( isKnockedDown ( ) )
    {
      m_dictionary.setObjectforKey ( true, "knockeddown" );
    }
    else
    {
      m_dictionary.removeObjectForKey ( "knockeddown" );
    }
  }
  
  public override void removeFromBoard()
  {
    // The room forgets the unit and the tile forgets the stand before m_tile is cleared; the owner
    // is marked dirty even when nothing was placed.
    if(m_tile != null)
    {
      m_tile.getRoom().removeUnit(getOwner());
      m_tile.setStand(null);
      m_tile = null;
    }
    getOwner().setDirty();
  }

  public void placeOnBoard(DungeonTile target)
  {
    // Overwrites m_tile without touching any previous tile or room; listeners are notified last,
    // after the position is set.
    m_tile = target;
    target.setStand(this);
    target.getRoom().addUnit(getOwner());
    getOwner().setPosition(target.getPosition());
    getOwner().setDirty();

    foreach (var listener in m_listenerList)
    {
      listener.onStandEnteredNewTile();
    }
  }

  // Info
  public DungeonTile getTile()
  {
    return m_tile;
  }
  public override bool isPlaced()
  {
    return m_tile != null;
  }
  public override UnityEngine.Vector4 getPosition()
  {
    if ( m_tile == null )
    {
      return s_offTheMap;
    }
    return m_tile.getPosition();
  }

  public override bool hasVisibleEnemies()
  {
    if (isPlaced() == false)
    {
      return false;
    }
    
    UnitList unitList = new UnitList();
    GlobalMembersLosHelper.getVisibleUnits(m_tile, unitList);
    ePlayerType ownerPlayer = getOwner().getPlayerType();

    foreach (var otherUnit in unitList)
    {
      if (GlobalMembersBoardColourAsset.areEnemies(ownerPlayer, otherUnit.getPlayerType()))
      {
        return true;
      }
    }
    return false;
  }
  
  public override bool hasAdjacentEmptyTile()
  {
    if (isPlaced() == false)
    {
      return false;
    }
    for (int i=0; i<(int)eDirection.eDirectionMax; ++i)
    {
      // Walks every direction below eDirectionMax and stops at the first existing neighbour with
      // no unit.
      DungeonTile target = m_tile.getNeighbour( (eDirection)i );

      if ((target != null) && (target.getUnit() == null))
      {
        return true;
      }
    }
    return false;
  }

  public override bool hasAdjacentEnemies()
  {
    if (isPlaced() == false)
    {
      return false;
    }
    return m_tile.hasAdjacentEnemiesForPlayer(getOwner().getPlayerType());
  }

  public override void getListOfAdjacentEnemies(UnitList unitList)
  {
    if (isPlaced() == false)
    {
      return;
    }
    ePlayerType ownerPlayer = getOwner().getPlayerType();
    for (int i = 0; i < (int)eDirection.eDirectionMax; ++i)
    {
      DungeonTile target = m_tile.getNeighbour((eDirection)i);

      if (target == null)
      {
        continue;
      }
      Unit otherUnit = target.getUnit();

      // Unlike getListOfAdjacentFriends, dead units are filtered out here.
      if ((otherUnit != null) && (otherUnit.isAlive() == true) && GlobalMembersBoardColourAsset.areEnemies(ownerPlayer, otherUnit.getPlayerType()))
      {
        unitList.Add(otherUnit);
      }
    }
  }
  public override void getListOfAdjacentFriends ( UnitList unitList )
  {
    if (isPlaced() == false)
    {
      return;
    }
    ePlayerType ownerPlayer = getOwner().getPlayerType();
    for (int i = 0; i < (int)eDirection.eDirectionMax; ++i)
    {
      DungeonTile target = m_tile.getNeighbour((eDirection)i);

      if (target == null)
      {
        continue;
      }
      Unit otherUnit = target.getUnit();

      if ((otherUnit != null) && GlobalMembersBoardColourAsset.areFriends(ownerPlayer, otherUnit.getPlayerType()))
      {
        unitList.Add(otherUnit);
      }
    }
  }

  public override void getListOfAdjacentTiles(DungeonTileList tileList, bool includeOccupied)
  {
    if (isPlaced() == false)
    {
      return;
    }
    for (int i = 0; i < (int)eDirection.eDirectionMax; ++i)
    {
      DungeonTile target = m_tile.getNeighbour((eDirection)i);

      // Only neighbours in revealed rooms count, and includeOccupied false also drops tiles
      // holding a unit.
      if ( ( target     != null)
        && ( target.getRoom().getRevealed() == true)
        && ( includeOccupied || target.getUnit() == null ) 
        )
      {
        tileList.Add ( target );
      }
    }
  }
  public override void getListOfAdjacentUnits(UnitList unitList)
  {
    if (isPlaced() == false)
    {
      return;
    }
    for (int i = 0; i < (int)eDirection.eDirectionMax; ++i)
    {
      DungeonTile target = m_tile.getNeighbour( (eDirection)i );

      // No tile
      if (target == null)
      {
        continue;
      }
      Unit otherUnit = target.getUnit();

      if (otherUnit != null)
      {
        unitList.Add(otherUnit);
      }
    }
  }

  public override void getListOfVisibleEnemies(UnitList unitList, bool includeAdjacent)
  {
    if (isPlaced() == false)
    {
      return;
    }
    GlobalMembersLosHelper.getVisibleUnits(m_tile, unitList);
    ePlayerType ownerPlayer = getOwner().getPlayerType();
    UnityEngine.Vector4 ownerPos = getOwner().getPosition();
    // Filters the whole list, including entries the caller put there. It drops every non-enemy
    // and, when includeAdjacent is false, every unit closer than 1.5 to the owner; for example,
    // distances 1.0 and 1.41 are dropped and 2.0 is kept.
    unitList.RemoveAll (    (unit)
                         => {return    ( ( GlobalMembersBoardColourAsset.areEnemies(ownerPlayer, unit.getPlayerType()) == false )
                                        || ( ( includeAdjacent==false) && ( VectorMathHelpers.Vector4Distance(unit.getPosition(), ownerPos) < 1.5f ) ) );}
                       );
  }

  public override void getListOfVisibleUnits(UnitList unitList)
  {
    if (isPlaced() == false)
    {
      return;
    }
    GlobalMembersLosHelper.getVisibleUnits(m_tile, unitList);
  }
  
  public override void getListOfVisibleEmptyTiles(DungeonTileList tileList)
  {
    if (isPlaced() == false)
    {
      return;
    }
    GlobalMembersLosHelper.getVisibleTiles(m_tile, tileList);
    // Keeps only visible tiles with no unit on them.
    tileList.RemoveAll (    (t)
                         => {return (t.getUnit() != null);}
    );
  }

  public void registerListener(IStandSTListener listener)
  {
    // No duplicate check, so a listener registered twice is notified twice.
    m_listenerList.Add(listener);
  }

  public void unregisterListener(IStandSTListener listener)
  {
    m_listenerList.Remove(listener);
  }

  public override DungeonRoom getAdjacentRoom()
  {
    if (isPlaced() == false)
    {
      return null;
    }
    // Returns the room of the first neighbour, in eDirection order, that lies outside this stand's
    // room.
    DungeonRoom ourRoom = m_tile.getRoom();
    for (int i = 0; i < (int)eDirection.eDirectionMax; ++i)
    {
      DungeonTile target = m_tile.getNeighbour((eDirection)i);

      if (target == null)
      {
        continue;
      }
      if (target.getRoom() != ourRoom)
      {
        return target.getRoom();
      }
    }
    return null;
  }
  
  public override DungeonRoom getRoom()
  {
    if ( m_tile != null )
    {
      return m_tile.getRoom();
    }
    return null;
  }
  public override void updatePositionFromTile ( )
  {
    // m_tile is read without a check, so call this only while placed.
    getOwner().setPosition(m_tile.getPosition());
  }
}
