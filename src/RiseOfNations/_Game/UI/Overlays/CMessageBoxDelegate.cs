/// <summary>
/// Receives the button the user picked in a message box.
/// </summary>
public interface CMessageBoxDelegate
{
	void onMessageBoxButtonSelected(eMessageBoxButtonIndex button);
}
