/// <summary>
/// Interface for gesture recognizer delegates that requires no members.
/// </summary>
public interface UIGestureRecognizerDelegate
{
}
