/// <summary>
/// Two value kinds, integer as 0 and string as 1.
/// </summary>
public enum eExportDictionaryTypes
{
	eExportDictionaryTypesInt = 0,
	eExportDictionaryTypesString
}
