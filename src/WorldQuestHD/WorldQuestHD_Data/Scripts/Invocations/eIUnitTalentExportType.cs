/// <summary>
/// Export types: number as 0 and string as 1.
/// </summary>
public enum eIUnitTalentExportType
{
	eNumber = 0,
	eString
}
