/// <summary>
/// Gives the name Human to the local player value of ePlayerType.
/// </summary>
public static class PlayerTypes
{
	public const ePlayerType Human = ePlayerType.ePlayerLocal;
}
