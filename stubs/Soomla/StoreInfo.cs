// Stand-in for the Soomla billing SDK (Soomla.Store): answers unpaid.
using System.Collections.Generic;

namespace Soomla.Store
{
	public class StoreInfo
	{
		// The goods sold through the platform's store, by product id.
		public static Dictionary<string, PurchasableVirtualItem> PurchasableItems = new Dictionary<string, PurchasableVirtualItem>();

		public static PurchasableVirtualItem GetPurchasableItemWithProductId(string productId)
		{
			// An unknown product id throws KeyNotFoundException here, where Soomla throws its
			// VirtualItemNotFoundException.
			return PurchasableItems[productId];
		}

		internal static void SetStoreAssets(IStoreAssets storeAssets)
		{
			PurchasableItems.Clear();
			foreach (VirtualGood good in storeAssets.GetGoods())
			{
				addPurchasableItem(good);
			}
			foreach (VirtualCurrencyPack pack in storeAssets.GetCurrencyPacks())
			{
				addPurchasableItem(pack);
			}
		}

		private static void addPurchasableItem(PurchasableVirtualItem item)
		{
			PurchaseWithMarket purchaseWithMarket = item.PurchaseType as PurchaseWithMarket;
			if (purchaseWithMarket != null)
			{
				PurchasableItems[purchaseWithMarket.MarketItem.ProductId] = item;
			}
		}
	}
}
