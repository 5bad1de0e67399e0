/// <summary>
/// Named ListHelper of UnitGroup, adding no members of its own.
/// </summary>
public class UnitGroupList : ListHelper<UnitGroup> {
}
