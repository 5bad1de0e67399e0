// Stand-in for the Soomla billing SDK (Soomla.Store): answers unpaid.
namespace Soomla.Store
{
	public abstract class PurchaseType
	{
		public abstract void Buy(string payload);
	}
}
