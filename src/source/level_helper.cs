/*
 * Reads per-level progression figures from the Levels table and derives how much XP a unit still
 * needs to level up.
 */
using ExtensionMethods;

public static class GlobalMembersLevelHelper
{
    internal const int kMaxLevel = 7;

    /// <summary>
    /// Reads row id level+1, so level 0 maps to row 1; returns -1 unless exactly one row matches.
    /// </summary>
    internal static int getMaxXPForLevel(int level)
    {
        var result = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM Levels WHERE id=%i", level + 1)));
        if (result.getRowCount() != 1)
            return -1;
        return result.intForColumn(0, "xp_to_next");
    }

    internal static int getLevelUpCost(int level)
    {
        var result = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM Levels WHERE id=%i", level + 1)));
        if (result.getRowCount() != 1)
        return -1;
        return result.intForColumn(0, "gold_required");
    }

    internal static int getXPToNextLevel(UnitMetadata metadata)
    {
        const int currentLevelXP = -1;
        int maxXPForLevel = getMaxXPForLevel(metadata.getLevel());
        // The -1 sentinel from a missing Levels row is passed straight through to the caller.
        if (maxXPForLevel == -1)
            return currentLevelXP;

        int currentXP = metadata.getXP();
        int xpToNextLevel = maxXPForLevel - currentXP;
        // Clamped at zero: with 500 needed and 620 earned it returns 0, and with 120 earned it
        // returns 380.
        return xpToNextLevel > 0 ? xpToNextLevel : 0;
    }

}
