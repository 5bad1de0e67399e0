// Single-argument column reads: the row given, first column.
public static class SQLResultExtensions
{
	public static int intForColumnIndex(this SQLResult result, int row)
	{
		return result.intForColumnIndex(row, 0);
	}

	public static string stringForColumnIndex(this SQLResult result, int row)
	{
		return result.stringForColumnIndex(row, 0);
	}
}
