/// <summary>
/// Device orientations, from unknown as 0 through portrait and landscape to face up and face down
/// as 6.
/// </summary>
public enum UIDeviceOrientation
{
	Unknown = 0,
	Portrait,
	PortraitUpsideDown,
	LandscapeLeft,
	LandscapeRight,
	FaceUp,
	FaceDown
}
