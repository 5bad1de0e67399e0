/// <summary>
/// Declares the single callback, onIAPFinished, that implementers of this interface receive.
/// </summary>
public interface OverlayIAPDelegate
{
	void onIAPFinished();
}
