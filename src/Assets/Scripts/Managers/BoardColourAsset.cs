/*
 * Collects shared game constants, a table of character stat names, two tests of how player types
 * relate, and delegate types for callbacks and editor import and export.
 */
using UnityEngine;

public static class GlobalMembersBoardColourAsset
{
    internal const float c_cameraPlane = 4.0f;
    internal const int c_saveVersion = 3;
    internal const int c_gameUpdateCount = 2;

    public const int c_secondsToShowNewNotifier = 2419200; // 4 weeks

    //used as array indices
    static internal string[] s_characterPropertyNames = { "STAT_MOVE", "STAT_WS", "STAT_BS", "STAT_STRENGTH", "STAT_DAMAGE_MULTIPLIER", "STAT_TOUGHNESS", "STAT_MAX_WOUNDS", string.Empty, "STAT_MELEE_ATTACKS", string.Empty, string.Empty, string.Empty, "STAT_PINNING", "STAT_RANGED_ATTACKS", string.Empty, string.Empty, string.Empty };
    /// <summary>
    /// Player types numbered 3 or above are never enemies; otherwise two players are enemies only
    /// when exactly one of them is ePlayerAI.
    /// </summary>
    static internal bool areEnemies(ePlayerType lhs, ePlayerType rhs)
    {
		if ((int) lhs >= 3 || (int) rhs >= 3) {
			return false;
		}
		return (lhs == ePlayerType.ePlayerAI) ^ (rhs == ePlayerType.ePlayerAI);
    }
    /// <summary>
    /// Friends when both type values are below 2, or when both are the same type.
    /// </summary>
    static internal bool areFriends(ePlayerType lhs, ePlayerType rhs)
    {
		return (int) lhs < 2 && (int) rhs < 2 || lhs == rhs;
    }

	static internal string s_journalContentsReuseIdentifier = "jc";

    public delegate void BasicBlock();
    public delegate void MessageBoxCallback();
    public delegate NSDictionary EditorExportFunction();
    public delegate NSMutableDictionary EditorImportFunction(string a_title, NSMutableDictionary a_filters);
}
