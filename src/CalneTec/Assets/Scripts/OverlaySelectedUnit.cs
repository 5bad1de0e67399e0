/*
 * Drives the dungeon HUD panel that shows two selected units side by side. Slot 0 holds the
 * player's unit and slot 1 the enemy, and every per-slot outlet collection is indexed the same way
 * once viewDidLoad has reordered and sorted them. selectUnitforSlot and deselectUnitForSlot fill
 * and clear the slots. Each frame, gameUpdate polls keys and pad buttons, updates the controller
 * hint and action tooltip views, redraws dirty units through showUnit and pulses the tutorial
 * highlight labels. The three talent buttons open a shared talent selector.
 * m_mostRecentTalentIndex remembers the last talent picked per warrior type and category, so
 * showUnit can show that talent first next time.
 */
using System;
using UnityEngine;
using ELROREL;
using Object = UnityEngine.Object;
using eStatusEffect = eStatusEffectType;

/// <summary>
/// Also acts as the gesture recognizer delegate for the long-press recognizers it attaches to its
/// own views.
/// </summary>
public class OverlaySelectedUnit : OverlayComponent, UIGestureRecognizerDelegate
{
    /// <summary>
    /// Two unit panels. After viewDidLoad, index 0 is the panel that contains the friendly status
    /// effect marker child.
    /// </summary>
    private NSArray<UIView> m_selectedUnitViewArray;
    private NSArray<ELROREL.UILabel> m_unitNameLabelArray;
    private NSArray<WQImageView> m_portraitImageArray;
    /// <summary>
    /// One tappable talent button per talent category, in tag order. showUnit fills them in
    /// inventory, learned, context order.
    /// </summary>
    private NSArray<TappableTalentView> m_talentViews;
    private NSArray<UIView> m_gestureViews;
    private NSArray<RGProgressView> m_healthBarViews;
    /// <summary>
    /// Filled from index 0 upward with the unit's visible status effects. Any views left over get a
    /// null talent.
    /// </summary>
    private NSArray<StatusEffectView> m_friendlyStatusEffectViews;
    private NSArray<StatusEffectView> m_enemyStatusEffectViews;
    private NSArray<ELROREL.UILabel> m_woundsLabels;
    private NSArray<ELROREL.UILabel> m_toughnessLabels;
    private NSArray<ELROREL.UILabel> m_rangedLabels;
    private NSArray<ELROREL.UILabel> m_meleeLabels;
    private NSArray<WQImageView> m_rangedIcons;
    /// <summary>
    /// Highlight labels are off at alpha 0. Any positive alpha arms them, and updateHighlightLabels
    /// then pulses them.
    /// </summary>
    private UIImageView m_highlightAttackLabel;
    private UIImageView m_highlightWOPLabel;
    private UIImageView m_highlightSpellLabel;
    private UIImageView m_highlightExpandLabel;
    private UIImageView m_highlightSwipeLabel;
    private ELROREL.UIButton m_dismissButton;
    private TalentSelectionView m_talentSelector;
    private UIView m_talentSelectorParent;
    /// <summary>
    /// Talent view and callback captured when the selector opens. onTalentSelected invokes the
    /// callback, and stopShowingTalentSelector refreshes the view, so both must be set while the
    /// selector is open.
    /// </summary>
    private TappableTalentView m_selectingTalentView;
    private TalentCallback m_selectingTalentViewCallback;
    
    /// <summary>
    /// Phase fed to Mathf.Sin for the highlight pulse. updateHighlightLabels keeps it in the range
    /// 0 to π.
    /// </summary>
    private float m_flasherValue = 0;
    /// <summary>
    /// Upper bound for the talent-view scan in receiveNavFocus. It matches the three talent views
    /// and the three entries of m_talentViewPosX.
    /// </summary>
    private enum TalentUICategories
    {
        eMaxTalentUICategories = 3
    };

    private ELROREL.UIButton m_inventoryButton;

    /// <summary>
    /// Indexed by casting eSelectionType to int. A null entry means the slot is empty and its panel
    /// is faded out or fading.
    /// </summary>
    private Unit[] m_selectedUnit = new Unit[2];

    private UIView m_controllerBackImage;
    private UIView m_controllerEndTurnImage;
    private UIView m_controllerInventoryImage;
    private UIView m_actionTooltipImage;
    private ELROREL.UILabel m_controllerBackText;
    private ELROREL.UILabel m_controllerEndTurnText;
    private ELROREL.UILabel m_controllerInventoryText;
    private ELROREL.UILabel m_actionTooltipText;

    /// <summary>
    /// These flags hide controller hints once the player has used the matching button. gameUpdate
    /// forces the pressed and held flags back to false every frame inside a tutorial dungeon.
    /// </summary>
    public bool controllerMessageHasShown;
    public bool endTurnButtonHasBeenHeld;
    public bool backHasBeenPressed;
    public bool inventoryHasBeenPressed;

    /// <summary>
    /// Left x position of each talent view as laid out at init. showUnit moves views into these
    /// slots so that non-empty categories pack to the left.
    /// </summary>
    private float[] m_talentViewPosX = new float[3];

    /// <summary>
    /// Rows are warrior type IDs and columns are talent categories. Each cell holds the ID of the
    /// talent last chosen from the selector, and 0 means none yet. A warrior type of 12 or more, or
    /// a category of 7 or more, indexes past the array.
    /// </summary>
    private int[,] m_mostRecentTalentIndex = new int[12, 7];

    public OverlaySelectedUnit()
    {
    }

