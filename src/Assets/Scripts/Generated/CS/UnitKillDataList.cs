/// <summary>
/// Named ListHelper of int values, adding no members of its own.
/// </summary>
public class UnitKillDataList : ListHelper<int> {
}
