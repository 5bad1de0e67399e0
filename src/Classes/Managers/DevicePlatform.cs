/// <summary>
/// Device classes, ordered from low-end mobile through high-end mobile to desktop.
/// </summary>
public enum DevicePlatform
{
	LowEndMobile = 0,
	HighEndMobile,
	Desktop
}
