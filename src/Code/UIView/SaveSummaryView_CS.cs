/*
 * Shows one save slot on the opening screen as a card with four faces: an empty new-game face, a
 * summary of an existing save, a delete-confirmation back face and a back face for saves written
 * by a newer version. initWithSaveinSlot loads the nib, keeps the layout for the device, and fills
 * it through updateWithSaveisInitialising. That method reads the save header into labels and
 * records whether the version is too new and which purchases no longer match. The tap handlers
 * then flip faces, start or continue a game through the opening screen controller, or ask before
 * deleting. Each face is shown or hidden by its alpha, which onContinueTapped also reads.
 */
using System;
using UnityEngine;
using ExtensionMethods;

public class SaveSummaryView : UITouchlessView, MessageBoxDelegate
{
    private UIView m_newSaveView;
    private UIView m_existingSaveView;
    private UIView m_deleteSaveView;
    private UIView m_invalidVersionView;

    private ELROREL.UILabel m_partyNameLabel;
    private ELROREL.UILabel m_dateLabel;
    private ELROREL.UILabel m_timePlayedLabel;

    private ELROREL.UILabel m_regionLabel;
    private ELROREL.UILabel m_difficultyLabel;
    private ELROREL.UILabel m_gameDescriptionLabel;

    private ELROREL.UILabel m_partyNameLabel2;
    private ELROREL.UILabel m_partyNameLabel3;

    private ELROREL.UIButton m_noButton;
    private ELROREL.UIButton m_continueButton;

    private OpeningScreenController m_openingScreen;
    private int m_slotIndex;

    /// <summary>
    /// True while a back face is shown. onToggleViewTypeTapped flips it, and
    /// updateWithSaveisInitialising reads it to turn the card back to the front after a refresh.
    /// </summary>
    private bool m_showingReverseSide;
    /// <summary>
    /// Set when the save's version number is above 3. While it is set, the card is held on the
    /// invalid-version back face.
    /// </summary>
    private bool m_invalidVersion;
    /// <summary>
    /// Product ids that the save records as purchased but the store reports as not purchased. A
    /// non-empty array blocks onContinueTapped.
    /// </summary>
    private NSMutableArray m_mismatchedPurchases;
    private string m_consumablesPurchasedByUser;

    public SaveSummaryView()
        :base()
    {
        
    }

    /// <summary>
    /// Returns the view taken from the nib, not this instance. Index 1 is the tablet layout and
    /// index 0 the phone layout, and the unused layout's game object is destroyed.
    /// </summary>
    public virtual object initWithSaveinSlot(NSDictionary saveDict, int slotIndex)
    {
        NSArray views = NSBundle.mainBundle().loadNibNamedowneroptions("SaveSummaryView", null, null);
        int interfaceIdiom = (DeviceSettings.it().getInterfaceIdiom()!=UIUserInterfaceIdiom.Phone) ? 1 : 0;

        SaveSummaryView saveSummaryView = (SaveSummaryView)views.objectAtIndex(interfaceIdiom);

        // Filled with isInitialising set to true, so an invalid save switches faces without sound
        // and a valid one skips the flip animation.
        saveSummaryView.updateWithSaveisInitialising(saveDict, true);

        UnityEngine.Object.Destroy(((UIView)views.objectAtIndex((1-interfaceIdiom))).unityPanel.gameObject);

        saveSummaryView.m_slotIndex = slotIndex;
        saveSummaryView.m_openingScreen = null;

        saveSummaryView.m_showingReverseSide = false;
        saveSummaryView.m_invalidVersion = false;
        saveSummaryView.m_mismatchedPurchases = null;

        return saveSummaryView;
    }