    /// <summary>
    /// The setup runs only when base initialisation succeeds, but the method returns this either
    /// way.
    /// </summary>
    public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
    {
        if (base.initWithViewofType(view, theType) != null)
        {
            this.name = "OverlaySelectedUnit";
            this.showAnimation = OverlayAnimation.eOverlayAnimationFade;
            this.hideAnimation = OverlayAnimation.eOverlayAnimationFade;
            this.showAnimationDuration = 0.2f;
            this.hideAnimationDuration = 0.2f;

            // Centres the panel horizontally and bottom-aligns it. For example, a 1024x768 core
            // view and a 600x200 panel give a target of (212, 568).
            targetTransform = new Vector2(((m_coreView.bounds.size.width - (float)this.view.bounds.size.width) / 2), ((m_coreView.bounds.size.height - (float)this.view.bounds.size.height)));
            
            isPortrait = false;
            
            // Both panels start invisible. Each health bar gets its fill and frame images, with
            // the numeric label turned off.
            for (int i = 0; i < 2; i++)
            {
                m_selectedUnitViewArray.objectAtIndex(i).setAlpha(0);
                var progress = m_healthBarViews.objectAtIndex(i);
                progress.setProgressImageNameandBorderImageName("Health_Bar.png", "Health_Bar_Frame.png");
                progress.setShowLabel(false);
            }
            
            m_flasherValue = 0;
            m_highlightAttackLabel.alpha = 0;
            m_highlightExpandLabel.alpha = 0;
            m_highlightSpellLabel.alpha = 0;
            m_highlightWOPLabel.alpha = 0;
            m_highlightSwipeLabel.alpha = 0;
            m_talentSelectorParent.alpha = 0;
            m_selectedUnit[0] = null;
            m_selectedUnit[1] = null;
            
            // Clears the remembered talent choices, so a re-initialised overlay shows the first
            // suitable talent for every category.
            for (int a = 0; a < 12; a++)
            {
                for (int b = 0; b < 7; b++)
                {
                    m_mostRecentTalentIndex[a, b] = 0;
                }
            }
            
            m_selectingTalentView = null;
            m_selectingTalentViewCallback = null;
            // Long-pressing gesture view 0 opens the character sheet for the friendly slot, and
            // gesture view 1 does the same for the enemy slot. Only view 0 allows key navigation
            // past 45 degrees.
            UILongPressGestureRecognizer panGest = new UILongPressGestureRecognizer().initWithTargetaction(this, onLongPressFriend);
            m_gestureViews.objectAtIndex(0).addGestureRecognizer(panGest);
            ((UIWidget)m_gestureViews.objectAtIndex(0).unityWidget).gameObject.GetComponent<UIKeyNavigation>().allowOver45Degrees = true;
            panGest.release();
            UILongPressGestureRecognizer EnemyLongPress = new UILongPressGestureRecognizer().initWithTargetaction(this, onLongPressEnemy);
            m_gestureViews.objectAtIndex(1).addGestureRecognizer(EnemyLongPress);
            EnemyLongPress.release();
            
            // Each status effect view gets its own long-press recognizer, and the view handles the
            // press itself.
            foreach (var statusEffectView in m_friendlyStatusEffectViews)
            {
                UILongPressGestureRecognizer longPressGest = new UILongPressGestureRecognizer().initWithTargetaction(statusEffectView, statusEffectView.onLongPress);
                statusEffectView.addGestureRecognizer(longPressGest);
                longPressGest.release();
            }
            
            foreach (var statusEffectView in m_enemyStatusEffectViews)
            {
                UILongPressGestureRecognizer longPressGest = new UILongPressGestureRecognizer().initWithTargetaction(statusEffectView, statusEffectView.onLongPress);
                statusEffectView.addGestureRecognizer(longPressGest);
                longPressGest.release();
            }
            
            // Records the talent views' original x positions in tag order. A fourth talent view
            // would index past the three-entry array.
            int i2 = 0;
            foreach (var item in m_talentViews)
            {
                m_talentViewPosX[i2] = item.frame.origin.x;
                ++i2;
            }
            
            // Every talent view shares one empty list and has no talent until a unit is shown.
            // Taps on any view are routed to onTalentActivated.
            UnitTalentList emptyTalentList = new UnitTalentList();
            foreach (TappableTalentView talentView in m_talentViews)
            {
                talentView.setDelegateandCallback(this, new TalentCallback(onTalentActivated));
                talentView.setTalentList(emptyTalentList);
                talentView.setTalent(null);
            }

            // The controller hint views are optional outlets, so each one is null-checked before
            // it is hidden.
            if (m_controllerBackImage != null)
            {
                m_controllerBackImage.alpha = 0f;
            }

            if (m_controllerInventoryImage != null)
            {
                m_controllerInventoryImage.alpha = 0f;
            }

            if (m_controllerEndTurnImage != null)
            {
                m_controllerEndTurnImage.alpha = 0f;
            }

            if (m_controllerBackText != null)
            {
                m_controllerBackText.alpha = 0f;
            }
            if (m_controllerInventoryText != null)
            {
                m_controllerInventoryText.alpha = 0f;
            }
            if (m_controllerEndTurnText != null)
            {
                m_controllerEndTurnText.alpha = 0f;
            }

            // Only the image is null-checked. The tooltip text is assumed to exist whenever the
            // image does.
            if (m_actionTooltipImage != null)
            {
                m_actionTooltipImage.alpha = 0f;
                m_actionTooltipText.alpha = 0f;
            }

            // On TV builds, the hint text names the button the player actually has. A remote alone
            // gets the Back wording, a non-remote controller alone gets the X wording, and both or
            // neither get the combined wording.
            if (GameStartup.tvMode)
            {
                if (m_controllerBackText != null)
                {
                    if (GameStartup.remoteFound && !GameStartup.nonRemoteFound)
                    {
                        AliasManager.it().setAlias("Back or X button", Localisation.GetLocalisedString("CONTROLLER_BACK_BUTTON"));
                    }
                    else if (GameStartup.nonRemoteFound && !GameStartup.remoteFound)
                    {
                        AliasManager.it().setAlias("Back or X button", Localisation.GetLocalisedString("CONTROLLER_X_BUTTON"));
                    }
                    else
                    {
                        AliasManager.it().setAlias("Back or X button", Localisation.GetLocalisedString("CONTROLLER_BACK_OR_X_BUTTON"));
                    }

                    m_controllerBackText.text = Localisation.GetLocalisedString("CONTROLLER_ACCESS_SKILLS_BAR");
                }
            }

            controllerMessageHasShown = false;
            backHasBeenPressed = false;
            inventoryHasBeenPressed = false;
            endTurnButtonHasBeenHeld = false;
        }
        return this;
    }

    /// <summary>
    /// Points the selector at the given list, with onTalentSelected as the pick handler. It places
    /// the selector above the tapped view and refreshes every other talent view. The tapped view is
    /// skipped, so its own state is left to the caller.
    /// </summary>
    public virtual void showTalentSelectorWithListdelegateandCallback(UnitTalentList talentList, TappableTalentView delegateVar, TalentCallback callback)
    {
        m_selectingTalentView = delegateVar;
        m_selectingTalentViewCallback = callback;
        m_talentSelector.setTalentListwithDelegateandCallback(talentList, this, onTalentSelected);
        showTalentSelectorAboveView(delegateVar);
        foreach (TappableTalentView view in m_talentViews)
        {
            if (view == delegateVar)
            {
                continue;
            }
            view.refresh();
        }
    }

