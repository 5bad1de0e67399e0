/*
 * Drives a reload after the save is reported changed or deleted, as a per-frame state machine in
 * updateComponent. reloadGameChangedBy starts it from the idle state eReloadStateLast. On the
 * changed path, it waits for the overlay's fade-in, swaps to the opening screen, continues from
 * the recorded slot there, then waits for the next controller to load. The deleted path skips
 * straight to that final wait. Each wait compares the current game view controller against the
 * last one recorded, and onContinueTapped returns the machine to idle.
 */
using ELROREL;
using ExtensionMethods;


public class OverlayReloadGame : OverlayComponent
{
    private ELROREL.UILabel m_explanationLabel;
    private ELROREL.UILabel m_pleaseWaitLabel;
    private ELROREL.UIButton m_continueButton;
    /// <summary>
    /// Last game view controller seen. A loaded controller that differs from it marks the next
    /// step's view as ready.
    /// </summary>
    private GameViewController m_currentViewController;
    private OverlayReloadGame.eReloadState m_reloadState;
    /// <summary>
    /// Slot to continue from after the reload, or -1 when the save was deleted.
    /// </summary>
    private int m_saveSlot;
    /// <summary>
    /// Set by onAnimationInFinished once the overlay has faded in, and reset when a new reload
    /// starts.
    /// </summary>
    private bool m_overlayShowing;

    public OverlayReloadGame()
    {
    }

    public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
    {
        if (base.initWithViewofType(view, theType) != null)
        {
            this.showAnimation = OverlayAnimation.eOverlayAnimationFade;
            this.hideAnimation = OverlayAnimation.eOverlayAnimationFade;
            this.showAnimationDuration = 0.25f;
            this.hideAnimationDuration = 0.25f;
            this.targetTransform = new UnityEngine.Vector2(0f, 0f);
            this.isPortrait = false;
            this.m_currentViewController = null;
            this.m_reloadState = OverlayReloadGame.eReloadState.eReloadStateLast;
            this.m_saveSlot = -1;
            this.m_overlayShowing = false;
        }
        return this;
    }

    public override void updateComponent(float timeStep)
    {
        switch (this.m_reloadState)
        {
            case OverlayReloadGame.eReloadState.eReloadRequestShutdown:
                {
                    OverlayManager overlayManager = OverlayManager.it();
                    // Each active state keeps requesting this overlay every frame so it stays up
                    // across the view swaps.
                    overlayManager.showComponent(OverlayComponentType.eOverlayReloadGame);
                    // The view swap waits until the fade-in has finished.
                    if (this.m_overlayShowing)
                    {
                        var gv_opts = GameViewOptions.optionsWithName("OpeningScreenController");
                        var gvi = new GameViewInit("OpeningScreenController", string.Empty, gv_opts);
                        GameControl.it().swapGameView(gvi, 0f);
                        this.m_reloadState = OverlayReloadGame.eReloadState.eReloadShutdown;
                    }
                    break;
                }
            case OverlayReloadGame.eReloadState.eReloadShutdown:
                {
                    OverlayManager overlayManager2 = OverlayManager.it();
                    overlayManager2.showComponent(OverlayComponentType.eOverlayReloadGame);
                    GameViewController currentGameViewController = GameControl.it().getCurrentGameViewController();
                    // Casting both sides to object forces a reference comparison, so only a
                    // different controller instance counts as new.
                    if (currentGameViewController.isLoaded && (object)currentGameViewController != (object)this.m_currentViewController)
                    {
                        this.m_currentViewController = currentGameViewController;
                        // loadGame casts this controller to OpeningScreenController. It relies on
                        // the swap made in the previous state having loaded that controller.
                        this.loadGame();
                    }
                    break;
                }
            case OverlayReloadGame.eReloadState.eReloadLoading:
                {
                    OverlayManager overlayManager3 = OverlayManager.it();
                    overlayManager3.showComponent(OverlayComponentType.eOverlayReloadGame);
                    GameViewController currentGameViewController2 = GameControl.it().getCurrentGameViewController();
                    if (currentGameViewController2.isLoaded && (object)currentGameViewController2 != (object)this.m_currentViewController)
                    {
                        this.m_currentViewController = currentGameViewController2;
                        // The reload is finished once a further new controller has loaded: swap
                        // the please-wait label for the continue button over 0.25 s.
                        UIView.animateWithDurationanimations(0.25f, ()=>
                        {
                            m_continueButton.alpha = 1f;
                            m_pleaseWaitLabel.alpha = 0f;
                        });
                    }
                    break;
                }
        }
        base.updateComponent(timeStep);
    }

    public virtual void reloadGameChangedBy(string changedBy)
    {
        // A reload in progress ignores new requests until onContinueTapped returns to idle.
        if (this.m_reloadState != OverlayReloadGame.eReloadState.eReloadStateLast)
        {
            return;
        }
        this.m_overlayShowing = false;
        // A null name takes the deleted path. There is no slot to load, so the machine goes
        // straight to waiting in eReloadLoading.
        if (changedBy != null)
        {
            this.m_explanationLabel.setText(NSString.stringWithFormat("% %.", new object[] { Localisation.GetLocalisedString("SAVE_GAME_PLAYED_OTHER"), changedBy }));
            this.m_saveSlot = SaveGameManager.it().getActiveSlot();
            this.m_reloadState = OverlayReloadGame.eReloadState.eReloadRequestShutdown;
        }
        else
        {
            this.m_explanationLabel.setText(Localisation.GetLocalisedString("SAVE_GAME_DELETED_OTHER"));
            this.m_saveSlot = -1;
            this.m_reloadState = OverlayReloadGame.eReloadState.eReloadLoading;
        }
        this.m_pleaseWaitLabel.alpha = 1f;
        this.m_continueButton.alpha = 0f;
        // Record the controller active now, so later states can tell when a new one has loaded.
        this.m_currentViewController = GameControl.it().getCurrentGameViewController();
        OverlayManager overlayManager = OverlayManager.it();
        overlayManager.showComponent(OverlayComponentType.eOverlayReloadGame);
    }

    public virtual void onContinueTapped()
    {
        // Back to idle: updateComponent stops requesting the overlay, and reloadGameChangedBy
        // accepts requests again.
        this.m_reloadState = OverlayReloadGame.eReloadState.eReloadStateLast;
    }

    public override void dealloc()
    {
        this.m_explanationLabel.release();
        this.m_pleaseWaitLabel.release();
        this.m_continueButton.release();
        base.dealloc();
    }

    public override void onAnimationInFinished()
    {
        base.onAnimationInFinished();
        this.m_overlayShowing = true;
    }

    private void loadGame()
    {
        OpeningScreenController openingScreenController = (OpeningScreenController)this.m_currentViewController;
        openingScreenController.onContinueRequestedWithSlot(this.m_saveSlot);
        this.m_reloadState = OverlayReloadGame.eReloadState.eReloadLoading;
    }

    private enum eReloadState
    {
        eReloadRequestShutdown,
        eReloadShutdown,
        eReloadLoading,
        /// <summary>
        /// Serves as the idle state; no case in updateComponent handles it.
        /// </summary>
        eReloadStateLast
    }
}
