/*
 * Lets the player pick a dead party member for a resurrection talent. showWithTalent stores the
 * talent and requests this overlay. While m_isShowing is set, gameUpdate keeps requesting it, and
 * the cancel and cast handlers clear the flag. Cast maps the slide's selection to a unit and sets
 * it as the talent's target. Once the overlay has faded out, the talent roll is handed to the
 * choreographer whether a target was set or not.
 */
using ELROREL;


public class OverlayResurrection : OverlayComponent, WQWarriorSlideDelegate
{
    private ELROREL.UILabel m_titleLabel;
    private WQWarriorSlide m_warriorSlide;
    private UnitTalentResurrect m_resTalent;
    private bool m_isShowing;

    public OverlayResurrection()
    {
    }

    public virtual void showWithTalent(UnitTalentResurrect resTalent)
    {
        // showWithTalent must run before the overlay hides, since onAnimationOutFinished uses the
        // stored talent.
        this.m_resTalent = resTalent;
        this.m_titleLabel.setText(resTalent.getDisplayName());
        OverlayManager overlayManager = OverlayManager.it();
        overlayManager.showComponent(OverlayComponentType.eOverlayResurrection);
    }

    public override void show()
    {
        base.show();
        this.m_warriorSlide.refresh();
        this.m_warriorSlide.nudge();
        this.m_isShowing = true;
    }

    public override void gameUpdate(float timeStep)
    {
        if (this.m_isShowing)
        {
            OverlayManager overlayManager = OverlayManager.it();
            overlayManager.showComponent(OverlayComponentType.eOverlayResurrection);
        }
    }

    public virtual void onCancelPressed()
    {
        this.m_isShowing = false;
    }

    public virtual void onCastPressed()
    {
        this.m_isShowing = false;
        Unit unit = null;
        // The slide's index counts only units that are dead and not placed, in group order. For
        // example, with A alive, B dead, C dead but placed and D dead, index 1 selects D.
        int selectedIndex = (int)this.m_warriorSlide.getSelectedWarrior();
        UnitGroup playerUnitGroup = Dungeon.it().getPlayerUnitGroup();
        if (playerUnitGroup != null)
        {
            int unitCount = playerUnitGroup.getUnitCount();
            int deadIndex = 0;
            for (int i = 0; i < unitCount; i++)
            {
                Unit candidate = playerUnitGroup.getUnit(i);
                if (!candidate.isAlive() && !candidate.isPlaced())
                {
                    if (deadIndex == selectedIndex)
                    {
                        unit = candidate;
                        break;
                    }
                    deadIndex++;
                }
            }
        }
        // If no unit matches, the talent's target is left unchanged.
        if (unit != null)
        {
            this.m_resTalent.setTarget(unit);
        }
    }

    public virtual void onWarriorChanged(WQWarriorType warriorType)
    {
    }

    public virtual bool getShowGameCenterInWarriorList()
    {
        return false;
    }

    public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
    {
        if (base.initWithViewofType(view, theType) != null)
        {
            this.showAnimation = OverlayAnimation.eOverlayAnimationFade;
            this.hideAnimation = OverlayAnimation.eOverlayAnimationFade;
            this.showAnimationDuration = 0.5f;
            this.hideAnimationDuration = 0.5f;
            this.isPortrait = false;
            // Centred horizontally and aligned to the bottom edge of the core view.
            this.targetTransform = new UnityEngine.Vector2((this.m_coreView.bounds.size.width - this.view.bounds.size.width) / 2f, this.m_coreView.bounds.size.height - this.view.bounds.size.height);
            this.m_warriorSlide.slideDelegate = this;
            this.m_warriorSlide.selectIfDead = true;
            // The slide lists dead dungeon units, and the matching in onCastPressed must follow
            // the same set and order.
            this.m_warriorSlide.mode = WQWarrioSlideMode.eWQWarriorSlideModeDeadDungeonUnits;
            this.m_resTalent = null;
            this.m_isShowing = false;
        }
        return this;
    }

    private void dealloc()
    {
        this.m_warriorSlide.release();
        base.dealloc();
    }

    public override void onAnimationOutFinished()
    {
        CATalentRoll cATalentRoll = new CATalentRoll(this.m_resTalent);
        Choreographer.it().requestChoreographedAction(cATalentRoll);
        // Camera control is enabled only when the talent has a target.
        cATalentRoll.setEnableCameraControl(!(this.m_resTalent.getTarget() == null));
        base.onAnimationOutFinished();
    }

    public void onGameCenterSelected()
    {

    }
}
