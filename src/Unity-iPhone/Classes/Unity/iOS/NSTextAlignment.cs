/// <summary>
/// Horizontal text alignment: left as 0, then centre and right.
/// </summary>
public enum NSTextAlignment
{
	Left = 0,
	Center,
	Right
}
