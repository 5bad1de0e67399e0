/// <summary>
/// Holds a shared table of ten integer vertex stride values.
/// </summary>
public static class GlobalMembersMeshEnums
{
	internal static int[] s_vertexStrides = new int[]{ 3, 3, 3, 3, 2, 2, 1, 2, 2, 4 };
}
