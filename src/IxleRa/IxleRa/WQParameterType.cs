/// <summary>
/// Parameter value kinds: integer, float or string.
/// </summary>
public enum WQParameterType
{
	INT = 0,
	FLOAT,
	STRING
}
