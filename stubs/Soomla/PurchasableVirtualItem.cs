// Stand-in for the Soomla billing SDK (Soomla.Store): answers unpaid.
namespace Soomla.Store
{
	public abstract class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseType PurchaseType;

		protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId)
		{
			PurchaseType = purchaseType;
		}

		public void Buy(string payload)
		{
			PurchaseType.Buy(payload);
		}
	}
}
