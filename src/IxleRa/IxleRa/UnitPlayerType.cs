/// <summary>
/// Hero units use the local player type.
/// </summary>
public static class UnitPlayerType
{
	public const ePlayerType UnitPlayerTypeHero = ePlayerType.ePlayerLocal;
}
