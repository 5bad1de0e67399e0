/// <summary>
/// Named ListHelper of DungeonRoom, adding no members of its own.
/// </summary>
public class DungeonRoomList : ListHelper<DungeonRoom> {
}
