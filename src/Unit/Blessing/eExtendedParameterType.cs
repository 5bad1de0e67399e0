/// <summary>
/// Extra parameter kinds: a string as 0 or an effect as 1.
/// </summary>
public enum eExtendedParameterType
{
	String = 0,
	Effect
}
