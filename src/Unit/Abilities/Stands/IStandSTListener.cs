/// <summary>
/// Listener with one callback and no arguments, onStandEnteredNewTile.
/// </summary>
public interface IStandSTListener
{
	void onStandEnteredNewTile();
}
