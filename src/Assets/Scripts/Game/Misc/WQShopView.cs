using UnityEngine;


public interface WQShopViewDelegate
{
	//empty instance for selling, or a purchased item
	void onItemSelected(ItemInstance instance);
	void onItemSold(ItemInstance instance);
	/// <summary>
	/// Unlike onItemSold, this passes no instance.
	/// </summary>
	void onItemBought();
	void rememberLastSelected(GameObject go);
}
