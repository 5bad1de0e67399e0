/// <summary>
/// Swipe directions as single bits, 1, 2, 4 and 8, so they can be combined.
/// </summary>
public enum UISwipeGestureRecognizerDirection
{
	Right = 1,
	Left = 2,
	Up = 4,
	Down = 8
}
