using System.Collections.Generic;

/// <summary>
/// Dictionary from int keys to MapLocationStatus, adding no members of its own.
/// </summary>
public class MapLocationStatusMap : Dictionary<int, MapLocationStatus> {
}
