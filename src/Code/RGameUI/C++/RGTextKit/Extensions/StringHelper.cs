/*
 * Formats an integer with group separators and no decimals, for example 1234567 as 1,234,567 under
 * an English culture.
 */
using UnityEngine;

public static class GlobalMembersStringHelper
{

    //---------------------------------------------------------------------------------------------------

    internal static string commaFormattedString(int amount)
    {
        string outString = string.Format("{0:N0}", amount);
        return outString;
    }
}
