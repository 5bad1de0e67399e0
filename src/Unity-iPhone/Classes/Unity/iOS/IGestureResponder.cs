/// <summary>
/// Handles five gesture kinds, tap, pan, pinch, rotate and long press, each given with its
/// recognizer and view.
/// </summary>
public interface IGestureResponder
{
	void onTap(UITapGestureRecognizer gesture, UIView view);
	void onPan(UIPanGestureRecognizer gesture, UIView view);
	void onPinch(UIPinchGestureRecognizer gesture, UIView view);
	void onRotate(UIRotationGestureRecognizer gesture, UIView view);
	void onLongPress(UILongPressGestureRecognizer gesture, UIView view);
}
