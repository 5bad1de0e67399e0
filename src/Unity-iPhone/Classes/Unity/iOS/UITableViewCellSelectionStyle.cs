/// <summary>
/// Cell selection styles; only none, as 0, is defined.
/// </summary>
public enum UITableViewCellSelectionStyle
{
	None = 0
}
