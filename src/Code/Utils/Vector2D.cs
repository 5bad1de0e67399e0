/// <summary>
/// Mutable two-float value type with component-wise add, subtract, negate and scale. CopyFrom
/// overwrites both fields of the variable it is called on.
/// </summary>
public struct Vector2D
{
	public float x;
	public float y;

	public Vector2D(float x, float y)
	{
		this.x = x;
		this.y = y;
	}

	public void CopyFrom(Vector2D other)
	{
		x = other.x;
		y = other.y;
	}

	public static Vector2D operator +(Vector2D a, Vector2D b)
	{
		return new Vector2D(a.x + b.x, a.y + b.y);
	}

	public static Vector2D operator -(Vector2D a, Vector2D b)
	{
		return new Vector2D(a.x - b.x, a.y - b.y);
	}

	public static Vector2D operator -(Vector2D a)
	{
		return new Vector2D(-a.x, -a.y);
	}

	public static Vector2D operator *(Vector2D a, float s)
	{
		return new Vector2D(a.x * s, a.y * s);
	}
}
