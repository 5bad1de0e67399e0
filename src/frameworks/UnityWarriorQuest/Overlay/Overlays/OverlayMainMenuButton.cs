/*
 * Runs the in-dungeon button bar that opens the pause menu and the magic purchase screen. The
 * options button, attemptPause, and Escape or joystick button 1 all lead to onButtonPressed, which
 * opens the main menu on its dungeon page. gameUpdate filters the key path so it does not fire
 * while a crawler is active or other detail overlays are up.
 */
using ELROREL;


public class OverlayMainMenuButton : OverlayComponent
{
	public ELROREL.UIButton m_optionsButton;
    /// <summary>
    /// Whether a crawler was active on the last frame this bar was showing. It blocks the key for
    /// one frame after a crawler closes.
    /// </summary>
    bool crawlerWasActive = false;

    public OverlayMainMenuButton()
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
            this.targetTransform = new UnityEngine.Vector2((this.m_coreView.bounds.size.width - this.view.bounds.size.width) / 2f, 0f);
        }
        return this;
    }

    public virtual void onButtonPressed()
    {
        OverlayMainMenu overlayMainMenu = (OverlayMainMenu)OverlayManager.it().getComponent(OverlayComponentType.eOverlayMainMenu);
        overlayMainMenu.showInMode(eMainMenuMode.eMainMenuDungeon);
        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_select, eAudioChannel.eAudioChannelUI, false);
    }

    public virtual void onMagicButtonPressed()
    {
        // The magic screen opens only on the player's turn, found by comparing state names, and
        // only while the dungeon is idle.
        if (Dungeon.it().getState().getNameDungeonState() == DungeonStatePlayerTurn.getNameStatic() && Dungeon.it().isIdle())
        {
            OverlayBuyMagic overlayBuyMagic = (OverlayBuyMagic)OverlayManager.it().getComponent(OverlayComponentType.eOverlayBuyMagic);
            overlayBuyMagic.showScreen();
            AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_select, eAudioChannel.eAudioChannelUI, false);
        }
    }

    public override void dealloc()
    {
        DungeonFocus.destroy();
        base.dealloc();
    }

    /// <summary>
    /// Lets other code request the pause menu under the same clickable-button check as the key
    /// path, but without the crawler and overlay checks.
    /// </summary>
    public void attemptPause()
    {
        if (this.m_optionsButton.IsVisibleAndClickable())
        {
            this.onButtonPressed();
        }
    }

    public override void gameUpdate(float timeStep)
    {
        if (this.state == OverlayComponentState.eOverlayComponentShowing)
        {
            if(UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape) ||
               UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.JoystickButton1))
            {
                // crawlerWasActive is updated after this check, so a key press on the first frame
                // after a crawler closes is still ignored.
                if (m_optionsButton.IsVisibleAndClickable() && !MapCrawler.Active && !DungeonCrawler.Active && !crawlerWasActive)
                {
                    OverlayTalent talent = (OverlayTalent)OverlayManager.it().getComponent(OverlayComponentType.eOverlayTalent);
                    OverlayItemCard itemCard = (OverlayItemCard)OverlayManager.it().getComponent(OverlayComponentType.eOverlayItemCard);
                    OverlayCharacterSheet character = (OverlayCharacterSheet)OverlayManager.it().getComponent(OverlayComponentType.eOverlayCharacterSheet);
                    OverlaySelectedUnit selectedUnit = (OverlaySelectedUnit)OverlayManager.it().getComponent(OverlayComponentType.eOverlaySelectedUnit);

                    // Each detail overlay blocks the key while displaying, shown or fading out. A
                    // component the manager does not return counts as not blocking, as does a
                    // selected-unit overlay without its talent selector open.
                    if ((talent == null || (!talent.isDisplaying() && talent.state != OverlayComponentState.eOverlayComponentTransitionToHide && talent.state != OverlayComponentState.eOverlayComponentShowing)) &&
                        (itemCard == null || (!itemCard.isDisplaying() && itemCard.state != OverlayComponentState.eOverlayComponentTransitionToHide && itemCard.state != OverlayComponentState.eOverlayComponentShowing)) &&
                        (character == null || (!character.isDisplaying() && character.state != OverlayComponentState.eOverlayComponentTransitionToHide && character.state != OverlayComponentState.eOverlayComponentShowing)) &&
                        (selectedUnit == null || !selectedUnit.isShowingTalentSelector()))
                    {
                        this.onButtonPressed();
                    }
                }
            }

            // Only updated while this bar is showing.
            crawlerWasActive = (MapCrawler.Active || DungeonCrawler.Active);
        }
    }

    public override bool IsModal()
    {
        return false;
    }
}
