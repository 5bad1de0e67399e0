/// <summary>
/// Named ListHelper of BlueprintDoor, adding no members of its own.
/// </summary>
public class BlueprintDoorList : ListHelper<BlueprintDoor> {
}
