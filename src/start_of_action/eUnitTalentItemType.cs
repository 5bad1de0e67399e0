/// <summary>
/// Int constants rather than an enum: float is 0 and string is 1.
/// </summary>
public static class eUnitTalentItemType
{
	public const int eUnitTalentItemTypeFloat = 0;
	public const int eUnitTalentItemTypeString = 1;
}