    /// <summary>
    /// A zero or negative step, such as while paused, skips all input, hint, unit and highlight
    /// processing for the frame.
    /// </summary>
    public override void gameUpdate(float timeStep)
    {
        if (timeStep <= 0.0f)
        {
            return;
        }

        // Back (Escape or pad button 1) closes the selector only when certain conditions all hold.
        // The talent and item card overlays must each be absent or not displaying, showing or
        // hiding. The options button must also be absent or visible and clickable. Otherwise the
        // press is left to those overlays.
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton1))
        {
            if (isShowingTalentSelector())
            {
                OverlayTalent talentOverlay = (OverlayTalent)OverlayManager.it().getComponent(OverlayComponentType.eOverlayTalent);
                OverlayItemCard itemCardOverlay = (OverlayItemCard)OverlayManager.it().getComponent(OverlayComponentType.eOverlayItemCard);
                OverlayMainMenuButton optionsOverlay = (OverlayMainMenuButton)OverlayManager.it().getComponent(OverlayComponentType.eOverlayMainMenuButton);

                if ((talentOverlay == null || (!talentOverlay.isDisplaying() && talentOverlay.state != OverlayComponentState.eOverlayComponentTransitionToHide && talentOverlay.state != OverlayComponentState.eOverlayComponentShowing)) &&
                    (itemCardOverlay == null || (!itemCardOverlay.isDisplaying() && itemCardOverlay.state != OverlayComponentState.eOverlayComponentTransitionToHide && itemCardOverlay.state != OverlayComponentState.eOverlayComponentShowing)) &&
                    (optionsOverlay == null || optionsOverlay.m_optionsButton.IsVisibleAndClickable()))
                {
                    stopShowingTalentSelector();
                }
            }
        }

        // GetKey stays true on every frame the key is held. While the inventory button is visible
        // and clickable, onInventoryTapped therefore runs on each of those frames.
        if (Input.GetKey(KeyCode.JoystickButton3) || Input.GetKey(KeyCode.I))
        {
            if (m_inventoryButton.IsVisibleAndClickable())
            {
                onInventoryTapped();
                inventoryHasBeenPressed = true;
            }
        }

        // The hint logic runs only when all six hint views exist. Outside TV mode, or while the
        // inventory button is unavailable, all six hints are hidden.
        if (m_controllerInventoryImage != null && m_controllerBackImage != null && m_controllerEndTurnImage != null && m_controllerInventoryText != null && m_controllerBackText != null && m_controllerEndTurnText != null)
        {
            if (GameStartup.tvMode && m_inventoryButton.IsVisibleAndClickable())
            {
                var dungeonFolder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder);
                DictionaryValueItem val0 = dungeonFolder.objectForKey("is_tutorial_dungeon");
                bool showEndTurn = true;
                bool showInventory = true;
                bool showBack = true;
                // In a tutorial dungeon, each hint appears only after the tutorial banner has
                // shown its message. The pressed flags are cleared each frame, so the hints stay
                // up for the whole tutorial.
                if (val0.boolValue())
                {
                    OverlayTutorialBanner tutorialBanner = (OverlayTutorialBanner)OverlayManager.it().getComponent(OverlayComponentType.eOverlayTutorialBanner);
                    showEndTurn = tutorialBanner != null && tutorialBanner.hasShownEndTurnMessage;
                    showInventory = tutorialBanner != null && tutorialBanner.hasShownInventoryMessage;
                    showBack = tutorialBanner != null && tutorialBanner.hasShownBackMessage;
                    endTurnButtonHasBeenHeld = false;
                    inventoryHasBeenPressed = false;
                    backHasBeenPressed = false;
                }

                // The end turn and inventory hints appear only with a non-remote controller. Each
                // hint shows its image at half alpha and its text at full alpha until the player
                // uses that button.
                if (GameStartup.nonRemoteFound)
                {
                    m_controllerEndTurnImage.alpha = showEndTurn && !endTurnButtonHasBeenHeld ? 0.5f : 0f;
                    m_controllerEndTurnText.alpha = showEndTurn && !endTurnButtonHasBeenHeld ? 1f : 0f;
                    m_controllerInventoryImage.alpha = showInventory && !inventoryHasBeenPressed ? 0.5f : 0f;
                    m_controllerInventoryText.alpha = showInventory && !inventoryHasBeenPressed ? 1f : 0f;
                }
                else
                {
                    m_controllerEndTurnImage.alpha = 0f;
                    m_controllerEndTurnText.alpha = 0f;
                    m_controllerInventoryImage.alpha = 0f;
                    m_controllerInventoryText.alpha = 0f;
                }

                // The && binds before the ||. The back hint hides when it has already shown and
                // Back was pressed, or the dungeon crawler is inactive, or the tutorial has not
                // reached it. Showing it sets controllerMessageHasShown.
                if (controllerMessageHasShown && backHasBeenPressed || !DungeonCrawler.Active || !showBack)
                {
                    m_controllerBackImage.alpha = 0f;
                    m_controllerBackText.alpha = 0f;
                }
                else
                {
                    m_controllerBackImage.alpha = 0.5f;
                    m_controllerBackText.alpha = 1f;
                    controllerMessageHasShown = true;
                }
            }
            else
            {
                m_controllerBackImage.alpha = 0f;
                m_controllerBackText.alpha = 0f;
                m_controllerEndTurnImage.alpha = 0f;
                m_controllerEndTurnText.alpha = 0f;
                m_controllerInventoryImage.alpha = 0f;
                m_controllerInventoryText.alpha = 0f;
            }
        }

        // A unit that is no longer placed is dropped from its slot. Otherwise the health bar
        // animation advances every frame, but the labels and talents are rebuilt only when the
        // unit reports itself dirty.
        for (int i = 0; i < 2; i++)
        {
            if (m_selectedUnit[i] == null)
            {
                continue;
            }
            
            if (!m_selectedUnit[i].isPlaced())
            {
                deselectUnitForSlot((eSelectionType)i);
            }
            else
            {
                m_healthBarViews.objectAtIndex(i).gameUpdate(timeStep);
                if (m_selectedUnit[i].getDirty() == false)
                {
                    continue;
                }
                showUnit((eSelectionType)i);
            }
        }

        // On TV builds, the action tooltip follows the dungeon crawler. The text comes first from
        // the selected unit's action toward the crawler's position. Failing that, a different
        // player unit on the cell gives the select text, and an AI unit other than the selected
        // enemy gives the info text.
        if (GameStartup.tvMode && m_actionTooltipImage != null)
        {
            if(DungeonCrawler.Active)
            {
                string actionTooltip = null;
                // Get the position of the DungeonCrawler
                Vector4 dungeonCrawlerTarget = new Vector4(DungeonCrawler.getPosition().x, DungeonCrawler.getPosition().y, DungeonCrawler.getPosition().z, 1.0f);
                // If we have a selected unit, get the action based on it's action enum result
                if (m_selectedUnit[0] != null)
                {
                    actionTooltip = m_selectedUnit[0].getActionString(dungeonCrawlerTarget);
                }

                // If we didn't get an action string from the player unit, we may be able
                // to get one from the unit we're inhabiting.
                if (actionTooltip == null)
                {
                    Unit unitInhabitingSpace = Dungeon.it().getUnitFromWorldPosition(dungeonCrawlerTarget);
                    if (unitInhabitingSpace != null && (unitInhabitingSpace.getPlayerType() == ePlayerType.ePlayer) && unitInhabitingSpace != m_selectedUnit[0])
                    {
                        actionTooltip = Localisation.GetLocalisedString("LOC_ACTION_SELECT");
                    }
                    else if (unitInhabitingSpace != null && (unitInhabitingSpace.getPlayerType() == ePlayerType.ePlayerAI) && unitInhabitingSpace != m_selectedUnit[1])
                    {
                        actionTooltip = Localisation.GetLocalisedString("LOC_ACTION_INFO");
                    }
                }

                // If we got an action string, position the action tooltip to the right of the dungeon
                // crawler and update it. Otherwise, set it to be invisible -- IE, a player unit has died
                // or was deselected.
                if (actionTooltip != null)
                {
                    // A tooltip forces this overlay to show, even if it was hidden.
                    OverlayManager.it().showComponent(OverlayComponentType.eOverlaySelectedUnit);
                    if (GameStartup.nonRemoteFound)
                    {
                        actionTooltip = "A: " + actionTooltip;
                    }
                    // Determine the position of the DungeonCrawler in world space
                    ELROREL.Camera theCamera = ELROREL.Camera.getActiveCamera();
                    // The anchor point is 0.4 world units to the camera's right of the crawler,
                    // then nudged 1 pixel right in screen space.
                    Vector3 worldSpaceOfCrawler = DungeonCrawler.getPosition() + theCamera.unityCamera.transform.right * 0.4f;
                    // Convert that point to a screen space coordinate
                    Vector4 myScreenPosition = (Vector4)theCamera.unityCamera.WorldToScreenPoint(worldSpaceOfCrawler);
                    myScreenPosition.x += 1;
                    // Convert that screen space coordinate to a view space coordinate in relative screen units
                    float offsetFromLeft = myScreenPosition.x / Screen.width;
                    float realAspectRatio = (float)Screen.width / (float)Screen.height;
                    float baselineAspectRatio = (4f / 3f);
                    float targetWidth = 1024f * realAspectRatio / baselineAspectRatio;
                    offsetFromLeft *= targetWidth;
                    offsetFromLeft -= (targetWidth - 1024f) * 0.5f;
                    // Flips y so that 0 is the top of the 768-high layout. The widget position
                    // negates it again, because the widget's y grows upward.
                    Vector2 viewSpaceCoordinates = new Vector2(offsetFromLeft, 768f * (1 - (myScreenPosition.y / Screen.height)));

                    // Position the action tooltip accordingly.
                    m_actionTooltipImage.setAlpha(1f);
                    m_actionTooltipText.setAlpha(1f);
                    m_actionTooltipText.text = actionTooltip;
                    m_actionTooltipText.unityWidget.transform.localPosition = new Vector3(viewSpaceCoordinates.x, -viewSpaceCoordinates.y, 0);
                    m_actionTooltipImage.unityWidget.UpdateAnchors();
                }
                else
                {
                    m_actionTooltipImage.setAlpha(0f);
                    m_actionTooltipText.setAlpha(0f);
                }
            }
            else
            {
                m_actionTooltipImage.setAlpha(0f);
                m_actionTooltipText.setAlpha(0f);
            }
        }

        // Runs on every frame that has a positive time step, whatever happened above.
        updateHighlightLabels(timeStep);
    }

    /// <summary>
    /// The selector is hidden instantly, so isShowingTalentSelector returns false straight away.
    /// </summary>
    public virtual void hideTalentSelector()
    {
        m_talentSelectorParent.alpha = 0;
    }

    /// <summary>
    /// Empties both slots and clears the talent views without fading the unit panels. Any later
    /// showUnit needs a fresh selectUnitforSlot.
    /// </summary>
    public virtual void reset()
    {
        for (int i = 0; i < 2; i++)
        {
            m_selectedUnit[i] = null;
        }
        foreach (TappableTalentView item in m_talentViews)
        {
            item.setTalent(null);
        }
        hideTalentSelector();
    }

    /// <summary>
    /// Does nothing while the dungeon blackboard's inhibit_character_sheet value is nonzero. The
    /// panel fades in only when the slot was empty. Replacing one unit with another keeps it
    /// visible.
    /// </summary>
    public virtual void selectUnitforSlot(Unit unit, eSelectionType selection)
    {
        var dungeonFolder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder);
        DictionaryValueItem inhibitDungeonState = dungeonFolder.objectForKey("inhibit_character_sheet");
        if (inhibitDungeonState.intValue() != 0)
        {
            return;
        }

        if (m_selectedUnit[(int)selection] == null)
        {
            UIView unitView = m_selectedUnitViewArray.objectAtIndex((int)selection);
            UIView.animateWithDurationanimations(0.2f,
                delegate () { unitView.alpha = 1.0f; }
            );
        }
        hideTalentSelector();
        m_selectedUnit[(int)selection] = unit;
        // Snaps the bar to the new unit's health with zero duration. showUnit then sets the same
        // values again over 1 second.
        m_healthBarViews.objectAtIndex((int)selection).setProgresstotaloverSeconds(unit.getWounds(), unit.getProperty(eCharacterProperty.eMaxWounds), 0.0f);
        WQImageView portrait = m_portraitImageArray.objectAtIndex((int)selection);
        var owner = unit.getOwner();
        int charID = (int)owner.getCSID();
        // A zero owner ID falls back to the unit metadata's ID. If both are zero, the portrait
        // keeps whatever image it had before.
        if(charID == 0) //players just return the group id which is hte metadata kind so dig into the metadata to find that
        {
            var metadata = unit.getMetadata();
            if(metadata != null)
            {
                charID = metadata.getCSID();
            }
        }

        if (charID != 0)
        {
            var resourceID = GlobalMembersDungeonHelper.getUnitIconID(charID);
            portrait.setImageID(resourceID);
        }

        showUnit((eSelectionType)selection);
    }

    /// <summary>
    /// The labels keep the old unit's text while the panel fades out over 0.2 seconds.
    /// </summary>
    public virtual void deselectUnitForSlot(eSelectionType selection)
    {
        m_selectedUnit[(int)selection] = null;
        hideTalentSelector();
        UIView unitView = m_selectedUnitViewArray.objectAtIndex((int)selection);

        UIView.animateWithDurationanimations(0.2f,
            delegate () { unitView.alpha = 0.0f; }
        );
    }

    /// <summary>
    /// An alpha of 0.1 arms the pulse in updateHighlightLabels, and 0 stops it.
    /// </summary>
    public virtual void setEnableAttackTutorialHighlight(bool enable)
    {
        m_highlightAttackLabel.alpha = enable ? 0.1f: 0f;
    }
    
    /// <summary>
    /// The spell tutorial arms both the WOP label and the expand label.
    /// </summary>
    public virtual void setEnableSpellTutorialHighlight(bool enable)
    {
        m_highlightWOPLabel.alpha = enable ? 0.1f: 0f;
        m_highlightExpandLabel.alpha = enable ? 0.1f: 0f;
    }
    
    /// <summary>
    /// The journal tutorial drives the label stored as m_highlightSpellLabel.
    /// </summary>
    public virtual void setEnableJournalTutorialHighlight(bool enable)
    {
        m_highlightSpellLabel.alpha = enable ? 0.1f: 0f;
    }

    /// <summary>
    /// Alpha doubles as the open flag, so a selector that is fading out still counts as showing
    /// until its alpha reaches 0.
    /// </summary>
    public virtual bool isShowingTalentSelector()
    {
        return m_talentSelectorParent.alpha > 0.0f;
    }

    /// <summary>
    /// The phase advances by 10/(2π) ≈ 1.59 per second and wraps to 0 past π. Sin therefore rises
    /// from 0 to 1 and back in about 2 seconds. The 0.1 floor keeps an armed label above 0, so only
    /// a setEnable call with false turns it off.
    /// </summary>
    public virtual void updateHighlightLabels(float timeStep)
    {
        float TWO_PI = (Mathf.PI * 2.0f);
        float period = (10.0f / TWO_PI);
        m_flasherValue += (period * timeStep);
        if (m_flasherValue > Mathf.PI)
        {
            m_flasherValue = 0;
        }
        if (m_highlightAttackLabel.alpha > 0)
        {
            m_highlightAttackLabel.alpha = Mathf.Max(Mathf.Sin(m_flasherValue), 0.1f);
        }
        if (m_highlightExpandLabel.alpha > 0)
        {
            m_highlightExpandLabel.alpha = Mathf.Max(Mathf.Sin(m_flasherValue), 0.1f);
        }
        if (m_highlightSpellLabel.alpha > 0)
        {
            m_highlightSpellLabel.alpha = Mathf.Max(Mathf.Sin(m_flasherValue), 0.1f);
        }
        if (m_highlightWOPLabel.alpha > 0)
        {
            m_highlightWOPLabel.alpha = Mathf.Max(Mathf.Sin(m_flasherValue), 0.1f);
        }
    }

    public override void dealloc()
    {
        base.dealloc();
    }
    
    /// <summary>
    /// Fixes the order of the outlet collections. The two panels are swapped unless the first one
    /// contains a child named m_friendlyStatusEffectViews. Every other collection is sorted by view
    /// tag, so index 0 and index 1 refer to the same slot across all arrays.
    /// </summary>
    protected override void viewDidLoad()
    {
        base.viewDidLoad();
        
        NSArray<UIView> selectedUnitViewArray = new NSArray<UIView>();
        
        UIView selectedUnit0 = m_selectedUnitViewArray[0];
        if (selectedUnit0.unityWidget.transform.FindChild("m_friendlyStatusEffectViews") != null)
        {
            //we found the marker for the friendly unit so the order is already right
            selectedUnitViewArray.Add(m_selectedUnitViewArray[0]);
            selectedUnitViewArray.Add(m_selectedUnitViewArray[1]);
        }
        else
        {
            //we found the marker for the enemy unit so we need to swap this array around
            selectedUnitViewArray.Add(m_selectedUnitViewArray[1]);
            selectedUnitViewArray.Add(m_selectedUnitViewArray[0]);
        }
        m_selectedUnitViewArray = selectedUnitViewArray;
        
        m_unitNameLabelArray.Sort(UIView.compareTag);
        m_portraitImageArray.Sort(UIView.compareTag);
        m_talentViews.Sort(UIView.compareTag);
        m_gestureViews.Sort(UIView.compareTag);
        m_healthBarViews.Sort(UIView.compareTag);
        m_friendlyStatusEffectViews.Sort(UIView.compareTag);
        m_enemyStatusEffectViews.Sort(UIView.compareTag);
        m_woundsLabels.Sort(UIView.compareTag);
        m_toughnessLabels.Sort(UIView.compareTag);
        m_rangedLabels.Sort(UIView.compareTag);
        m_meleeLabels.Sort(UIView.compareTag);
        m_rangedIcons.Sort(UIView.compareTag);
        
        m_talentSelector.setupOutletCollections();
    }
    
    /// <summary>
    /// Moves the selector horizontally over the tapped view and fades it in. When the fade finishes
    /// under the controller scheme, focus goes to the selector entry for the view's current talent.
    /// </summary>
    private void showTalentSelectorAboveView(TappableTalentView view)
    {
        CGRect thisFrame = m_talentSelector.frame;
        thisFrame.origin.x = view.frame.origin.x;
        m_talentSelector.setFrame(thisFrame);
        UIView.animateWithDurationanimationscompletion(0.2f,
                                                       delegate () { m_talentSelectorParent.alpha = 1.0f; },
                                                       delegate (int complete)
                                                       { 
            if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
            {
                TappableTalentView selectedView = m_talentSelector.findSelectedViewOrDefault(view.m_talent);
                if (selectedView != null)
                {
                    UICamera.selectedObject = selectedView.m_gestureView.unityWidget.gameObject;
                }
            }
                                                       }
                                                        );
        string colourMotif = view.getColourMotifImage();
        m_talentSelector.setColourMotif(colourMotif);
    }
    
    /// <summary>
    /// Rebuilds one panel from its unit. The friendly branch fills the ranged stat, status effects
    /// and talent buttons. The enemy branch fills the ranged stat, name and status effects. Both
    /// then update wounds, toughness, melee and health.
    /// </summary>
    private void showUnit(eSelectionType selection)
    {
        Unit unit = m_selectedUnit[(int)selection];
        //player[0] or enemy[1]
        if (selection == eSelectionType.eFriend)
        {
            // The pin state is announced only once per unit, gated by the unit's pinning-shown
            // flag. An unpinned unit with steps left and adjacent enemies shows the unpin text. A
            // pinned unit unlocks a journal page and shows the pinned text.
            if (!unit.getPinningShown())
            {
                unit.setPinningShown();
                if (!unit.isPinned() && unit.getStepsRemaining() != 0 && unit.hasAdjacentEnemies())
                {
                    CombatTextManager.it().triggerCombatTextUp(unit.getTransform().GetColumn(3), 1.0f, UIColor.whiteColor, 1.0f, Localisation.GetLocalisedString("LOC_UNPIN"));
                }
                else if (unit.isPinned())
                {
                    Journal.it().unlockWithPageID(11, true, false, false);                        Journal.it().showUnlockNotification();
                    CombatTextManager.it().triggerCombatTextUp(unit.getTransform().GetColumn(3), 1.0f, UIColor.whiteColor, 1.0f, Localisation.GetLocalisedString("LOC_PINNED"));
                }
            }
            m_unitNameLabelArray.objectAtIndex(0).setText(unit.getName());
            UnitTalentPowerStore powerStore = unit.getPowerStore();
            // The ranged slot shows whichever resource the power store uses. Blessed shows
            // blessings remaining, faith shows ranged attacks, and any other type shows additional
            // power. Without a store shown on the character sheet, it shows ranged attacks with
            // its own icon.
            if (powerStore != null && powerStore.getAppearsOnCharacterSheet())
            {
                switch(powerStore.getMagicType())
                {
                    case WQMagicType.eWQMagicTypeBlessed:
                    {
                        UnitTalentBlessingStore blessingStore = (UnitTalentBlessingStore)powerStore;
                        m_rangedLabels.objectAtIndex(0).setText(NSString.stringWithFormat("%i", blessingStore.getBlessingsRemaining()));
                        m_rangedIcons.objectAtIndex(0).setClearImageID(289);
                        break;
                    }
                    case WQMagicType.eWQMagicTypeFaith:
                    {
                        m_rangedLabels.objectAtIndex(0).setText(NSString.stringWithFormat("%i", unit.getRangedAttacksRemaining()));
                        m_rangedIcons.objectAtIndex(0).setClearImageID(1093);
                        break;
                    }
                    default:
                    {
                        m_rangedLabels.objectAtIndex(0).setText(NSString.stringWithFormat("%i", powerStore.getAdditionalPower()));
                        m_rangedIcons.objectAtIndex(0).setClearImageID(288);
                        break;
                    }
                }
            }
            else
            {
                m_rangedLabels.objectAtIndex(0).setText(NSString.stringWithFormat("%i", unit.getRangedAttacksRemaining()));
                m_rangedIcons.objectAtIndex(0).setClearImageID(286);
            }
            
            //status effect views
            int i = 0;
            int count = m_friendlyStatusEffectViews.count();
            foreach (IUnitTalent talent in unit.getStatusEffectList())
            {
                if (talent.getStatusEffectType() == eStatusEffect.eStatusEffectNone)
                {
                    continue;
                }
                var statusEffectView = m_friendlyStatusEffectViews.objectAtIndex(i);
                statusEffectView.setTalent(talent);
                ++i;
                if (i >= count)
                {
                    //no room for more views
                    break;
                }
            }
            //remove unused views
            for (; i < count; i++)
            {
                var statusEffectView = m_friendlyStatusEffectViews.objectAtIndex(i);
                statusEffectView.setTalent(null);
            }
            
            UnitTalentList talentList;
            
            WQTalentCategory[] talentCategories =
            { 
               WQTalentCategory.eWQTalentCategoryInventory,
               WQTalentCategory.eWQTalentCategoryLearned,
               WQTalentCategory.eWQTalentCategoryContext 
            };
            
            //set talents
            if (unit.getPlayerType() == ePlayerType.ePlayer)
            {
                int c = 0;
                int j = 0;
                for (int i2 = 0; i2 < 3; ++i2)
                {
                    talentList = unit.getTalentList(talentCategories[c]);
                    TappableTalentView view = m_talentViews.objectAtIndex(i2);
                    view.setTalentList(talentList);
                    if (talentList.empty())
                    {
                        view.setTalent(null);
                    }
                    else
                    {
                        // A talent is eligible when it has no magic type or matches the power
                        // store's type. The remembered talent ID wins if it is eligible. Otherwise
                        // the first eligible talent is used, and null if none qualify.
                        WQMagicType magicType = (powerStore != null) ? powerStore.getMagicType() : WQMagicType.eWQMagicTypeNone;
                        UnitMetadata metadata = unit.getMetadata();
                        int mostRecentTalent = m_mostRecentTalentIndex[(int)metadata.getWarriorTypeID(), (int)talentCategories[c]];
                        IUnitTalent suitableTalent = null;
                        IUnitTalent bestTalent = null;
                        foreach (var talent in talentList)
                        {
                            if ((talent.getMagicType() == WQMagicType.eWQMagicTypeNone) || (talent.getMagicType() == magicType))
                            {
                                if (talent.getID() == mostRecentTalent)
                                {
                                    bestTalent = talent;
                                    break;
                                }
                                if (suitableTalent == null)
                                {
                                    suitableTalent = talent;
                                }
                            }
                        }
                        CGRect viewFrame = view.frame;
                        viewFrame.origin.x = m_talentViewPosX[j];
                        view.frame = viewFrame;
                        
                        if (bestTalent != null)
                        {
                            view.setTalent(bestTalent);
                        }
                        else
                        {
                            view.setTalent(suitableTalent);
                        }
                        ++j;
                    }
                    ++c;
                }
            }
            
            // If the selector is open during a redraw, it is reopened with the selecting view's
            // current list. Its callback becomes that view's setTalent, and the expand button of
            // that view is hidden again.
            if (m_talentSelectorParent.alpha > 0.0f)
            {
                if (m_selectingTalentView != null)
                {
                    showTalentSelectorWithListdelegateandCallback(m_selectingTalentView.getTalentList(), m_selectingTalentView, m_selectingTalentView.setTalent);
                }
                m_talentSelector.refresh();
                foreach (TappableTalentView view in m_talentViews)
                {
                    if (view == m_selectingTalentView)
                    {
                        view.hideExpandButton();
                        break;
                    }
                }
            }
        }
        else
        {
            // For the enemy, no ranged skill means showing the spell pool's maximum casts. If
            // there is no spell pool either, the label is blank and the image ID is 0.
            UnitSkillAttackRanged rangedAttackSkill = unit.getRangedAttackSkill();
            if (rangedAttackSkill == null)
            {
                //Ranged Attack Skill may be null if we are a monster with the spell pool talent or if the talent's 'hidden' flag has been set (hackily in the lua scripts).
                UnitTalentSpellPool spellPool = (UnitTalentSpellPool)unit.getTalent(UnitTalentSpellPool.getNameStatic());
                if (spellPool != null)
                {
                    m_rangedLabels.objectAtIndex(1).setText(NSString.stringWithFormat("%i", spellPool.getMaxCasts()));
                    m_rangedIcons.objectAtIndex(1).setClearImageID(287);
                }
                else
                {
                    m_rangedLabels.objectAtIndex(1).setText(string.Empty);
                    m_rangedIcons.objectAtIndex(1).setClearImageID(0);
                }
            }
            else
            {
                m_rangedLabels.objectAtIndex(1).setText(NSString.stringWithFormat("%i", unit.getRangedAttacksRemaining()));
                m_rangedIcons.objectAtIndex(1).setClearImageID(285);
            }
            m_unitNameLabelArray.objectAtIndex(1).setText(Localisation.GetLocalisedString(unit.getName()));
            
            //status effect views
            int i = 0;
            int count = m_enemyStatusEffectViews.count();
            var statusEffectList = unit.getStatusEffectList();
            foreach (var talent in statusEffectList)
            {
                if(talent.getStatusEffectType() == eStatusEffect.eStatusEffectNone)
                {
                    continue;
                }
                var statusEffectView = m_enemyStatusEffectViews.objectAtIndex(i);
                statusEffectView.setTalent(talent);
                ++i;
                if (i >= count)
                {
                    //no room for more views
                    break;
                }
            }
            //remove unused views
            for (; i < count; i++)
            {
                var statusEffectView = m_enemyStatusEffectViews.objectAtIndex(i);
                statusEffectView.setTalent(null);
            }
        }
        
        // Shared by both slots. The health bar animates to the current wounds over 1 second.
        m_woundsLabels.objectAtIndex((int)selection).setText(NSString.stringWithFormat("%i", unit.getWounds()));
        m_toughnessLabels.objectAtIndex((int)selection).setText(NSString.stringWithFormat("%i", unit.getToughnessIncludingArmour()));
        m_meleeLabels.objectAtIndex((int)selection).setText(NSString.stringWithFormat("%i", unit.getAttacksRemaining()));
        m_healthBarViews.objectAtIndex((int)selection).setProgresstotaloverSeconds(unit.getWounds(), unit.getProperty(eCharacterProperty.eMaxWounds), 1.0f);
    }
    
    /// <summary>
    /// Fades the selector out over 0.2 seconds and refreshes the view that opened it.
    /// </summary>
    public void stopShowingTalentSelector()
    {
        UIView.animateWithDurationanimations(
                                             0.2f,
                                             delegate () { m_talentSelectorParent.alpha = 0.0f; }
                                             );
        m_selectingTalentView.refresh();
    }
    
    /// <summary>
    /// The selector hides at once. The pick is stored under the owner's warrior type and the
    /// talent's category, so showUnit prefers it next time. The opener's callback runs before the
    /// talent is activated.
    /// </summary>
    private void onTalentSelected(IUnitTalent talent)
    {
        m_talentSelectorParent.alpha = 0.0f;
        Unit unit = talent.getOwner();
        if (unit != null)
        {
            UnitMetadata metadata = unit.getMetadata();
            if (metadata != null)
            {
                m_mostRecentTalentIndex[(int)metadata.getWarriorTypeID(), (int)talent.getCategory()] = talent.getID();
            }
        }
        m_selectingTalentViewCallback(talent);
        onTalentActivated(talent);
    }
    
    /// <summary>
    /// A talent that cannot be triggered changes nothing, and the selector stays as it is.
    /// Otherwise the owner's option display restarts with this talent, and every talent button
    /// refreshes.
    /// </summary>
    private void onTalentActivated(IUnitTalent talent)
    {
        if (talent.canBeTriggered() == false)
        {
            return;
        }
        
        // Under the controller scheme, input focus moves to the talent owner's position.
        if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
        {
            Vector4 targetPosition = talent.getOwner().getPosition();
            DungeonCrawler.TakeInputFocus(targetPosition);
        }
        
        m_talentSelectorParent.alpha = 0.0f;
        Unit unit = talent.getOwner();
        if (unit != null)
        {
            unit.stopDisplayingOptions();
            unit.startDisplayingOptions(talent);
        }
        
        foreach (TappableTalentView item in m_talentViews)
        {
            item.refresh();
        }
    }
    
    private void onLongPressFriend(UILongPressGestureRecognizer gesture)
    {
        onLongPress(eSelectionType.eFriend);
    }
    
    /// <summary>
    /// A long press on an empty slot is ignored. Otherwise the character sheet opens for that
    /// slot's unit.
    /// </summary>
    private void onLongPress(eSelectionType unitType)
    {
        if (m_selectedUnit[(int)unitType] == null)
        {
            return;
        }
        OverlayCharacterSheet overlay = (OverlayCharacterSheet)OverlayManager.it().getComponent(OverlayComponentType.eOverlayCharacterSheet);
        overlay.displayWithUnit(m_selectedUnit[(int)unitType]);
    }
    
    private void onLongPressEnemy(UILongPressGestureRecognizer gesture)
    {
        onLongPress(eSelectionType.eEnemy);
    }
    
    public void onInventoryTapped()
    {
        OverlayCharacterView inventoryOverlayFetched = (OverlayCharacterView)OverlayManager.it().getComponent(OverlayComponentType.eOverlayCharacterView);
        inventoryOverlayFetched.startDisplaying();
    }

    /// <summary>
    /// Returns -1 without an effect when there are no player units or it is not the player's turn.
    /// With nothing selected, it selects unit 0. Otherwise it deselects and taps the next unit,
    /// wrapping around. With 3 units and index 2 selected, it selects index 0.
    /// </summary>
    public int cycleToNextPlayerUnit()
    {
        if (Dungeon.it().getPlayerUnitGroup().getUnitCount() == 0)
        {
            return -1;
        }
        
        DungeonState currentState = Dungeon.it().getState();
        
        if (currentState.getNameDungeonState() != DungeonStatePlayerTurn.getNameStatic())
        {
            return -1;
        }
        
        if (m_selectedUnit[0] == null)
        {
            Dungeon.it().tapWorldPos(Dungeon.it().getPlayerUnitGroup().getUnit(0).getPosition());
            return 0;
        }

        int index = Dungeon.it().getPlayerUnitGroup().getUnitIndex(m_selectedUnit[0]);
        
        DungeonStatePlayerTurn dungeonState = (DungeonStatePlayerTurn)currentState;
        dungeonState.deselectUnit(eSelectionType.eFriend, false);
        
        index++;
        if (index >= Dungeon.it().getPlayerUnitGroup().getUnitCount())
        {
            index = 0;
        }

        Dungeon.it().tapWorldPos(Dungeon.it().getPlayerUnitGroup().getUnit(index).getPosition());
        return index;
    }

    /// <summary>
    /// Picks the nearest player unit roughly in direction dir on the x-y plane. z is ignored, and
    /// selection again goes through a world tap. With nothing selected, unit 0 is chosen and, if
    /// the crawler is active, it takes focus there.
    /// </summary>
    public void SelectCharacterInDirection(Vector3 dir)
    {
        if (Dungeon.it().getPlayerUnitGroup().getUnitCount() == 0)
        {
            return;
        }
        
        DungeonState currentState = Dungeon.it().getState();
        
        if (currentState.getNameDungeonState() != DungeonStatePlayerTurn.getNameStatic())
        {
            return;
        }
        
        if (m_selectedUnit[0] == null)
        {
            Dungeon.it().tapWorldPos(Dungeon.it().getPlayerUnitGroup().getUnit(0).getPosition());

            if (DungeonCrawler.Active)
            {
                DungeonCrawler.TakeInputFocus(Dungeon.it().getPlayerUnitGroup().getUnit(0).getPosition());
            }
            return;
        }

        //calculate which unit we should select next
        int index = Dungeon.it().getPlayerUnitGroup().getUnitIndex(m_selectedUnit[0]);
        Unit oldSelectedUnit = Dungeon.it().getPlayerUnitGroup().getUnit(index);
        Vector3 oldPosition = new Vector3(oldSelectedUnit.getPosition().x, oldSelectedUnit.getPosition().y, 0);

        float minDistSq = float.MaxValue;
        Unit newIndexUnit = null;

        for (int i = 0; i < Dungeon.it().getPlayerUnitGroup().getUnitCount(); i++)
        {
            Unit u = Dungeon.it().getPlayerUnitGroup().getUnit(i);
            if (u != oldSelectedUnit)
            {
                Vector3 otherPosition = new Vector3(u.getPosition().x, u.getPosition().y, 0);
                // The first pass keeps units whose normalized direction has a dot product of at
                // least 0.7 with dir. That is within about 45.6 degrees either side, and the
                // nearest such unit wins.
                float d = Vector3.Dot((otherPosition - oldPosition).normalized, dir);
                float distSq = (otherPosition - oldPosition).sqrMagnitude;
                if (d >= 0.7f)
                {
                    //this is the closest unit in that direction we've found so far (but in a 90degree arc)
                    if (distSq < minDistSq)
                    {
                        newIndexUnit = u; 
                        minDistSq = distSq;
                    }
                }
            }
        }

        if (newIndexUnit == null)
        {
            //if we have not found a closer unit in a 90degree arc, loosen the restrictions to find one
            for (int i = 0; i < Dungeon.it().getPlayerUnitGroup().getUnitCount(); i++)
            {
                Unit u = Dungeon.it().getPlayerUnitGroup().getUnit(i);
                if (u != oldSelectedUnit)
                {
                    Vector3 otherPosition = new Vector3(u.getPosition().x, u.getPosition().y, 0);
                    // Here the offset is not normalized. With a unit-length dir, this keeps units
                    // at least 0.5 along dir, at any angle under 90 degrees. For example, with dir
                    // (0,1), a unit at (3,1) fails the first pass (0.32) but passes here (1). A
                    // unit at (3,0) fails both.
                    float d = Vector3.Dot(otherPosition - oldPosition, dir);
                    float distSq = (otherPosition - oldPosition).sqrMagnitude;
                    if (d >= 0.5f)
                    {
                        //this is the closest unit in that direction we've found so far (but now in a wider arc)
                        if (distSq < minDistSq)
                        {
                            newIndexUnit = u;
                            minDistSq = distSq;
                        }
                    }
                }
            }
        }

        // When neither pass finds a unit, the current selection is kept.
        if (newIndexUnit != null)
        {
            //move onto the new unit
            DungeonStatePlayerTurn dungeonState = (DungeonStatePlayerTurn)currentState;
            dungeonState.deselectUnit(eSelectionType.eFriend, false);
            Dungeon.it().tapWorldPos(newIndexUnit.getPosition());
            DungeonCrawler.TakeInputFocus(newIndexUnit.getPosition());
        }
    }

    /// <summary>
    /// Only while a friendly unit is selected during the player's turn. The camera moves to the
    /// unit in x-y at its current height, and the planar distance, capped at 1, is passed as the
    /// move's third argument.
    /// </summary>
    public void centreCameraOnSelectedUnit()
    {
        if (Dungeon.it().getPlayerUnitGroup().getUnitCount() == 0)
        {
            return;
        }

        if (m_selectedUnit[0] == null)
        {
            return;
        }

        DungeonState currentState = Dungeon.it().getState();

        if (currentState.getNameDungeonState() != DungeonStatePlayerTurn.getNameStatic())
        {
            return;
        }

        ELROREL.Camera camera = ELROREL.Camera.getActiveCamera();
        Vector4 targetPosition = m_selectedUnit[0].getPosition();
        Vector4 currentPosition = camera.getPosition();
        
        float distance = VectorMathHelpers.Vector2Distance((Vector2)targetPosition, (Vector2)currentPosition);
        distance = Mathf.Min(distance, 1.0f);
        camera.moveToLocation((Vector2)targetPosition, camera.getHeight(), distance, false);
    }

    public override bool IsModal()
    {
        return false;
    }

    /// <summary>
    /// Gives controller focus to the first talent view that is visible and has a gesture widget. If
    /// none qualifies, focus goes to the friendly long-press area. Returns false, leaving focus
    /// unchanged, when no friendly unit is selected.
    /// </summary>
    public bool receiveNavFocus()
    {
        if (m_selectedUnit[0] != null)
        {
            bool hasSelectedObject = false;
            for (int i = 0; i < (int)TalentUICategories.eMaxTalentUICategories && !hasSelectedObject; i++)
            {
                var gestureObject = m_talentViews.objectAtIndex(i);
                if (gestureObject != null && gestureObject.alpha > 0 && gestureObject.m_gestureView != null && gestureObject.m_gestureView.unityWidget != null)
                {
                    hasSelectedObject = true;
                    UICamera.selectedObject = gestureObject.m_gestureView.unityWidget.gameObject;
                }
            }
            if (!hasSelectedObject)
            {
                UICamera.selectedObject = m_gestureViews.objectAtIndex(0).unityWidget.gameObject;
            }
            return true;
        }
        else
        {
            return false;
        }
    }
}
