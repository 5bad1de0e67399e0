/// <summary>
/// Icon sets by place or foe: orcs and goblins as 0, then Averland and Skaven.
/// </summary>
public enum IconType
{
	eOrcsGoblinIcons = 0,
	eAverlandIcons,
	eSkavenIcons,
}
