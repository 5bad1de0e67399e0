using System.Collections.Generic;

/// <summary>
/// Dictionary from Unit keys to UnitCombatReport, adding no members of its own.
/// </summary>
public class UnitCombatReportMap : Dictionary<Unit, UnitCombatReport> {
}
