/// <summary>
/// Editor value types for a unit talent: int, float or string.
/// </summary>
public enum UnitTalentEditorValueType
{
	eUnitTalentEditorValueType_Int = 0,
	eUnitTalentEditorValueType_Float,
	eUnitTalentEditorValueType_String
}
