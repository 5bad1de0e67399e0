/*
 * Drives the in-game settings overlay. updateFromSettings, run by show, records the volume, blood,
 * cloud, language, font and screen values on entry and loads them into the widgets, and the
 * callbacks wired in initWithViewofType apply each edit at once. Revert writes the recorded values
 * back. Resume instead reloads the opening screen when the language, a confirmed resolution or
 * readability has changed. A resolution change that ends fullscreen opens a yes/no box with this
 * class as delegate, and gameUpdate runs a fifteen-second countdown that reverts the change when
 * it expires. Turning cloud saves off goes through CopyCloudSaveDelegate, and the flags
 * initialisingButtons and settingResItemsFromCode stop widget updates made by code from
 * re-entering the change handlers.
 */
using System;
using UnityEngine;
using ExtensionMethods;
using ELROREL;
using Parse;

public class OverlaySettings : OverlayComponent, MessageBoxDelegate
{
    /// <summary>
    /// Answers the copy-cloud-saves prompt: the right button is Yes and the left is No, as laid out
    /// by onCloudSettingsChanged, and the center button is Cancel on the follow-up syncing box.
    /// </summary>
    public class CopyCloudSaveDelegate : MessageBoxDelegate
    {
        /// <summary>
        /// Overlay whose copyCloudSavesOnceSyncDone flag this delegate sets or clears and whose
        /// gameUpdate acts on it.
        /// </summary>
        private OverlaySettings mOwner;

        public CopyCloudSaveDelegate(OverlaySettings owner)
        {
            mOwner = owner;
        }

