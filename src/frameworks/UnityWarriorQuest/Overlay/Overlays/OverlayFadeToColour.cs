/// <summary>
/// Full-screen colour fade. fadeIn and fadeOut only set a flag, and while it is set gameUpdate
/// requests this overlay every frame, so the fade itself is the overlay's show and hide animation.
/// </summary>
public class OverlayFadeToColour : OverlayComponent
{
    private bool m_display;

    public OverlayFadeToColour()
    {
    }

    public virtual void setFadeColour(UIColor colour)
    {
        // The fade colour is the overlay view's background.
        this.view.backgroundColor = colour;
    }

    /// <summary>
    /// Overrides the 0.5 s durations set in init, so call it after init.
    /// </summary>
    public virtual void setFadeDurationInoutDuration(float inSeconds, float outSeconds)
    {
        this.showAnimationDuration = inSeconds;
        this.hideAnimationDuration = outSeconds;
    }

    public virtual void fadeIn()
    {
        this.m_display = true;
    }

    public virtual void fadeOut()
    {
        this.m_display = false;
    }

    public override void dealloc()
    {
        base.dealloc();
    }

    public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
    {
        base.initWithViewofType(view, theType);
        this.name = "Fade To Colour";
        this.showAnimation = OverlayAnimation.eOverlayAnimationFade;
        this.hideAnimation = OverlayAnimation.eOverlayAnimationFade;
        this.showAnimationDuration = 0.5f;
        this.hideAnimationDuration = 0.5f;
        // Centres the view in the core view on both axes.
        this.targetTransform = new UnityEngine.Vector2((this.m_coreView.bounds.size.width - this.view.bounds.size.width) / 2f, (this.m_coreView.bounds.size.height - this.view.bounds.size.height) / 2f);
        return this;
    }

    public override void gameUpdate(float timeStep)
    {
        if (this.m_display)
        {
            OverlayManager.it().showComponent(OverlayComponentType.eOverlayFadeToColour);
        }
    }
}
