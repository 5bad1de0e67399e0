using System.Collections.Generic;

/// <summary>
/// Dictionary from int keys to UnitGroup, adding no members of its own.
/// </summary>
public class UnitGroupMap : Dictionary<int, UnitGroup> {
}
