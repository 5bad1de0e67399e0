/// <summary>
/// Abstract base for how a unit occupies the board. It holds the owning unit and a knocked-down
/// flag, and leaves placement, position, adjacency and visibility queries to subclasses. Room
/// lookups default to null.
/// </summary>
public abstract class IStand
{
  private Unit			m_owner;
  private bool      m_isKnockedDown;
  
  public IStand(Unit owner)
  {
    m_owner = owner;
    m_isKnockedDown = false;
  }

  public virtual  void Dispose()
  {
  }
  public virtual  void prepareForSave()
  {
  }
  
  // Behaviours
  public abstract void removeFromBoard();
  public abstract bool isPlaced();
  public abstract UnityEngine.Vector4 getPosition();
  /// <summary>
  /// Null by default for stands that have no notion of neighbouring rooms.
  /// </summary>
  public virtual DungeonRoom getAdjacentRoom()
  {
    return null;
  }
  
  // Informers
  public abstract bool hasVisibleEnemies();
  public abstract bool hasAdjacentEmptyTile();
  public abstract bool hasAdjacentEnemies();
  public abstract void getListOfAdjacentEnemies ( UnitList unitList );
  public abstract void getListOfAdjacentFriends ( UnitList unitList );
  public abstract void getListOfAdjacentTiles(DungeonTileList tileList, bool includeOccupied = true);
  public abstract void getListOfAdjacentUnits ( UnitList unitList );
  public abstract void getListOfVisibleEnemies(UnitList unitList, bool includeAdjacent);
  public abstract void getListOfVisibleUnits(UnitList unitList);
  public abstract void getListOfVisibleEmptyTiles(DungeonTileList tileList);

  public virtual DungeonRoom getRoom()
  {
    return null;
  }

  public abstract void updatePositionFromTile();

  /// <summary>
  /// The flag is only stored here; StandST saves and restores it under "knockeddown".
  /// </summary>
  public bool isKnockedDown(){ return m_isKnockedDown; }
  public void knockDown(){ m_isKnockedDown = true; }
  public void standUp() { m_isKnockedDown = false; }
  public Unit getOwner()
  {
    return m_owner;
  }
}
