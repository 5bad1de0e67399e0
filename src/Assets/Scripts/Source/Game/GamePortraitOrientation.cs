/// <summary>
/// Portrait orientation: unknown at zero, then normal and inverted.
/// </summary>
public enum GamePortraitOrientation
{
	eGamePortraitUnknown = 0,
	eGamePortraitNormal,
	eGamePortraitInverted
}