    /// <summary>
    /// An empty or null saveDict shows the new-game face and returns early. Otherwise the labels
    /// are filled from the adventure header stored under the adventuring key.
    /// </summary>
    public virtual void updateWithSaveisInitialising(NSDictionary saveDict, bool isInitialising)
    {
        if (saveDict==null || saveDict.Count == 0)
        {
            updateWithEmptySlot();
            return;
        }

        // Starts from the summary face, and the closing branch may then turn the card to a back
        // face.
        m_newSaveView.alpha = 0.0f;
        m_existingSaveView.alpha = 1.0f;
        m_deleteSaveView.alpha = 0.0f;
        m_invalidVersionView.alpha = 0.0f;

        NSMutableDictionary adventureDict = (NSMutableDictionary)saveDict.objectForKey(GlobalMembersMetaGameEnums.c_metaSaveKey[(int)(eAdventureState.eAS_Adventuring)]);
        AdventureHeader header = new AdventureHeader(adventureDict);

        string partyName = header.getPartyName();
        m_partyNameLabel.text = partyName;
        m_partyNameLabel2.text = partyName;
        m_partyNameLabel3.text = partyName;

        double timePlayed = header.getPlayDuration();
        // The play duration is read as seconds and rounded to whole minutes, then split into hours
        // and minutes: 5460 seconds gives 91 minutes, which is shown as "01:31".
        int timePlayedMins = Mathf.RoundToInt((float)timePlayed / 60.0f);

        int hours = timePlayedMins/60;
        int mins = timePlayedMins%60;

        m_timePlayedLabel.setText(NSString.stringWithFormat("%02i:%02i", hours, mins));

        string[] difficultyNames = new string[]{Localisation.GetLocalisedString("DIFFICULTY_EASY"), 
                                                Localisation.GetLocalisedString("DIFFICULTY_NORMAL"), 
                                                Localisation.GetLocalisedString("DIFFICULTY_HARD")};
        // Indexes the three difficulty names directly with the header's difficulty value, so only
        // the values 0 to 2 are covered.
        m_difficultyLabel.setText(difficultyNames[(int)header.getDifficulty()]);

        string[] regionNames = new string[]{"", Localisation.GetLocalisedString("REGION_STIRLAND"), 
                                            Localisation.GetLocalisedString("REGION_AVERLAND"), 
                                            Localisation.GetLocalisedString("REGION_WISSENLAND"), 
                                            Localisation.GetLocalisedString("REGION_REIKLAND")};
        // The region value indexes the array directly, so values 1 to 4 select the four named
        // regions.
        m_regionLabel.setText(regionNames[(int)header.getMapRegion()]);

        // Shows day, abbreviated month, year and 24-hour time.
        m_dateLabel.text = header.getSaveDate().internalDate.ToString("d MMM yyyy HH:mm");

        m_invalidVersion = false;
        DictionaryValueItem versionNumberValue = saveDict.objectForKey("version");
        int versionNumber = versionNumberValue.intValue();

        // Saves above version 3 show the download-latest message instead of a description and skip
        // the purchase check.
        if (versionNumber > 3)
        {
            m_invalidVersion = true;
            m_gameDescriptionLabel.setText(Localisation.GetLocalisedString("DOWNLOAD_LATEST"));
        }
        else
        {
            string description = header.getDescription();

            // The phone layout drops the localised "on a quest: " prefix to save room.
            if (AssetManager.shouldUsePhoneUI())
            {
                description = description.Replace(Localisation.GetLocalisedString("ON_A_QUEST")+": ", string.Empty);
            }

            m_gameDescriptionLabel.setText(description);

            // Only saves of a readable version are checked against the store.
            m_mismatchedPurchases = checkPurchasesMatch(header);

        }

        // Keeps the save's consumables string, or null when the key is absent, so a value from a
        // previously shown save does not linger.
        if(saveDict.ContainsKey("ConsumablesPurchasedByUser"))
        {
            m_consumablesPurchasedByUser = (string)saveDict.objectForKey("ConsumablesPurchasedByUser");
        }
        else
        {
            m_consumablesPurchasedByUser = null;
        }

        // Toggling from a back face returns the card to the summary, unless the version is
        // invalid, because the OR in onToggleViewTypeTapped then keeps it on the back.
        if (m_showingReverseSide)
        {
            onToggleViewTypeTapped(this);
        }
        else if (m_invalidVersion)
        {
            // A null sender during initialisation flips without the sound effect.
            onToggleViewTypeTapped(isInitialising?null:this);
        }
        else if (isInitialising==false)
        {
            // A plain refresh of a valid save replays the flip on the summary face, with an empty
            // animation block.
            UIView.transitionWithViewdurationoptionsanimationscompletion(m_existingSaveView, 0.6f, UIViewAnimationOption.TransitionFlipFromLeft, delegate()
            {

            }, null);
        }
    }

