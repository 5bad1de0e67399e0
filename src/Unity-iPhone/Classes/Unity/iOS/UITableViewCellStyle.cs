/// <summary>
/// Cell styles; only default, as 0, is defined.
/// </summary>
public enum UITableViewCellStyle
{
	Default = 0
}
