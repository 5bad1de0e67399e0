// Stand-in for the Soomla billing SDK (Soomla.Store): answers unpaid.
using System.Collections.Generic;

namespace Soomla.Store
{
	// How many of each good the player owns. Nothing is owned until a purchase completes.
	public class VirtualGoodsStorage
	{
		private static Dictionary<string, int> s_balances = new Dictionary<string, int>();

		public static int GetBalance(VirtualItem item)
		{
			int balance;
			s_balances.TryGetValue(item.ItemId, out balance);
			return balance;
		}

		internal static void give(PurchasableVirtualItem item)
		{
			if (item is LifetimeVG)
			{
				s_balances[item.ItemId] = 1;
			}
			else
			{
				s_balances[item.ItemId] = GetBalance(item) + 1;
			}
		}
	}
}