    /// <summary>
    /// Releases any controller it held before, then stores the new one, or null.
    /// </summary>
    public virtual void setOpeningScreenController(OpeningScreenController screen)
    {
        if (m_openingScreen != null)
        {
            m_openingScreen.release();
        }

        if (screen != null)
        {
            m_openingScreen = screen;
        }
        else
        {
            m_openingScreen = null;
        }
    }

    public virtual void onContinueTapped()
    {
        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_select, eAudioChannel.eAudioChannelUI, false);

        // Missing purchases stop the game from starting. A message listing each missing expansion
        // is shown instead, and the method returns.
        if (m_mismatchedPurchases.count() > 0)
        {
            OverlayMessageBox messageBox = (OverlayMessageBox)OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox);

            // A message box that is already up is left as it is, and this tap is ignored.
            if (messageBox.isDisplaying())
            {
                return;
            }

            string message = NSString.stringWithFormat("%\n\n", Localisation.GetLocalisedString("DLC_NOT_ENABLED_A"));

            int dlcIndex = 0;
            foreach (object dlcNumber in m_mismatchedPurchases)
            {
                WQExpansionPack productName = (WQExpansionPack)dlcNumber.intValue();
                string storeString = Store.defaultStore().getDisplayString(productName);
                string productString = Localisation.GetLocalisedString(storeString);
                
                message += NSString.stringWithFormat("%", productString);
                
                dlcIndex += 1;
                // A separator is added only when another item follows and this product's name is
                // not empty.
                if (dlcIndex < m_mismatchedPurchases.count() && productString!=null && productString.Length>0)
                {
                    message += ", ";
                }
            }

            message += NSString.stringWithFormat("\n\n%", Localisation.GetLocalisedString("DLC_NOT_ENABLED_B"));

            // This view is the delegate, but a centre-button response does nothing in
            // onMessageBoxButtonSelected.
            messageBox.prepareToDisplayMessagewithTitledelegate(message, Localisation.GetLocalisedString("RESTORE_PURCHASES"), this);
            messageBox.displayWithCenterButton(Localisation.GetLocalisedString("LOC_OK"));