        public virtual void onMessageBoxButtonSelected(eMessageBoxButtonIndex response)
        {
            switch (response)
            {
                case eMessageBoxButtonIndex.eMBRightButton:
                    {
                        // While a cloud check is still running, the copy is parked in the owner's
                        // flag and a wait box is shown. Once the check ends, gameUpdate disables
                        // cloud, copies the saves and closes the box.
                        if (CloudManager.manager().isCheckingForCloud())
                        {
                            mOwner.copyCloudSavesOnceSyncDone = true;
                            OverlayMessageBox message = (OverlayMessageBox)(OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox));
                            // Passing this same delegate routes the Cancel button below into the
                            // center case.
                            message.prepareToDisplayMessagewithTitledelegate(Localisation.GetLocalisedString("SYNCING_CLOUD_SAVES"), Localisation.GetLocalisedString("PLEASE_WAIT"), this);
                            message.displayWithCenterButton(Localisation.GetLocalisedString("LOC_CANCEL"));
                        }
                        else
                        {
                            GameSettings.it().setFeatureEnabled(eFeature.eFeatureCloud, false);
                            CloudManager.manager().CopyCloudSavesToLocal();
                        }
                    }
                    break;

                case eMessageBoxButtonIndex.eMBCenterButton:
                    {
                        // Cancel drops the pending copy so gameUpdate won't perform it, but cloud
                        // saves still end up off.
                        mOwner.copyCloudSavesOnceSyncDone = false;
                        GameSettings.it().setFeatureEnabled(eFeature.eFeatureCloud, false);
                    }
                    break;

                // No turns cloud saves off without copying anything.
                case eMessageBoxButtonIndex.eMBLeftButton:
                    {
                        GameSettings.it().setFeatureEnabled(eFeature.eFeatureCloud, false);
                    }
                    break;
            }
        }
    }

    private ELROREL.UISlider m_sfxSlider;
    private ELROREL.UISlider m_musicSlider;
    private UISwitch m_bloodSwitch;
    private UISwitch m_cloudSwitch;
    private ELROREL.UILabel m_cloudLabel;
    private UISegmentedControl m_languageSelector;
    private ELROREL.UIButton m_Resolution;
    private UISwitch m_Windowed;
    private UISwitch m_FontReadability;
    private ELROREL.UILabel m_ResolutionLabel;
    private ELROREL.UILabel m_WindowedLabel;
    private ELROREL.UILabel m_FontReadabilityLabel;
    private ELROREL.UIButton m_OKButton;
    /// <summary>
    /// Values recorded by updateFromSettings each time the overlay opens; onRevertChangesTapped
    /// writes them back.
    /// </summary>
    private float m_entrySFXVolume;
    private float m_entryMusicVolume;
    private bool m_entryBlood;
    private bool m_entryCloud;
    private int m_entryLanguage;
    /// <summary>
    /// True from show until a revert or resume; gameUpdate skips its overlay work while false.
    /// </summary>
    private bool m_isShowing;
    public bool copyCloudSavesOnceSyncDone;
    /// <summary>
    /// Tick countdown set to 2 by updateFromSettings and decremented in gameUpdate. The toggle
    /// handlers return early while it is above zero, so setOn calls made during setup aren't taken
    /// as player edits.
    /// </summary>
    private int initialisingButtons;
    /// <summary>
    /// Set once a resolution change is accepted (at once for windowed, after Yes for fullscreen);
    /// it makes onResumeGameTapped reload the opening screen.
    /// </summary>
    private bool mNewResolutionSet;
    /// <summary>
    /// Popup label text before the latest pick, restored if a fullscreen change is declined.
    /// </summary>
    string oldResolutionString;
    /// <summary>
    /// Screen state recorded by OnResolutionItemChange just before it applies a pick; the
    /// declined-confirmation path returns to it.
    /// </summary>
    private int refreshBeforeChange = 0;
    private int widthBeforeChange = 0;
    private int heightBeforeChange = 0;
    private bool fullscreenBeforeChange = false;
    /// <summary>
    /// Screen state when the overlay opened, used by onRevertChangesTapped.
    /// </summary>
    private bool fullscreenAtStart = false;
    private int refreshAtStart = 0;
    private int widthAtStart = 0;
    private int heightAtStart = 0;
    private bool readabilityAtStart;
    /// <summary>
    /// While true, OnResolutionItemChange only mirrors the popup value into its label and
    /// OnWindowedChanged returns, so code can set the popup and toggle without applying a
    /// resolution.
    /// </summary>
    private bool settingResItemsFromCode;
    /// <summary>
    /// Raised only around the per-tick windowed-toggle sync in gameUpdate.
    /// </summary>
    private bool syncingFullScreen;
    /// <summary>
    /// Seconds left on the fullscreen confirmation; positive only while that box is counting down.
    /// </summary>
    private float confirmTimer;

    /// <summary>
    /// Key and controller navigation starts on the OK button.
    /// </summary>
    public override UIKeyNavigation GetDefaultKeyNav()
    {
        return m_OKButton.unityButton.GetComponent<UIKeyNavigation>();
    }

    public virtual void updateFromSettings()
    {
        initialisingButtons = 2;
        GameSettings.it().loadSettings();
        m_entrySFXVolume = GameSettings.it().getVolume(eAudioType.eAudioTypeSFX);
        m_entryMusicVolume = GameSettings.it().getVolume(eAudioType.eAudioTypeMusic);
        m_entryBlood = GameSettings.it().getFeature(eFeature.eFeatureBlood);
        m_entryCloud = GameSettings.it().getFeature(eFeature.eFeatureCloud);
        m_entryLanguage = (int)Localisation.GetLanguage();
        m_languageSelector.selectedSegmentIndex = m_entryLanguage;
        readabilityAtStart = GameStartup.androidSystemFont;
        m_sfxSlider.setValue(m_entrySFXVolume);
        m_musicSlider.setValue(m_entryMusicVolume);
        m_bloodSwitch.setOn(m_entryBlood);

        // The cloud switch is enabled only on the opening screen with the cloud available.
        // Elsewhere it is greyed out with the entry value. On the opening screen without cloud it
        // shows the entry value and keeps whatever enabled state it had.
        bool openingMenuShowing = GameControl.it().getCurrentGameViewController() is OpeningScreenController;
        bool cloudAvailable = CloudManager.manager().cloudAvailable(); //if user is already using cloud saves - dont allow them to switch off (or back on) unless the cloud is available
        if (!cloudAvailable || !openingMenuShowing)
        {
            // If the sync cloud saves prompt was already shown on login, the features may have been edited, so display the entry cloud setting rather than the current one
            if (!openingMenuShowing)
            {
                m_cloudSwitch.setEnabled(false);
                m_cloudLabel.setEnabled(false);
            }
            m_cloudSwitch.setOn(m_entryCloud);
        }
        else
        {
            m_cloudSwitch.setOn(m_entryCloud);
            m_cloudSwitch.setEnabled(true);
            m_cloudLabel.setEnabled(true);
        }

        // With an adventure loaded, the readability switch is shown only on small or distant
        // screens. In both branches the resolution and windowed widgets end at zero alpha and
        // mNewResolutionSet is cleared.
        if (Adventure.isActive() && Adventure.it().getIsLoaded()) //Not relevant in game
        {
            (m_FontReadability.unityWidget).gameObject.SetActive(AssetManager.isScreenSmallOrDistant());
            m_FontReadabilityLabel.unityWidget.gameObject.SetActive(AssetManager.isScreenSmallOrDistant());
            if (AssetManager.isScreenSmallOrDistant())
            {
                m_FontReadability.setOn(GameStartup.androidSystemFont);
            }

            m_Resolution.setAlpha(0.0f);
            m_ResolutionLabel.setAlpha(0.0f);
            m_WindowedLabel.setAlpha(0.0f);
            m_Windowed.setAlpha(0.0f);
            mNewResolutionSet = false;
        }
        else
        {
            m_FontReadability.unityWidget.gameObject.SetActive(true);
            m_FontReadabilityLabel.unityWidget.gameObject.SetActive(true);

            m_FontReadability.setOn(GameStartup.androidSystemFont);

            // Suppresses the resolution handlers while the popup and toggle are set below.
            settingResItemsFromCode = true;

            //Determine current screen resolution, add to list if needed
            string savedRes = null;
            UIPopupList resolutionList = m_Resolution.unityButton.GetComponent<UIPopupList>();
            // Picks the entry for the current size: the first size match is taken, and any later
            // one whose refresh rate equals the current rate replaces it. For example, with
            // 1920x1080@50Hz and 1920x1080@60Hz on a 1920x1080 screen at 60Hz, savedRes ends as
            // the 60Hz entry.
            foreach (string item in resolutionList.items)
            {
                int width, height, refresh = 0;
                // Splitting "1920x1080@60Hz" on x, @ and H gives "1920", "1080", "60", "z". An
                // entry without a rate gives two parts, and refresh stays 0.
                string[] components = item.Split("x@H".ToCharArray());
                if (components.Length >= 2)
                {
                    width = int.Parse(components[0]);
                    height = int.Parse(components[1]);
                    if (components.Length >= 3)
                        refresh = int.Parse(components[2]);
                    if (width == Screen.width && height == Screen.height)
                    {
                        if ((refresh != 0 && refresh == Screen.currentResolution.refreshRate) || savedRes == null)
                            savedRes = item;
                    }
                }
            }

            // When the current mode isn't listed, for example because initWithViewofType filtered
            // it out by width or shape, it is built in the same format and added. The rate is
            // omitted when the reported rate is 0.
            if (savedRes == null)
            {
                savedRes = "" + Screen.width + "x" + Screen.height + ((Screen.currentResolution.refreshRate != 0) ? "@" + Screen.currentResolution.refreshRate + "Hz" : "");
                resolutionList.items.Add(savedRes);
            }
            
            resolutionList.value = savedRes;
            m_Resolution.unityButton.GetComponentsInChildren<UILabel>(true)[0].text = savedRes;

            m_Windowed.setOn(!Screen.fullScreen);
            mNewResolutionSet = false;
            m_Resolution.setAlpha(0.0f);
            m_ResolutionLabel.setAlpha(0.0f);
            m_WindowedLabel.setAlpha(0.0f);
            m_Windowed.setAlpha(0.0f);

            settingResItemsFromCode = false;
        }
        // Recorded after the widgets are set, for onRevertChangesTapped.
        fullscreenAtStart = Screen.fullScreen;
        refreshAtStart = Screen.currentResolution.refreshRate;
        widthAtStart = Screen.width;
        heightAtStart = Screen.height;
    }

    public virtual void onSFXReleased()
    {
        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_equip_weapon, eAudioChannel.eAudioChannelUI);
    }

    public virtual void onSFXVolumeChanged()
    {
        AudioManager.it().setSFXVolume(m_sfxSlider.unityWidget.GetComponent<UISlider>().value);
    }

    public virtual void onBloodSettingsChanged()
    {
        // Ignores changes fired while updateFromSettings is still setting the switch.
        if (initialisingButtons > 0)
            return;
        GameSettings.it().setFeatureEnabled(eFeature.eFeatureBlood, m_bloodSwitch.unityWidget.GetComponent<UIToggle>().value);
        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_select, eAudioChannel.eAudioChannelUI);
    }

    public virtual void onCloudSettingsChanged()
    {
        if (initialisingButtons > 0)
            return; //Ignore

        // Switching off while signed in first asks whether to copy the cloud saves locally; the
        // actual disabling happens in CopyCloudSaveDelegate.
        if (m_cloudSwitch.unityWidget.GetComponent<UIToggle>().value == false)
        {
            if (GKLocalPlayer.androidSigninSuccessful)
            {
                //Ask to copy the cloud saves to the local device
                //Store the value of the desired setting for cloud, but wait for a sync to complete before acting on this
                //otherwise, if the user doesn't want to copy the saves, then we would be restoring the cloud saves (from the disabled setting) after we disable them
                OverlayMessageBox message = (OverlayMessageBox)(OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox));
                // Clears any earlier pending copy before asking again.
                copyCloudSavesOnceSyncDone = false;
                message.prepareToDisplayMessagewithTitledelegate(Localisation.GetLocalisedString("COPY_CLOUD_SAVES"), string.Empty, new CopyCloudSaveDelegate(this));
                message.displayWithRightButtonleftButton(Localisation.GetLocalisedString("LOC_YES"), Localisation.GetLocalisedString("LOC_NO"));
            }
            else
            {
                //We dont need to wait for a sync to finish - we are not signed in to the cloud
                GameSettings.it().setFeatureEnabled(eFeature.eFeatureCloud, false);
            }
        }
        else
        {
            GameSettings.it().setFeatureEnabled(eFeature.eFeatureCloud, true);
        }

        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_select, eAudioChannel.eAudioChannelUI);
    }

    void UpdateFont()
    {
        // Font slot 2 of the shared name table switches between the two fonts, and the loaded font
        // is assigned to every label under UICoreView, inactive ones included.
        GlobalMembersRGLabel.s_fontNames[2] = (GameStartup.androidSystemFont) ? "RobotoCondensed-Regular" : "CaslonLTStd-Antique";
        Font font = (Font)Resources.Load(GlobalMembersRGLabel.s_fontNames[2]);
        UILabel[] labels = GameObject.Find("UICoreView").GetComponentsInChildren<UILabel>(true);
        for (int i = 0; i < labels.Length; ++i)
        {
            labels[i].trueTypeFont = font;
        }
    }
    public virtual void onReadabilitySettingsChanged()
    {
        if (initialisingButtons > 0)
            return;
        // Persisted under "HiVisFont" as 1 or 0 and applied to the labels at once.
        GameStartup.androidSystemFont = m_FontReadability.unityWidget.GetComponent<UIToggle>().value;
        PlayerPrefs.SetInt("HiVisFont", GameStartup.androidSystemFont ? 1 : 0);
        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_select, eAudioChannel.eAudioChannelUI);
        UpdateFont();
    }

    public virtual void onMusicVolumeChanged()
    {
        AudioManager.it().setMusicVolume(m_musicSlider.unityWidget.GetComponent<UISlider>().value);
    }

    public virtual void onRevertChangesTapped()
    {
        AudioManager.it().setSFXVolume(m_entrySFXVolume);
        AudioManager.it().setMusicVolume(m_entryMusicVolume);
        GameSettings.it().setFeatureEnabled(eFeature.eFeatureBlood, m_entryBlood);
        GameSettings.it().setFeatureEnabled(eFeature.eFeatureCloud, m_entryCloud);

        // The font is rebuilt only if readability actually changed.
        if (readabilityAtStart != GameStartup.androidSystemFont)
        {
            GameStartup.androidSystemFont = readabilityAtStart;
            PlayerPrefs.SetInt("HiVisFont", GameStartup.androidSystemFont ? 1 : 0);
            UpdateFont();
        }

        if (m_entryLanguage != (int)Localisation.GetLanguage())
        {
            Localisation.SetLanguage((Localisation.SupportedLanguages)m_entryLanguage);
        }
        m_languageSelector.selectedSegmentIndex = m_entryLanguage;
        // Clearing this stops gameUpdate's overlay work.
        m_isShowing = false;
        //resume current game (and revert settings back)
        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_back, eAudioChannel.eAudioChannelUI);

        // Make sure graphics settings get restored.
        if ((Screen.fullScreen != fullscreenAtStart)
            || (Screen.width != widthAtStart || Screen.height != heightAtStart)
            || ((Screen.currentResolution.refreshRate != 0) && (Screen.currentResolution.refreshRate != refreshAtStart)))
        {
            Screen.SetResolution(widthAtStart, heightAtStart, fullscreenAtStart, refreshAtStart);
            RefreshAllTextOnScreen();
        }
    }

    public virtual void onResumeGameTapped()
    {
        m_isShowing = false;
        // if the language has been changed or the resolution has been changed: go back to the opening screen when resuming game
        //Also happens for screen size change
        if (m_entryLanguage != (int)Localisation.GetLanguage() || mNewResolutionSet ||
                (!AssetManager.isScreenSmallOrDistant() && readabilityAtStart != GameStartup.androidSystemFont))
        {
            // Saves before swapping views so unsaved consumables in an active adventure are kept.
            if (Store.unsavedConsumables && Adventure.isActive() && SaveGameManager.isActive())
            {
                SaveGameManager.it().saveGame();
            }
            GameObject.Find("StringTable").GetComponent<StringTable>().ReloadStrings();

            GameViewOptions loadingOptions = GameViewOptions.optionsWithName("OpeningScreenController");
            // The opening screen receives "language_was_changed" as true whichever condition
            // caused the reload.
            loadingOptions.objectVar = NSMutableDictionary.dictionaryWithObjectsAndKeys(true, "language_was_changed", null);
            GameViewInit gameViewInit = new GameViewInit("OpeningScreenController", "StandardLoadingController", loadingOptions);

            SKProductsRequest.lastProductFetchTime = DateTime.MinValue;
            GameControl.it().swapGameView(gameViewInit, 0.0f);
        }
        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_select, eAudioChannel.eAudioChannelUI);
    }

    public virtual void onLanguageSelected()
    {
        // The language applies immediately; onRevertChangesTapped can restore the entry language.
        Localisation.SetLanguage((Localisation.SupportedLanguages)m_languageSelector.selectedSegmentIndex);
        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_select, eAudioChannel.eAudioChannelUI);
    }

    public virtual void onFeatureToggled(object sender)
    {
        // The sender must be a UISwitch whose tag holds an eFeature value.
        UISwitch sw = (UISwitch)(sender);
        GameSettings.it().setFeatureEnabled((eFeature)(sw.tag), sw.isOn());
        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_select, eAudioChannel.eAudioChannelUI);
    }

    public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
    {
        if (base.initWithViewofType(view, theType) != null)
        {
            showAnimation = OverlayAnimation.eOverlayAnimationFade;
            hideAnimation = OverlayAnimation.eOverlayAnimationFade;
            showAnimationDuration = 0.25f;
            hideAnimationDuration = 0.25f;
            // Centers horizontally at the top; for example, a core width of 1024 and a view width
            // of 800 give x = 112.
            targetTransform = new Vector2((m_coreView.bounds.size.width - this.view.bounds.size.width) / 2.0f, 0.0f);
            isPortrait = false;
            m_languageSelector.unityWidget.GetComponent<UISegmentedControlAttachment>().SetControl(m_languageSelector);
            m_languageSelector.unityWidget.GetComponent<UISegmentedControlAttachment>().callback = onLanguageSelected;
            m_musicSlider.unityWidget.GetComponent<UISliderCallback>().callback = onMusicVolumeChanged;
            m_sfxSlider.unityWidget.GetComponent<UISliderCallback>().callback = onSFXVolumeChanged;
            // The switches report changes through the same UISliderCallback component as the
            // sliders.
            m_bloodSwitch.unityWidget.GetComponent<UISliderCallback>().callback = onBloodSettingsChanged;
            m_cloudSwitch.unityWidget.GetComponent<UISliderCallback>().callback = onCloudSettingsChanged;
            m_FontReadability.unityWidget.GetComponent<UISliderCallback>().callback = onReadabilitySettingsChanged;
            m_sfxSlider.unityWidget.GetComponent<UISlider>().onDragFinished = onSFXReleased;

            // Key-nav highlight targets are the switch objects, the label inside each language
            // toggle and the slider thumbs.
            m_bloodSwitch.unityWidget.GetComponent<KeyNavColourChange>().changeableObject = m_bloodSwitch.unityWidget.gameObject;
            m_cloudSwitch.unityWidget.GetComponent<KeyNavColourChange>().changeableObject = m_cloudSwitch.unityWidget.gameObject;
            m_FontReadability.unityWidget.GetComponent<KeyNavColourChange>().changeableObject = m_FontReadability.unityWidget.gameObject;
            m_Windowed.unityWidget.GetComponent<KeyNavColourChange>().changeableObject = m_Windowed.unityWidget.gameObject;
            for (int i = 0; i < m_languageSelector.unityToggles.Length; i++)
            {
                m_languageSelector.unityToggles[i].GetComponent<KeyNavColourChange>().changeableObject = m_languageSelector.unityToggles[i].GetComponentsInChildren<UILabel>(true)[0].gameObject;
                // Each language toggle resets its highlight colour whenever its state changes.
                EventDelegate.Add(m_languageSelector.unityToggles[i].onChange, m_languageSelector.unityToggles[i].GetComponent<KeyNavColourChange>().resetOriginalColour);
            }

            m_musicSlider.unityWidget.GetComponent<KeyNavColourChange>().changeableObject =
                m_musicSlider.unityWidget.GetComponent<UISlider>().thumb.gameObject;
            m_sfxSlider.unityWidget.GetComponent<KeyNavColourChange>().changeableObject =
                m_sfxSlider.unityWidget.GetComponent<UISlider>().thumb.gameObject;

            m_isShowing = false;

            ListHelper<string> itemsList = new ListHelper<string>();

            // Lists only modes at least 1024 wide whose height/width is at most 0.75. For example,
            // 1920x1080 (0.5625) and 1024x768 (exactly 0.75) stay, and 1280x1024 (0.8) is dropped.
            // Each entry carries its refresh rate in the format the parsers expect.
            foreach (Resolution res in Screen.resolutions)
            {
                if (res.width < 1024)
                    continue;
                if (((float)res.height / (float)res.width - 0.75f) >= Single.Epsilon)
                    continue;
                String itemNamem = "" + res.width + "x" + res.height + "@" + res.refreshRate + "Hz";
                itemsList.Add(itemNamem);
            }
            m_Resolution.unityButton.GetComponent<UIPopupList>().items = itemsList;
            EventDelegate.Add(m_Resolution.unityButton.GetComponent<UIPopupList>().onChange, OnResolutionItemChange);
            EventDelegate.Add(m_Windowed.unityWidget.GetComponent<UIToggle>().onChange, OnWindowedChanged);

            // Both cloud widgets are activated here; updateFromSettings decides whether they are
            // enabled.
            m_cloudSwitch.unityWidget.gameObject.SetActive(true);
            m_cloudLabel.unityWidget.gameObject.SetActive(true);
        }
        return this;
    }

    /// <summary>
    /// Ticking Windowed applies the current size windowed at once, with no confirmation. Unticking
    /// reapplies the selected popup entry fullscreen through OnResolutionItemChange, which asks for
    /// confirmation.
    /// </summary>
    void OnWindowedChanged()
    {
        if (settingResItemsFromCode || syncingFullScreen)
            return;
        if (!m_Windowed.isOn())
        {
            OnResolutionItemChange();
        }
        else
        {
            Screen.SetResolution(Screen.width, Screen.height, false);
        }
    }

    void OnResolutionItemChange()
    {
        // These run before the guard so popup changes made by code still show on the button label.
        oldResolutionString = m_Resolution.unityButton.GetComponentsInChildren<UILabel>(true)[0].text;
        string value = m_Resolution.unityButton.GetComponent<UIPopupList>().value;
        m_Resolution.unityButton.GetComponentsInChildren<UILabel>(true)[0].text = value;
        if (settingResItemsFromCode)
            return;
        fullscreenBeforeChange = Screen.fullScreen;
        widthBeforeChange = Screen.width;
        heightBeforeChange = Screen.height;
        refreshBeforeChange = Screen.currentResolution.refreshRate;
        bool setIt = false;
        int width, height, refresh;
        string[] components = value.Split("x@H".ToCharArray());
        if (components.Length >= 2)
        {
            width = int.Parse(components[0]);
            height = int.Parse(components[1]);
            if (components.Length >= 3)
            {
                refresh = int.Parse(components[2]);
                // Applies only when size, rate or fullscreen state differ from the current ones,
                // so reselecting the current mode does nothing. Fullscreen is the inverse of the
                // Windowed toggle.
                if (Screen.width != width || Screen.height != height || Screen.currentResolution.refreshRate != refresh ||
                    (fullscreenBeforeChange != !m_Windowed.isOn()))
                {
                    Screen.SetResolution(width, height, !m_Windowed.isOn(), refresh);
                    setIt = true;
                }
            }
            else
            {
                if (Screen.width != width || Screen.height != height || fullscreenBeforeChange != !m_Windowed.isOn())
                {
                    Screen.SetResolution(width, height, !m_Windowed.isOn());
                    setIt = true;
                }
            }
        }

        if (setIt && !settingResItemsFromCode)
        {
            RefreshAllTextOnScreen();
        }
        // A fullscreen result needs confirmation: a Yes/No box with this class as delegate and a
        // 15-second countdown run in gameUpdate. A windowed result is accepted at once.
        if (setIt && !settingResItemsFromCode && !m_Windowed.isOn())
        {
            OverlayMessageBox message = (OverlayMessageBox)(OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox));
            message.prepareToDisplayMessagewithTitledelegate(Localisation.GetLocalisedString("ARE_YOU_SURE"), Localisation.GetLocalisedString("ARE_YOU_SURE"), this);
            message.displayWithRightButtonleftButton(Localisation.GetLocalisedString("LOC_YES"), Localisation.GetLocalisedString("LOC_NO"));
            confirmTimer = 15.0f;
        }
        else if (setIt && !settingResItemsFromCode)
        {
            mNewResolutionSet = true;
        }
    }

    /// <summary>
    /// Makes enabled labels on active objects rebuild their meshes after a resolution change.
    /// </summary>
    public void RefreshAllTextOnScreen()
    {
        UILabel[] uiLabels = GameObject.FindObjectsOfType<UILabel>();
        foreach (UILabel lbl in uiLabels)
        {
            if (lbl.enabled)
            {
                lbl.UpdateNGUIText(); //forces the label to update its mesh, which means it will take the new resolution into consideration.
            }
        }
    }

    /// <summary>
    /// Handles the resolution confirmation and stops the countdown. Yes marks the resolution as
    /// set. Any other button, including the left tap the timeout simulates, restores the popup
    /// text, the Windowed toggle and the screen mode recorded before the change, with
    /// settingResItemsFromCode raised so these writes don't re-enter the handlers.
    /// </summary>
    public virtual void onMessageBoxButtonSelected(eMessageBoxButtonIndex response)
    {
        confirmTimer = 0.0f;
        switch (response)
        {
            case eMessageBoxButtonIndex.eMBRightButton:
                {
                    mNewResolutionSet = true;
                }
                break;

            default:
                {
                    settingResItemsFromCode = true;
                    m_Resolution.unityButton.GetComponent<UIPopupList>().value = oldResolutionString;
                    m_Windowed.setOn(!fullscreenBeforeChange);
                    Screen.SetResolution(widthBeforeChange, heightBeforeChange, fullscreenBeforeChange, refreshBeforeChange);
                    RefreshAllTextOnScreen();
                    settingResItemsFromCode = false;
                }
                break;
        }
    }

    /// <summary>
    /// Releases the two sliders, the blood and cloud switches and the language selector before base
    /// cleanup.
    /// </summary>
    public override void dealloc()
    {
        m_sfxSlider.release();
        m_musicSlider.release();
        m_bloodSwitch.release();
        m_cloudSwitch.release();
        m_languageSelector.release();
        base.dealloc();
    }

    /// <summary>
    /// The entry values are recorded on every show, after base.show; m_isShowing is set last.
    /// </summary>
    public override void show()
    {
        base.show();
        updateFromSettings();
        m_isShowing = true;
    }

    public override void gameUpdate(float timeStep)
    {
        base.gameUpdate(timeStep);
        // Nothing below runs while the overlay is not showing, including the initialisingButtons
        // countdown.
        if (!m_isShowing)
            return;
        // Completes a copy deferred by CopyCloudSaveDelegate once the cloud check ends, then
        // dismisses the syncing box.
        if (copyCloudSavesOnceSyncDone && CloudManager.manager().isCheckingForCloud() == false)
        {
            copyCloudSavesOnceSyncDone = false;
            GameSettings.it().setFeatureEnabled(eFeature.eFeatureCloud, false);
            CloudManager.manager().CopyCloudSavesToLocal();
            OverlayMessageBox message = (OverlayMessageBox)(OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox));
            message.stopDisplaying();
            message.hide();
        }
        // Escape or joystick button 1 act as revert.
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton1))
        {
            onRevertChangesTapped();
        }
        // Starting from 2, this reaches 0 after two ticks while showing, re-enabling the toggle
        // handlers.
        if (initialisingButtons > 0)
            initialisingButtons--;
        OverlayManager.it().showComponent(OverlayComponentType.eOverlaySettings);

        // For example, with 14.2 s left the left button reads the localised No followed by 15. At
        // zero the left button is tapped in code, which routes to the revert path of
        // onMessageBoxButtonSelected.
        if (confirmTimer > 0.0f)
        {
            confirmTimer -= Time.deltaTime;
            OverlayMessageBox message = (OverlayMessageBox)(OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox));
            if (confirmTimer <= 0.0f)
            {
                message.onButtonTapped(message.getButton(eMessageBoxButtonIndex.eMBLeftButton));
                message.hide();
            }
            else
            {
                message.updateButtonText(Localisation.GetLocalisedString("LOC_NO") + " " + (Mathf.CeilToInt(confirmTimer)), eMessageBoxButtonIndex.eMBLeftButton);
            }
        }
        // Outside a loaded adventure, the Windowed toggle follows the actual fullscreen state
        // every tick, so changes made elsewhere show up; both flags keep OnWindowedChanged from
        // reacting.
        if (!Adventure.isActive() || !Adventure.it().getIsLoaded())
        {
            settingResItemsFromCode = true;
            syncingFullScreen = true;
            m_Windowed.setOn(!Screen.fullScreen);
            syncingFullScreen = false;
            settingResItemsFromCode = false;
        }
    }
}
