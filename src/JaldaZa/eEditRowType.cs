/// <summary>
/// Integer codes for the value kind of an edit row.
/// </summary>
public static class eEditRowType
{
	public const int eEditRowInt = 0;
	public const int eEditRowFloat = 1;
	public const int eEditRowString = 2;
}
