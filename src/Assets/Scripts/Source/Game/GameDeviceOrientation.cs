/// <summary>
/// Device orientations; eDeviceOrientationNone is -1, below the unknown value zero.
/// </summary>
public enum GameDeviceOrientation
{
	eDeviceOrientationNone = -1,
	eGameDeviceOrientationUnknown = 0,
	eGameDeviceOrientationPortraitUpsideDown,
	eGameDeviceOrientationLandscapeLeft,
	eGameDeviceOrientationLandscapeRight
}
