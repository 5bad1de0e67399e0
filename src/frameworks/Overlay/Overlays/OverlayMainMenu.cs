/*
 * Runs the in-game pause menu: a set of pages, one per eMainMenuMode, of which showInMode makes
 * exactly one visible. While m_isShowing is set, gameUpdate asks the overlay manager to show this
 * component and pauses the game every frame. Clearing the flag through resume, escape or a return
 * to the opening screen ends those requests. Leaving actions first ask for confirmation through
 * the shared message box, with this menu as delegate. m_reasonForLeaving records which action
 * asked, and the message box callback uses it to pick escapeFromDungeon or returnToOpeningScreen.
 */
using System;
using ELROREL;
using ExtensionMethods;


public class OverlayMainMenu : OverlayComponent, MessageBoxDelegate, OverlayIAPDelegate
{
    /// <summary>
    /// Pages of the menu. Init sorts them with UIView.compareTag so that the position of each page
    /// matches the eMainMenuMode value that showInMode uses as an index.
    /// </summary>
    private NSArray<UIView> m_viewArray;
    private ELROREL.UIButton m_escapeButton;
    private ELROREL.UIButton m_resumeButton;
    private ELROREL.UIButton m_resumeButton2;
    private UIView m_currentView;
    /// <summary>
    /// Which confirmation is pending. It is read only when the message box answers, and eReasonNone
    /// makes that answer do nothing.
    /// </summary>
    private OverlayMainMenu.eReasonForLeaving m_reasonForLeaving;
    private eMainMenuMode m_mode;
    private bool m_isShowing;

    public OverlayMainMenu()
    {
    }

    public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
    {
        if (base.initWithViewofType(view, theType) != null)
        {
            this.showAnimation = OverlayAnimation.eOverlayAnimationFade;
            this.hideAnimation = OverlayAnimation.eOverlayAnimationFade;
            this.showAnimationDuration = 0.75f;
            this.hideAnimationDuration = 0.75f;
            this.targetTransform = new UnityEngine.Vector2((this.m_coreView.bounds.size.width - this.view.bounds.size.width) / 2f, (this.m_coreView.bounds.size.height - this.view.bounds.size.height) / 2f);
            this.isPortrait = false;
            this.m_currentView = null;
            this.m_reasonForLeaving = OverlayMainMenu.eReasonForLeaving.eReasonNone;
            this.m_mode = eMainMenuMode.eMainMenuMap;
            this.m_viewArray.Sort(new Comparison<UIView>(UIView.compareTag));
        }
        return this;
    }

    public virtual void showInMode(eMainMenuMode mode)
    {
        // During combat on hardcore difficulty, any requested mode is replaced by the map page.
        if (CombatManager.isActive() && CombatManager.it().getInCombat() && Adventure.it().getDifficulty() == eDifficulty.eDifficultyHardcore)
        {
            mode = eMainMenuMode.eMainMenuMap;
        }
        // The mode value is cast straight to an index into the sorted pages, so each mode needs a
        // page at that position.
        this.m_currentView = this.m_viewArray.objectAtIndex((int)mode);
        this.m_mode = mode;
        for (int i = 0; i < this.m_viewArray.count(); i++)
        {
            UIView view = this.m_viewArray.objectAtIndex(i);
            if (i == (int)this.m_mode)
            {
                view.alpha = 1f;
            }
            else
            {
                view.alpha = 0f;
            }
        }
        this.m_isShowing = true;
    }

