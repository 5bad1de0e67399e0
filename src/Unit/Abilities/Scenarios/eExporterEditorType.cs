/// <summary>
/// Editor value kinds for export, integer as 0 and string as 1.
/// </summary>
public enum eExporterEditorType
{
	eExporterInt = 0,
	eExporterString
}
