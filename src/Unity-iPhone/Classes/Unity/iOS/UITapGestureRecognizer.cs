/*
 * Stores an action through initWithTargetaction and calls it on click, after recording the touch
 * position with y measured from the top of the screen.
 */
using UnityEngine;

public class UITapGestureRecognizer : UIGestureRecognizer
{
	public delegate void ActionDelegate (UITapGestureRecognizer recognizer);

	private ActionDelegate action;

	public UITapGestureRecognizer () : base()
	{
	}

	public void setNumberOfTapsRequired(int num)
	{
	}

	public void setNumberOfTouchesRequired(int num)
	{
	}

	public UITapGestureRecognizer initWithTargetaction(UIGestureRecognizerDelegate target, ActionDelegate a)
	{
		action = a;
		return this;
	}

    public override void OnClick()
    {
        if (UICamera.currentTouch != null)
        {
            // Touch y counts up from the bottom, so subtracting it from Screen.height measures
            // from the top: on a 1080-high screen, a touch at 100 gives 980.
            location = new Vector2(UICamera.currentTouch.pos.x,
                                   Screen.height - UICamera.currentTouch.pos.y);
        }
        // The action must have been set through initWithTargetaction first, or invoking it throws.
        action(this);
    }
}
