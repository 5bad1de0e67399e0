/// <summary>
/// Control states as bit values: normal 0, highlighted 1, selected 4.
/// </summary>
public enum UIControlState
{
	Normal = 0,
	Highlighted = 1,
	Selected = 4
}
