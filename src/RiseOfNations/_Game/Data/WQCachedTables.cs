/// <summary>
/// Tables that Database.getItem loads whole and caches by id.
/// </summary>
public enum WQCachedTables
{
	eWQTableEquipType,
	eWQTableEquipTypeSlot1,
	eWQTableImage,
}
