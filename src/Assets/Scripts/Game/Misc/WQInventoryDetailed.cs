/// <summary>
/// Callback contract that receives the integer ID of a selected item.
/// </summary>
public interface WQInventoryDetailedDelegate
{
	void onItemSelected(int itemID);
}
