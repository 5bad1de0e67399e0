/*
 * Declares a swipe recognizer with a direction field and a delegate type that receives the
 * recognizer; initialization returns the same instance.
 */
using UnityEngine;

public class UISwipeGestureRecognizer : UIGestureRecognizer
{
	public UISwipeGestureRecognizerDirection direction;

	public delegate void ActionDelegate (UISwipeGestureRecognizer recognizer);
	
	public UISwipeGestureRecognizer () : base()
	{
	}

	public UISwipeGestureRecognizer initWithTargetaction(UIGestureRecognizerDelegate target, ActionDelegate action)
	{
		return this;
	}
}
