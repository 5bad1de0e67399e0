/// <summary>
/// Column data kinds for SQL rows: numeric, string, image id or event.
/// </summary>
public enum sql_type
{
	eSQL_Numeric = 0,
	eSQL_String,
	eSQL_ImageId,
	eSQL_IEvent
}
