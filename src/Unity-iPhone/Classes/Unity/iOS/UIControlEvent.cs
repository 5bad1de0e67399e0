/// <summary>
/// Control events; only touch-up-inside is defined, with the value 64.
/// </summary>
public enum UIControlEvent
{
	TouchUpInside = 64
}
