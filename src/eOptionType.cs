/// <summary>
/// Option value kinds: number as 0, then decimal and string.
/// </summary>
public enum eOptionType
{
	eOptionTypeNumber = 0,
	eOptionTypeDecimal,
	eOptionTypeString
}
