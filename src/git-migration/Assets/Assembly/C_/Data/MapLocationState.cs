/// <summary>
/// Map location states, from none as 0 through disabled, visible and highlighted, and the
/// transitions between them.
/// </summary>
public enum MapLocationState
{
	eMapLocationNone = 0,
	eMapLocationDisabled,
	eMapLocationTransitionToVisible,
	eMapLocationVisible,
	eMapLocationHighlighted,
	eMapLocationTransitionToDisabled,
}
