public enum InventorySelect
{
}
