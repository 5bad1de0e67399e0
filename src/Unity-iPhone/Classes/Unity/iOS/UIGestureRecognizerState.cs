/// <summary>
/// Gesture recognizer states: possible as 0, then began, changed, ended, cancelled, and failed as
/// 5.
/// </summary>
public enum UIGestureRecognizerState
{
	Possible = 0,
	Began,
	Changed,
	Ended,
	Cancelled,
	Failed
}
