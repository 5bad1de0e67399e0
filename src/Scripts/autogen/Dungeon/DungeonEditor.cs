/// <summary>
/// Holds a nested enum of two property types, integer as 0 and text as 1.
/// </summary>
public class DungeonEditor
{
	public enum ePropertyType
	{
		PropertyTypeInteger = 0,
		PropertyTypeText
	}
}
