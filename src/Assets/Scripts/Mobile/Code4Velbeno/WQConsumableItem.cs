/// <summary>
/// Consumable item ids, starting at one; only the repair hammer is named.
/// </summary>
public enum WQConsumableItem
{
	eWQConsumableItemRepairHammer = 1,
}