            return;
        }

        // A hidden summary face means the slot is empty, so a new game is requested. Otherwise the
        // save in this slot is continued.
        if (m_existingSaveView.alpha < 1.0f)
        {
            m_openingScreen.onNewGameRequestedWithSlot(m_slotIndex);
        }
        else
        {
            m_openingScreen.onContinueRequestedWithSlot(m_slotIndex);
        }
    }

    public virtual void onDeleteTapped()
    {
        OverlayMessageBox messageBox = (OverlayMessageBox)OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox);

        // A message box that is already showing is left alone, and this tap does nothing.
        if (messageBox.isDisplaying())
        {
            return;
        }

        // With the cloud feature on, the warning text mentions cloud storage.
        if (GameSettings.it().getFeature(eFeature.eFeatureCloud))
        {
        messageBox.prepareToDisplayMessagewithTitledelegate(Localisation.GetLocalisedString("SAVE_GAME_DELETE_ICLOUD"), Localisation.GetLocalisedString("ARE_YOU_SURE"), this);
        }
        else
        {
            messageBox.prepareToDisplayMessagewithTitledelegate(Localisation.GetLocalisedString("SAVE_GAME_DELETE"), Localisation.GetLocalisedString("ARE_YOU_SURE"), this);
        }
        // OK is the right button and confirms the delete in onMessageBoxButtonSelected; Cancel is
        // the left button and does nothing.
        messageBox.displayWithRightButtonleftButton(Localisation.GetLocalisedString("LOC_OK"), Localisation.GetLocalisedString("LOC_CANCEL"));

        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_back, eAudioChannel.eAudioChannelUI, false);
    }

    public virtual void onToggleViewTypeTapped(object sender)
    {
        // The non-short-circuit OR forces true while the version is invalid. From the front with a
        // valid save, false becomes true; pressed again, true becomes false. With an invalid
        // version, both give true.
        m_showingReverseSide = !m_showingReverseSide | m_invalidVersion;
        
        if (m_showingReverseSide)
        {
            // When the flip finishes, the summary is hidden and a controller user gets focus on
            // the No button.
            UIView.transitionFromViewtoViewdurationoptionscompletion(m_existingSaveView, m_deleteSaveView, 0.6f, UIViewAnimationOption.TransitionFlipFromRight, delegate()
            {
                m_existingSaveView.alpha = 0.0f;

                if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
                {
                    UICamera.selectedObject = m_noButton.unityButton.gameObject;
                }
            });

            m_existingSaveView.alpha = 0.0f;

            // The same back position holds either the invalid-version face or the delete face, and
            // only one of them is made visible.
            if(m_invalidVersion)
            {
                m_invalidVersionView.alpha = 1.0f;
                m_deleteSaveView.alpha = 0.0f;
            }
            else
            {
                m_deleteSaveView.alpha = 1.0f;
                m_invalidVersionView.alpha = 0.0f;
            }
        }
        else
        {
            // The reverse flip ends by hiding the delete face and, under controller input,
            // focusing the continue button.
            UIView.transitionFromViewtoViewdurationoptionscompletion(m_deleteSaveView, m_existingSaveView, 0.6f, UIViewAnimationOption.TransitionFlipFromRight, delegate()
            {
                m_deleteSaveView.alpha = 0.0f;

                if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
                {
                    UICamera.selectedObject = m_continueButton.unityButton.gameObject;
                }
            });

            m_existingSaveView.alpha = 1.0f;
            m_deleteSaveView.alpha = 0.0f;
            m_invalidVersionView.alpha = 0.0f;
        }

        // A null sender marks a switch made by code, which plays no sound.
        if (sender != null)
        {
            AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_event_appear, eAudioChannel.eAudioChannelUI, false);
        }
    }

    public virtual void onMessageBoxButtonSelected(eMessageBoxButtonIndex response)
    {
        switch (response)
        {
            case eMessageBoxButtonIndex.eMBRightButton:
                // The right button is OK in the delete prompt. The slot is deleted and the card is
                // reset to the empty face.
                SaveGameManager.it().deleteGame(m_slotIndex);
                updateWithEmptySlot();
                break;
            case eMessageBoxButtonIndex.eMBLeftButton:
                break;
            case eMessageBoxButtonIndex.eMBCenterButton:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Releases each outlet, the opening screen controller and the mismatch array before the base
    /// class cleans up.
    /// </summary>
    public override void dealloc()
    {
        m_partyNameLabel.release();
        m_partyNameLabel2.release();
        m_partyNameLabel3.release();
        m_dateLabel.release();
        m_timePlayedLabel.release();

        m_difficultyLabel.release();
        m_gameDescriptionLabel.release();
        m_regionLabel.release();

        m_newSaveView.release();
        m_existingSaveView.release();
        m_deleteSaveView.release();
        m_invalidVersionView.release();

        m_openingScreen.release();

        m_mismatchedPurchases.release();

        base.dealloc();
    }

    /// <summary>
    /// Shows only the new-game face and clears the purchase state. The empty array lets
    /// onContinueTapped go on to request a new game.
    /// </summary>
    private void updateWithEmptySlot()
    {
        m_newSaveView.alpha = 1.0f;
        m_existingSaveView.alpha = 0.0f;
        m_deleteSaveView.alpha = 0.0f;
        m_invalidVersionView.alpha = 0.0f;

        m_mismatchedPurchases = new NSMutableArray();
        m_consumablesPurchasedByUser = null;
    }

    private NSMutableArray checkPurchasesMatch(AdventureHeader header)
    {
        NSMutableArray mismatchedPurchases = new NSMutableArray();
        NSMutableDictionary purchasedDict = header.getPurchasedDictionary();

        // Each key is a product id stored as a string and turned back into an expansion value.
        foreach(string productKey in purchasedDict.Keys)
        {
            WQExpansionPack product_id = (WQExpansionPack)productKey.intValue();
            bool hasPurchased = Store.defaultStore().isProductPurchased(product_id);

            // A product the save lists but the store does not report as purchased is added to the
            // result.
            if (!hasPurchased)
            {
                mismatchedPurchases.addObject(product_id);
            }
        }

        return mismatchedPurchases;
    }
}
