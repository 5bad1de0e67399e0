/// <summary>
/// Holds only a nested enum of editor SQL codes, NONE through BUFF_STACKED_EFFECT.
/// </summary>
public class TalentUtil
{
	public enum eEditorSQLCodes
	{
		NONE = 0,
		TEXT,
		BUFF_STACKED_EFFECT
	}
}
