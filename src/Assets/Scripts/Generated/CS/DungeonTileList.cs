/// <summary>
/// Named ListHelper of DungeonTile, adding no members of its own.
/// </summary>
public class DungeonTileList : ListHelper<DungeonTile> {
}
