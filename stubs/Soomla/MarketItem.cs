// Stand-in for the Soomla billing SDK (Soomla.Store): answers unpaid.
namespace Soomla.Store
{
	public class MarketItem
	{
		public enum Consumable
		{
			NONCONSUMABLE,
			CONSUMABLE,
			SUBSCRIPTION,
		}

		public string ProductId;
		public Consumable consumable;
		public double Price;

		// Filled in by the store's item details; with no store they stay empty.
		public string MarketPriceAndCurrency = "";
		public string MarketTitle = "";
		public string MarketDescription = "";

		public MarketItem(string productId, Consumable consumable, double price)
		{
			ProductId = productId;
			this.consumable = consumable;
			Price = price;
		}
	}
}
