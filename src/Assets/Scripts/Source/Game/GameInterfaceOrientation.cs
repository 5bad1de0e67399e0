/// <summary>
/// Interface orientation, landscape only: left is zero, right is one.
/// </summary>
public enum GameInterfaceOrientation
{
	eGameInterfaceOrientationLandscapeLeft = 0,
	eGameInterfaceOrientationLandscapeRight
}
