using System.Collections.Generic;

/// <summary>
/// Dictionary from Unit keys to int values, adding no members of its own.
/// </summary>
public class UnitHealingMap : Dictionary<Unit, int> {
}
