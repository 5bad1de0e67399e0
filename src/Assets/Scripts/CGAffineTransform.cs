/// <summary>
/// Two static helpers that forward to the maths functions for identity and translation matrices.
/// </summary>
public static class CGAffineTransform
{
	public static Matrix3D Identity()
	{
		return GlobalMembersMathsFunctions.Matrix3DMakeIdentity();
	}

	public static Matrix3D MakeTranslation(float x, float y)
	{
		return GlobalMembersMathsFunctions.Matrix3DMakeTranslation(x, y);
	}
}
