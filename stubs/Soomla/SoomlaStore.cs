// Stand-in for the Soomla billing SDK (Soomla.Store): answers unpaid.
using System.Collections.Generic;

namespace Soomla.Store
{
	// There is no billing service: purchases and restores fail, unless a test has paid for the item (TestPayFor).
	public class SoomlaStore
	{
		private static List<string> s_paidItemIds = new List<string>();

		public static void Initialize(IStoreAssets storeAssets)
		{
			StoreEvents.initialise();
			StoreInfo.SetStoreAssets(storeAssets);
		}

		public static void StartIabServiceInBg()
		{
			StoreEvents.answerBillingNotSupported();
		}

		public static void StopIabServiceInBg()
		{
		}

		public static void RestoreTransactions()
		{
			StoreEvents.answerRestoreTransactionsFinished(false);
		}

		internal static void BuyMarketItem(string productId, string payload)
		{
			PurchasableVirtualItem item = StoreInfo.GetPurchasableItemWithProductId(productId);
			if (s_paidItemIds.Remove(item.ItemId))
			{
				StoreEvents.answerMarketPurchase(item, payload);
			}
			else
			{
				StoreEvents.answerUnexpectedError("Billing is not available.");
			}
		}

		// For tests: the next purchase of this item is answered as paid.
		public static void TestPayFor(string itemId)
		{
			s_paidItemIds.Add(itemId);
		}
	}
}
