/// <summary>
/// Where a row is placed when scrolled to: none, top, middle or bottom.
/// </summary>
public enum UITableViewScrollPosition
{
	None = 0,
	Top,
	Middle,
	Bottom
}
