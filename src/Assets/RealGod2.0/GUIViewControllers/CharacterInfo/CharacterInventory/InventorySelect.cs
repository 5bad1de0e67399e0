/// <summary>
/// Five selections, numbered 0 to 4 in the order listed.
/// </summary>
public enum InventorySelect
{
	eInventorySelectGreen = 0,
	eInventorySelectBlue,
	eInventorySelectOrange,
	eInventorySelectStash,
	eInventorySelectTrash
}
