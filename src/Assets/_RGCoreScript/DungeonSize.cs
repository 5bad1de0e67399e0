/// <summary>
/// Dungeon size, from small to large, with an unknown value as the last entry.
/// </summary>
public enum DungeonSize
{
	eDungeonSmall = 0,
	eDungeonMedium,
	eDungeonLarge,
	eDungeonUnknown
}
