/// <summary>
/// Holds the eDatabaseLinkItemType choice between a value link and a numeric link.
/// </summary>
public class DatabaseLinkItem
{
	public enum eDatabaseLinkItemType
	{
		eValue = 0,
		eNumeric
	}
}
