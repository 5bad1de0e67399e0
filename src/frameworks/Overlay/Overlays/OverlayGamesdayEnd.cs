/*
 * Shows the end-of-day result as a victory or defeat page and hands the player's continue or
 * replay choice back to the dungeon state that owns it. A caller assigns dungeonState, picks a
 * page with setToVictoriousScreen or setToDefeatedScreen, then calls enableContinue to reveal the
 * input for that page. The tap handlers forward once to dungeonState and then clear it, so repeat
 * taps do nothing.
 */
using ELROREL;
using ExtensionMethods;


public class OverlayGamesdayEnd : OverlayComponent
{
    private UIView m_defeatedView;
    private UIView m_victoriousView;
    private UIView m_replayView;
    private ELROREL.UIButton m_victoriousContinueButton;
    private ELROREL.UIButton m_defeatedContinueButton;
    private ELROREL.UILabel m_tapToContinue;
    private bool m_allowReplay;
    /// <summary>
    /// Receiver for the tap handlers. Init leaves it null, the caller sets it afterwards, and it is
    /// cleared after the first forwarded tap.
    /// </summary>
    public DungeonStateDungeonFinished dungeonState;

    public OverlayGamesdayEnd()
    {
    }

    public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
    {
        if (base.initWithViewofType(view, theType) != null)
        {
            this.showAnimation = OverlayAnimation.eOverlayAnimationFade;
            this.hideAnimation = OverlayAnimation.eOverlayAnimationFade;
            this.showAnimationDuration = 2f;
            this.hideAnimationDuration = 0.5f;
            // Centres horizontally at the top edge. With a 1024-wide core view and an 800-wide
            // panel, x is (1024 - 800) / 2 = 112.
            this.targetTransform = new UnityEngine.Vector2((this.m_coreView.bounds.size.width - this.view.bounds.size.width) / 2f, 0f);
            this.isPortrait = false;
            this.dungeonState = null;
        }
        return this;
    }

    public virtual void enableContinue()
    {
        // Replay is only offered after a defeat that allowed it. setToVictoriousScreen always
        // clears the flag, so victory takes the continue branch.
        if (this.m_allowReplay)
        {
            if (this.m_replayView != null)
            {

                UIView.animateWithDurationanimations(0.5f, ()=>
                {
                    m_replayView.alpha = 1;
                });
            }
        }
        else
        {
            this.m_defeatedContinueButton.setEnabled(true);
            this.m_victoriousContinueButton.setEnabled(true);
            this.m_tapToContinue.alpha = 0f;
            // Pulses the tap-to-continue label: it starts at alpha 0 and fades to 1 over 1.5 s,
            // repeating and reversing with no end.
            UIView.animateWithDurationdelayoptionsanimationscompletion(
                1.5f, 
                0f, 
                UIViewAnimationOption.Repeat | UIViewAnimationOption.Autoreverse, 
                ()=>
                {
                    m_tapToContinue.alpha = 1;
                }, 
                (finished)=>{}
            ); 
        }
    }

    public virtual void setToVictoriousScreen()
    {
        this.m_victoriousView.alpha = 1f;
        this.m_defeatedView.alpha = 0f;
        // The replay view is optional, hence the null checks here, in setToDefeatedScreen, in
        // enableContinue and in dealloc.
        if (this.m_replayView != null)
        {
            this.m_replayView.alpha = 0f;
        }
        this.m_allowReplay = false;
    }

    public virtual void setToDefeatedScreen(bool allowReplay)
    {
        this.m_victoriousView.alpha = 0f;
        this.m_defeatedView.alpha = 1f;
        if (this.m_replayView != null)
        {
            this.m_replayView.alpha = 0f;
        }
        this.m_allowReplay = allowReplay;
    }

    public virtual void onContinueTapped()
    {
        if (this.dungeonState != null)
        {
            this.dungeonState.onContinueTapped();
            this.dungeonState = null;
        }
    }

    public virtual void onReplayPressed()
    {
        if (this.dungeonState != null)
        {
            this.dungeonState.onReplayTapped();
            this.dungeonState = null;
        }
    }

    public override void dealloc()
    {
        this.m_victoriousView.release();
        this.m_defeatedView.release();
        if (this.m_replayView != null)
        {
            this.m_replayView.release();
        }
        this.m_victoriousContinueButton.release();
        this.m_defeatedContinueButton.release();
        this.m_tapToContinue.release();
        base.dealloc();
    }
}