    public virtual void onMainMenuTapped(object sender)
    {
        this.m_reasonForLeaving = OverlayMainMenu.eReasonForLeaving.eReasonOpeningScreen;
        OverlayMessageBox overlayMessageBox = (OverlayMessageBox)OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox);
        // Passing this as delegate routes the answer to onMessageBoxButtonSelected. The right
        // button carries the OK label and the left one Cancel.
        overlayMessageBox.prepareToDisplayMessagewithTitledelegate(Localisation.GetLocalisedString("ARE_YOU_SURE_QUIT_TO_MAIN"), Localisation.GetLocalisedString("ARE_YOU_SURE"), this);
        overlayMessageBox.displayWithRightButtonleftButton(Localisation.GetLocalisedString("LOC_OK"), Localisation.GetLocalisedString("LOC_CANCEL"));
        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_select, eAudioChannel.eAudioChannelUI, false);
    }

    public virtual void onJournalTapped(object sender)
    {
        OverlayJournal overlayJournal = (OverlayJournal)OverlayManager.it().getComponent(OverlayComponentType.eOverlayJournal);
        overlayJournal.showJournalPageWithPageID(192);
        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_select, eAudioChannel.eAudioChannelUI, false);
    }

    public virtual void onSettingsTapped(object sender)
    {
        OverlayManager.it().showComponent(OverlayComponentType.eOverlaySettings);
        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_select, eAudioChannel.eAudioChannelUI, false);
    }

    public virtual void onResumeTapped(object sender)
    {
        this.m_isShowing = false;
        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_select, eAudioChannel.eAudioChannelUI, false);
    }

    public virtual void onEscapeTapped(object sender)
    {
        this.m_reasonForLeaving = OverlayMainMenu.eReasonForLeaving.eReasonEscape;
        OverlayMessageBox overlayMessageBox = (OverlayMessageBox)OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox);
        // If the shared message box is already up, no second confirmation is opened.
        if (overlayMessageBox.isDisplaying())
        {
            return;
        }
        overlayMessageBox.prepareToDisplayMessagewithTitledelegate(Localisation.GetLocalisedString("ARE_YOU_SURE_QUIT_ESCAPE"), Localisation.GetLocalisedString("ARE_YOU_SURE"), this);
        overlayMessageBox.displayWithRightButtonleftButton(Localisation.GetLocalisedString("LOC_OK"), Localisation.GetLocalisedString("LOC_CANCEL"));
        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_select, eAudioChannel.eAudioChannelUI, false);
    }

    public virtual void onAdditionalContentTapped(object sender)
    {
        OverlayIAP overlayIAP = (OverlayIAP)OverlayManager.it().getComponent(OverlayComponentType.eOverlayIAP);
        // Registers this menu as the purchase screen's delegate before opening it.
        overlayIAP.iapDelegate = this;
        overlayIAP.showScreen();
        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_select, eAudioChannel.eAudioChannelUI, false);
    }

    public virtual void returnToOpeningScreen()
    {
        // Consumables not yet written to the save are saved before swapping to the opening screen.
        if (Store.unsavedConsumables)
        {
            SaveGameManager.it().saveGame();
        }
        this.m_isShowing = false;
        GameViewOptions gv_opts = GameViewOptions.optionsWithName("OpeningScreenController");
        gv_opts.objectVar = null;
        var gvi = new GameViewInit("OpeningScreenController", "StandardLoadingController", gv_opts);
        // Swaps to the opening screen controller through the standard loading controller with no
        // delay. onResumeTapped then clears the showing flag and plays the select sound.
        GameControl.it().swapGameView(gvi, 0f);
        this.onResumeTapped(null);
    }

    public virtual void onMessageBoxButtonSelected(eMessageBoxButtonIndex response)
    {
        eMessageBoxButtonIndex index = response;
        // Only the right (OK) button acts. Cancel leaves the menu as it is, with the reason still
        // recorded.
        if (index == eMessageBoxButtonIndex.eMBRightButton)
        {
            switch (this.m_reasonForLeaving)
            {
                case OverlayMainMenu.eReasonForLeaving.eReasonEscape:
                    // Both leaving actions are queued for the main thread without waiting, so this
                    // callback returns before they run.
                    this.performSelectorOnMainThreadwithObjectwaitUntilDone(new UIViewController.SelectorDelegate(escapeFromDungeon), null, false);
                    return;
                case OverlayMainMenu.eReasonForLeaving.eReasonOpeningScreen:
                    this.performSelectorOnMainThreadwithObjectwaitUntilDone(new UIViewController.SelectorDelegate(returnToOpeningScreen), null, false);
                    return;
                default:
                    return;
            }
        }
    }

    private void dealloc()
    {
        this.m_escapeButton.release();
        this.m_viewArray.release();
        base.dealloc();
    }

    public override void gameUpdate(float timeStep)
    {
        if (this.m_isShowing)
        {
            // Re-requested every frame while the flag is set, together with pausing the game, so
            // the menu stays up and the game stays paused until the flag is cleared.
            OverlayManager.it().showComponent(OverlayComponentType.eOverlayMainMenu);
            GameControl.it().pauseGame();

            if(UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape) ||
               UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.JoystickButton1)){
                // Escape or joystick button 1 acts as resume only when one of the two resume
                // buttons is visible and clickable.
                if(m_resumeButton.IsVisibleAndClickable() || m_resumeButton2.IsVisibleAndClickable()){
                    onResumeTapped(null);
                }
            }
        }
    }

    private void escapeFromDungeon()
    {
        // Clears the showing flag so the menu is no longer re-requested, then requests event chain
        // 84.
        this.m_isShowing = false;
        EventManager.it().requestEventChain(84);
    }

    public void onIAPFinished()
    {

    }

    private enum eReasonForLeaving
    {
        eReasonEscape,
        eReasonOpeningScreen,
        eReasonNone
    }
}
