/// <summary>
/// Named ListHelper of Unit, adding no members of its own.
/// </summary>
public class UnitList : ListHelper<Unit> {
}
