/// <summary>
/// Orientations passed through GameControl.onGameOrientationChanged; landscape is 0.
/// </summary>
public enum GameOrientation
{
	eGameOrientationLandscape = 0,
	eGameOrientationPortrait
}
