/// <summary>
/// Callback interface with a single method, taking no arguments and returning nothing.
/// </summary>
public interface OverlayChangeNameDelegate
{
	void onChangeNameFinished();
}
