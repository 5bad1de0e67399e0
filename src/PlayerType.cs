/// <summary>
/// The ePlayerType counted as friendly is the local player.
/// </summary>
public static class PlayerType
{
	public const ePlayerType PlayerFriendlyType = ePlayerType.ePlayerLocal;
}
