/// <summary>
/// Holds four floats, m00 to m11, as a 2×2 matrix indexed by row and column.
/// </summary>
public struct Matrix2x2
{
	public float m00;
	public float m01;
	public float m10;
	public float m11;
}
