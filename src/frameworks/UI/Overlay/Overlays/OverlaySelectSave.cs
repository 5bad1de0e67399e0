/*
 * Shows the three save slots side by side, one summary view per slot, each filled from
 * SaveGameManager's data for that slot. The views are built in init, linked to the opening screen
 * controller by setOpeningScreen, and refreshed from the saves on every show. While showing,
 * gameUpdate turns Escape, joystick button 1 or a pending cloud refresh into a back action. That
 * action asks the opening screen controller to toggle the save selection.
 */
using System;
using ELROREL;

public class OverlaySelectSave : OverlayComponent
{
    private UIView m_summaryFrame;
    private ELROREL.UIButton m_backButton;
    /// <summary>
    /// One view per slot; indices 0 to 2 are also the save slot numbers.
    /// </summary>
    private SaveSummaryView[] m_slotViews = new SaveSummaryView[3];
    private OpeningScreenController m_openingScreenController;

    public OverlaySelectSave()
    {
    }

    public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
    {
        if (base.initWithViewofType(view, theType) != null)
        {
            this.showAnimation = OverlayAnimation.eOverlayAnimationFade;
            this.hideAnimation = OverlayAnimation.eOverlayAnimationFade;
            this.showAnimationDuration = 0.25f;
            this.hideAnimationDuration = 0.5f;
            this.targetTransform = new UnityEngine.Vector2((this.m_coreView.bounds.size.width - this.view.bounds.size.width) / 2f, 0f);
            this.isPortrait = false;
            this.m_openingScreenController = null;

            for (int i = 0; i < 3; i++)
            {
                NSMutableDictionary saveDictionary = SaveGameManager.it().loadGame(i);
                SaveSummaryView saveSummaryView = (SaveSummaryView)new SaveSummaryView().initWithSaveinSlot(saveDictionary, i);
                this.m_slotViews[i] = saveSummaryView;
                this.m_summaryFrame.addSubview(saveSummaryView);
                CGRect frame = saveSummaryView.frame;
                // Lays the slots out left to right. With a 300-wide view, slots 0, 1 and 2 start
                // at x 0, 300 and 600.
                frame.origin.x = frame.size.width * (float)i;
                saveSummaryView.setFrame(frame);
                saveSummaryView.release();
            }
        }
        return this;
    }

    public virtual void setOpeningScreen(OpeningScreenController openingScreen)
    {
        // A null controller is ignored and leaves the previous one in place.
        if (openingScreen == null)
        {
            return;
        }
        this.m_openingScreenController = openingScreen;
        for (int i = 0; i < 3; i++)
        {
            this.m_slotViews[i].setOpeningScreenController(openingScreen);
            NSMutableDictionary saveDictionary = SaveGameManager.it().loadGame(i);
            this.m_slotViews[i].updateWithSaveisInitialising(saveDictionary, true);
        }
    }

    public virtual void updateSaveSlotinitialising(ValueType slot, bool isInitialising)
    {
        // The slot arrives boxed and must unbox to 0, 1 or 2 to index m_slotViews.
        int saveSlot = ExtensionMethods.Extensions.intValue(slot);
        NSMutableDictionary saveDictionary = SaveGameManager.it().loadGame(saveSlot);
        this.m_slotViews[saveSlot].updateWithSaveisInitialising(saveDictionary, isInitialising);
    }

    public virtual void updateSaveSlot(ValueType slot)
    {
        this.updateSaveSlotinitialising(slot, false);
    }

    public override void gameUpdate(float timeStep)
    {
        base.gameUpdate(timeStep);

        if (this.state == OverlayComponentState.eOverlayComponentShowing)
        {
            // m_openingScreenController is read whenever neither key was pressed, so
            // setOpeningScreen must have run before this overlay shows.
            if(UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape) ||
               UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.JoystickButton1) ||
               (this.m_openingScreenController.m_tappedToStart == true &&
                GameStartup.CloudRefreshPending() &&
                GameSettings.it().getFeature(eFeature.eFeatureCloud) &&
                CloudManager.manager().cloudAvailable()))
            {
                if(m_backButton.IsVisibleAndClickable()){
                    onBackSelected();
                }
            }
        }
    }

    public virtual void onBackSelected()
    {
        this.m_openingScreenController.toggleSaveGameSelection();
    }

    public override void dealloc()
    {
        for (int i = 0; i < 3; i++)
        {
            this.m_slotViews[i].removeFromSuperview();
            this.m_slotViews[i].release();
        }
        base.dealloc();
    }

    public override void show()
    {
        base.show();
        this.updateSaveSlotinitialising(0, true);
        this.updateSaveSlotinitialising(1, true);
        this.updateSaveSlotinitialising(2, true);
    }

    public override void recalculateDepthCallback(ref int currentDepth)
    {
        // Puts the foreground panel 4 above this view's panel and advances the shared depth by 5.
        // For example, a panel at depth 10 gives the foreground 14.
        this.view.unityPanel.gameObject.transform.FindChild("view/foregroundPanel").GetComponent<UIPanel>().depth = (this.view.unityPanel.depth + ((int)(4)));
        currentDepth = currentDepth + ((int)(5));
    }
}
