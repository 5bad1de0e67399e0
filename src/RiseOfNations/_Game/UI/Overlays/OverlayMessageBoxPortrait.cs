/*
 * The portrait form of the message box. It reuses the "OverlayMessageBox" layout, places the view
 * at the origin instead of centring it, and while displaying re-shows the portrait component every
 * frame. It adds no Escape or joystick handling.
 */
using UnityEngine;

public class OverlayMessageBoxPortrait : OverlayMessageBox
{
    public OverlayMessageBoxPortrait()
    {
    }

    public override string GetTypeNameForNib()
    {
        return "OverlayMessageBox";
    }

    #region UIViewController

    /// <summary>
    /// The base initWithViewofType has already sorted the buttons and set a centring offset. This
    /// override replaces the offset with (0, 0) and marks the view as portrait.
    /// </summary>
    public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
    {
        if (base.initWithViewofType(view, theType) != null)
        {
            showAnimation = OverlayAnimation.eOverlayAnimationFade;
            hideAnimation = OverlayAnimation.eOverlayAnimationFade;
            showAnimationDuration = 0.25f;
            hideAnimationDuration = 0.25f;
            targetTransform = new Vector2(0.0f, 0.0f);
            isPortrait = true;
            m_delegate = null;
            m_cdelegate = null;
            m_displaying = false;
            m_prepared = false;
        }

        return this;
    }

    /// <summary>
    /// This hides the base's non-virtual method and clears only m_displaying, leaving m_prepared
    /// set. Calls made through an OverlayMessageBox reference still run the base version.
    /// </summary>
    public virtual void stopDisplaying()
    {
        m_displaying = false;
    }

    public override void gameUpdate(float timeStep)
    {
        if (m_displaying)
        {
            OverlayManager.it().showComponent(OverlayComponentType.eOverlayMessageBoxPortrait);
        }
    }

    #endregion
}
