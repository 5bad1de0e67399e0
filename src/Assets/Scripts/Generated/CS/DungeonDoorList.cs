/// <summary>
/// Named ListHelper of DungeonDoor, adding no members of its own.
/// </summary>
public class DungeonDoorList : ListHelper<DungeonDoor> {
}
