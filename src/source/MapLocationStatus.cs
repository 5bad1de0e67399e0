/// <summary>
/// Three map location states, numbered from 0: undiscovered, discovered and invisible.
/// </summary>
public enum MapLocationStatus
{
	eMapLocationUndiscovered = 0,
	eMapLocationDiscovered,
	eMapLocationInvisible,
}
