/// <summary>
/// Editor property kinds: an integer value (zero) or a text value.
/// </summary>
public enum eEditorPropertyTypes
{
	eEditorTypetInt = 0,
	eEditorTypeText
}
