/// <summary>
/// Three prompt kinds, numbered from 0: integer field, float field and combo box.
/// </summary>
public enum eUnitTalentPromptType
{
	eUnitTalentPromptIntegerField = 0,
	eUnitTalentPromptFloatField,
	eUnitTalentPromptComboBox
}
