public static class GlobalMembersCharacterInventoryController
{
	public static WQWarriorType m_currentWarrior = new WQWarriorType();
	public static InventorySelect m_dragSourceInventoryID = new InventorySelect();
  public static int m_socketID;

	// Static helper function to tell if an inventory is the player's inventory.
	internal static bool isPlayerInventory(InventoryFixedSize inventory)
	{
		return !(inventory.getOwningWarriorType() == WQWarriorType.eWQWarriorNone);
	}

	// Static helper function to tell if an inventory is the player's inventory.
	internal static bool isPlayerInventory(int inventoryID)
	{
		// Any ID of 2 or below counts as a player inventory, including zero and negative IDs.
		return (inventoryID <= 2);
	}

}
