using System.Collections.Generic;

/// <summary>
/// Dictionary from int keys to Unit, adding no members of its own.
/// </summary>
public class UnitMap : Dictionary<int, Unit> {
}
