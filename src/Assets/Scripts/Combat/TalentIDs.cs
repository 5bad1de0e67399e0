/// <summary>
/// Static holder for one named talent ID, a compile-time integer constant.
/// </summary>
public static class TalentIDs
{
	public const int eTalentIDPoisoned = 32;
}
