using UnityEngine;

using ExtensionMethods;

// dumping ground for anything that's supposed to be global
public static class GlobalMembersStore
{
    /// <summary>
    /// Both amount tables hold three entries each, so valid indices are 0 to 2.
    /// </summary>
    internal static int[] s_goldAmounts = new int[]
    {
      4000,
      18000,
      60000,
    };

    internal static int[] s_magicAmounts = new int[]
    {
        1,
        5,
        20,
    };

    internal static bool[] s_productPurchased = new bool[26];
}
