// Stand-in for the Soomla billing SDK (Soomla.Store): answers unpaid.
namespace Soomla.Store
{
	// Bought with real money through the platform's store.
	public class PurchaseWithMarket : PurchaseType
	{
		public MarketItem MarketItem;

		public PurchaseWithMarket(MarketItem marketItem)
		{
			MarketItem = marketItem;
		}

		public override void Buy(string payload)
		{
			SoomlaStore.BuyMarketItem(MarketItem.ProductId, payload);
		}
	}
}
