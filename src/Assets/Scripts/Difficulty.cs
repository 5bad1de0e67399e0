/// <summary>
/// Gives game names to eDifficulty values; MISSION_IMPOSSIBLE is the casual level.
/// </summary>
public static class Difficulty
{
	// downed warriors get back on their feet after a fight
	public const eDifficulty MISSION_IMPOSSIBLE = eDifficulty.eDifficultyCasual;
}
