/// <summary>
/// Editor field kinds: integer (0) or string.
/// </summary>
public enum eEditorField
{
	eEditorFieldInteger = 0,
	eEditorFieldString
}
