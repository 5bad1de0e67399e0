/// <summary>
/// Receives the button the player chose on a message box, as an eMessageBoxButtonIndex.
/// </summary>
public interface MessageBoxDelegate
{
	void onMessageBoxButtonSelected(eMessageBoxButtonIndex button);
}
