/// <summary>
/// Callback contract that receives the integer ID of a selected item, in the same shape as the
/// inventory delegate.
/// </summary>
public interface WQItemDetailedDelegate
{
	void onItemSelected(int itemID);
}
