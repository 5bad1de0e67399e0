/*
 * Lets touches on its own area fall through to the views behind it while its subviews still
 * receive theirs.
 */
using UnityEngine;

public class UITouchlessView : UIView
{

    public override UIView hitTestwithEvent(Vector2 point, UIEvent eventVar)
    {
        UIView view = base.hitTestwithEvent(point, eventVar);
        if (view == this)
            return null;

        return view;
    }
}
