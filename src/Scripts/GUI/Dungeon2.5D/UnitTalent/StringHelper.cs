/// <summary>
/// Substring test that returns false instead of throwing when either string is null.
/// </summary>
public static class StringHelper
{
	public static bool contains(string source, string find)
	{
		return source != null && find != null && source.Contains(find);
	}
}
