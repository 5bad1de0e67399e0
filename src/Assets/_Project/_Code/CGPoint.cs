/// <summary>
/// A plain two-float point with x and y, zero by default.
/// </summary>
public struct CGPoint
{
	public float x;
	public float y;
}
