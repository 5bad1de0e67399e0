/// <summary>
/// Extension that returns its source string unchanged.
/// </summary>
public static class StringFunctions
{
	public static string initWithString(this string source)
	{
		return source;
	}
}
