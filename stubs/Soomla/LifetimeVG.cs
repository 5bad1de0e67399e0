// Stand-in for the Soomla billing SDK (Soomla.Store): answers unpaid.
namespace Soomla.Store
{
	// A good bought once and kept: its balance is 0 or 1.
	public class LifetimeVG : VirtualGood
	{
		public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}
	}
}
