/*
 * Parallel tables indexed alike: index 1 pairs the very-hard text key with a security multiplier
 * of 4.
 */
using ExtensionMethods;

public static class GlobalMembersBlueQuestStatus
{
    internal static string[] s_difficultyDescription = new string[] { "BLUE_QUEST_DIFFICULTY_HARD", "BLUE_QUEST_DIFFICULTY_VERY_HARD", "BLUE_QUEST_DIFFICULTY_INSANE" };
    internal static float[] s_securityMultiplier = new float[] { 2.0f, 4.0f, 8.0f };
}
