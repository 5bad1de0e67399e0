/*
 * Runs the title menu. It fades the menu and the cloud-check panel in and out, handles the start,
 * settings, link and exit buttons, and turns a chosen save slot into a swap to the tutorial,
 * opening intro, dungeon or map view. The select-save and create-party overlays call the
 * on...Requested methods, which set m_newGameSlot, m_continuationSlot, m_tappedToStart and
 * m_isNewGame. gameUpdate reads those fields every frame to show overlays or start continueGame.
 * Cloud syncs finish in completion lambdas that rewrite the same fields, so finding a cloud save
 * sends the player back to slot selection. unloadGameView reads m_exitMethod to create the new
 * save or build the tutorial dungeon before the next view loads.
 */
using System;
using System.Linq;
using UnityEngine;
using ExtensionMethods;

/// <summary>
/// Implements MessageBoxDelegate so the Cancel button of the cloud-sync box reaches
/// onMessageBoxButtonSelected, and OverlayIAPDelegate so the IAP overlay can report back through
/// onIAPFinished.
/// </summary>
public class OpeningScreenController : GameViewController, MessageBoxDelegate, OverlayIAPDelegate
{
	private ELROREL.UILabel m_multiplayerInviteLabel;

	private ELROREL.UIButton m_sandboxButton;

	private ELROREL.UIButton m_editorButton;

	private ELROREL.UIButton m_submitFeedbackButton;

	private ELROREL.UIButton m_ExitButton;
	
	private ELROREL.UIButton m_achievementsButton;

	private NewContentFlashersView m_newContentView;

	private UIView m_checkingCloudView;

	private UIView m_menuView;

	private ELROREL.UILabel m_moreGamesButton;

	private UIView m_moreGamesView;

	private UIView m_moreGameCollapsedView;

	/// <summary>
	/// True while the expanded more-games panel is hidden; the two toggle handlers keep at most one
	/// of the more-games and streams panels expanded.
	/// </summary>
	private bool m_moreGamesIsCollapsed;

	private ELROREL.UILabel m_streamsButton;

	private UIView m_streamsView;

	private UIView m_streamsCollapsedView;

	private bool m_streamsIsCollapsed;
	
	private WQAVPlayer m_videoPlayer;

	private UIImageView m_image;

	/// <summary>
	/// -1 means no slot is chosen. Otherwise it holds the slot for gameUpdate to load, and after
	/// gameUpdate dispatches the load it becomes 3 so the load is not dispatched again.
	/// </summary>
	private int m_continuationSlot;

	/// <summary>
	/// -1 when no new game is in progress; while it holds a slot, gameUpdate waits for the
	/// create-party flow to finish.
	/// </summary>
	private int m_newGameSlot;

	private bool m_reloadFromLanguageChange;

	/// <summary>
	/// True while the player is picking among existing saves; gameUpdate keeps the select-save
	/// overlay shown while it is set and no slot is chosen.
	/// </summary>
	public bool m_tappedToStart;

	private bool m_playTutorial;

	private bool m_isNewGame;

	/// <summary>
	/// Set by the message box's Cancel button; continueGame checks it and clears it, so a sync that
	/// completes after Cancel does nothing.
	/// </summary>
	private bool m_continueCancelled;

	/// <summary>
	/// Invite currently shown in the invite label; gameUpdate compares it by reference with the
	/// Game Center invite each frame.
	/// </summary>
	private GKInvite m_multiplayerInvite;

	/// <summary>
	/// Handle of the running menu fade-in, kept so onCloudEnabled or a later fade-in can remove it
	/// before it finishes.
	/// </summary>
	private UIView.UIAnimationContext menuFadeIn;

	/// <summary>
	/// True from the start of a cloud sync of the new-game slot until its completion runs, so
	/// onContinueRequested can attach to that sync instead of starting a second one.
	/// </summary>
	private bool newGameSyncPending;

	/// <summary>
	/// Chosen just before each view swap and read by unloadGameView; eExitMethodLast means none was
	/// chosen.
	/// </summary>
	private eExitMethod m_exitMethod;

	/// <summary>
	/// Save loaded by continueGame and kept until unloadGameView passes it to Adventure and the
	/// achievements manager and releases it.
	/// </summary>
	private NSMutableDictionary m_saveGameDictionary;

	/// <summary>
	/// Returns false while the achievements button is visible and clickable. gameUpdate treats that
	/// as the main menu being up, and then moves controller focus to the play button itself.
	/// </summary>
	public override bool AllowAutoUIRefocus()
	{
		return !m_achievementsButton.IsVisibleAndClickable();
	}

	public virtual void onNewGameRequestedWithSlot(int slot)
	{
		// Set before the slot name is read below, because the cloud name is derived from this
		// field.
		m_newGameSlot = slot;
		// Makes the slot active straight away, so the create-party overlay shown next works on it.
		SaveGameManager.it().setActiveSlot(slot);
		OverlayManager.it().showComponent(OverlayComponentType.eOverlayCreateParty);

		string slotName = SaveGameManager.it().getSlotNameCloud(m_newGameSlot);
		if (GameSettings.it().getFeature(eFeature.eFeatureCloud) && CloudManager.manager().cloudAvailable())
		{	// refresh slot from the cloud if we have more than 30 seconds since the last refresh, to make sure no old data remains
			// Stale check: if the slot was last refreshed at 10s and the time is now 45s, then 10
			// < 45 - 30 and the slot syncs again. A slot that has never been refreshed always
			// syncs.
			if (!CloudManager.manager().saveSlotRefreshTime.ContainsKey(slotName) ||
			    CloudManager.manager().saveSlotRefreshTime[slotName] < Time.timeSinceLevelLoad - 30.0f)
			{
				// Raised before the sync starts so that a continue request arriving during the
				// sync can see it.
				newGameSyncPending = true;
				CloudManager.manager().synchroniseFileWithReadcompletion(slotName, () => {
					newGameSyncPending = false;
					// Bytes present after the sync mean the slot already holds a cloud save, so
					// creating a party here would overwrite it.
					if (CloudManager.manager().getCloudSaveBytes(slotName) != null)
					{ // cloud save found - remove the selection
						// Drops every selection, and with it the create-party flow, then returns
						// the player to slot selection.
						m_newGameSlot = -1;
						m_continuationSlot = -1;
						m_tappedToStart = false;
						OverlayManager.it().showComponent(OverlayComponentType.eOverlaySelectSave);
						m_isNewGame = false;
					}
				}
				, true);
			}
		}
	}

	public virtual void onContinueRequestedWithSlot(int slot)
	{
		// Only records the slot; gameUpdate picks it up on the next frame, because m_newGameSlot
		// is -1 on this path.
		m_continuationSlot = slot;
		m_isNewGame = false;
	}

	/// <summary>
	/// Ends in one of three ways. A stale slot with the cloud on shows a sync box and syncs. A
	/// fresh slot, or no cloud, promotes the new-game slot straight away. Every path calls
	/// onSyncDone exactly once, either at once or from the completion.
	/// </summary>
	public virtual void onContinueRequested(bool playTutorial, Action onSyncDone)
	{
		// our flow is, when the new game button is selected from create party, onContinueRequested is called automatically
		// onSyncDone is then called upon completion of cloud synchronisation
		string slotName = SaveGameManager.it().getSlotNameCloud(m_newGameSlot);
		if (GameSettings.it().getFeature(eFeature.eFeatureCloud) && CloudManager.manager().cloudAvailable())
		{	// refresh slot from the cloud if we have more than 60 seconds since the last refresh
			// Uses a 60s window, where onNewGameRequestedWithSlot uses 30s; a pending sync from
			// that method also forces this branch.
			if (newGameSyncPending || // if new game pressed at the same time as continue is already in progress, check for current sync
				!CloudManager.manager().saveSlotRefreshTime.ContainsKey(slotName) ||
				CloudManager.manager().saveSlotRefreshTime[slotName] < Time.timeSinceLevelLoad - 60.0f)
			{
				// Passing this as the delegate lets the Cancel button set m_continueCancelled.
				OverlayMessageBox messageBox = (OverlayMessageBox)OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox);
				messageBox.prepareToDisplayMessagewithTitledelegate(Localisation.GetLocalisedString("SYNCING_CLOUD_SAVES"), Localisation.GetLocalisedString("PLEASE_WAIT"), this);
				messageBox.displayWithCenterButton(Localisation.GetLocalisedString("LOC_CANCEL"));
				Action completionDelegate = () => {
					newGameSyncPending = false;
					messageBox.stopDisplaying();
					// No cloud copy after the sync, so the new game goes ahead: the slot moves to
					// m_continuationSlot with m_isNewGame set, and gameUpdate then runs
					// continueGame, which starts the tutorial or the intro.
					if (CloudManager.manager().getCloudSaveBytes(slotName) == null)
					{ // make sure we proceed with new game despite failure to sync
						m_continuationSlot = m_newGameSlot;
						m_isNewGame = true;
						m_playTutorial = playTutorial;
						m_newGameSlot = -1;
					}
					else
					{ // cloud save found - remove the selection
						// Cloud copy found: the overlay's slot is refreshed before the selection
						// is cleared and slot selection is shown again.
						OverlaySelectSave selectSave = (OverlaySelectSave)OverlayManager.it().getComponent(OverlayComponentType.eOverlaySelectSave);
						if (selectSave != null)
						{
							selectSave.updateSaveSlot(m_continuationSlot);
						}
						m_newGameSlot = -1;
						m_continuationSlot = -1;
						m_tappedToStart = false;
						OverlayManager.it().showComponent(OverlayComponentType.eOverlaySelectSave);
						m_isNewGame = false;
					}
					onSyncDone();
				};
				// When a sync is already running, no second sync starts. The delegate is stored
				// under the slot name in the cloud manager's completion table, and the indexer
				// replaces any entry already there.
				if (newGameSyncPending)
				{	// if new game pressed at the same time as continue is already in progress, check for current sync instead
					CloudManager.manager().completionFunctions[slotName] = completionDelegate;
				}
				else
				{
					newGameSyncPending = true;
					CloudManager.manager().synchroniseFileWithReadcompletion(slotName, completionDelegate, true);	
				}
			}
			else
			{
				// Fresh slot: no sync is needed, so the slot is promoted to a new game
				// immediately.
				m_continuationSlot = m_newGameSlot;
				m_isNewGame = true;
				m_playTutorial = playTutorial;
				m_newGameSlot = -1;
				onSyncDone();
			}
		}
		else
		{
			// Cloud is off or unavailable: the new game always goes ahead on the chosen slot.
			m_continuationSlot = m_newGameSlot;
			m_isNewGame = true;
			m_playTutorial = playTutorial;
			m_newGameSlot = -1;
			onSyncDone();
		}
	}

	/// <summary>
	/// Clears every selection so that gameUpdate stops showing the select-save overlay, then fades
	/// the menu back in.
	/// </summary>
	public virtual void onCreatePartyCancelled()
	{
		m_newGameSlot = -1;
		m_continuationSlot = -1;
		m_tappedToStart = false;
		UIView.animateWithDurationanimations(0.25f, () => {
			m_menuView.alpha = 1;
		}
		);
	}

	public virtual void startTutorial()
	{
		// Must be set before the swap, because unloadGameView reads it to create a tutorial save
		// and build the tutorial dungeon into the next view's options.
		m_exitMethod = eExitMethod.eExitTutorial;
		GameViewOptions options = GameViewOptions.optionsWithName("DungeonController");
		GameViewInit gameViewInit = new GameViewInit("DungeonController", "StandardLoadingController", options);
		GameControl.it().swapGameView(gameViewInit, 0.0f);
	}

	public virtual void startOpeningIntro()
	{
		// unloadGameView reads this to create the new save with the tutorial flag false.
		m_exitMethod = eExitMethod.eExitOpeningIntro;

		GameViewOptions options = GameViewOptions.optionsWithName("OpeningIntroController");
		GameViewInit gameViewInit = new GameViewInit("OpeningIntroController", "StandardLoadingController", options);
		GameControl.it().swapGameView(gameViewInit, 0.0f);
	}

	public virtual void onEditorsPressed()
	{
	}

	public virtual void onFeedbackPressed()
	{
		// Opens the platform's mail composer through a mailto URL.
		UnityEngine.Application.OpenURL("mailto:support@gamestudio.example");
	}

	public void onAchievementsPressed()
	{
		SA_Singleton<GooglePlayManager>.instance.showAchievementsUI();
	}

	public virtual void onStartPressed(object sender)
	{
		// With saves present, the flag alone makes gameUpdate show the select-save overlay. With
		// none, the new-game flow starts directly on slot 0. The menu fades out in both cases.
		if (SaveGameManager.it().hasAnySavedGames())
		{
			m_tappedToStart = true;
		}
		else
		{
			onNewGameRequestedWithSlot(0);
		}
		UIView.animateWithDurationanimations(0.25f, () => {
			m_menuView.alpha = 0;
		}
		);
		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_confirm, eAudioChannel.eAudioChannelUI);
	}

	public virtual void onSettingsPressed()
	{
		OverlayManager.it().showComponent(OverlayComponentType.eOverlaySettings);
		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_confirm, eAudioChannel.eAudioChannelUI);
	}

	public virtual void onAboutPressed()
	{
		OverlayManager.it().showComponent(OverlayComponentType.eOverlayAboutScreen);
		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_confirm, eAudioChannel.eAudioChannelUI);
	}

	public virtual void onExitPressed()
	{
		UnityEngine.Application.Quit();
	}

	public virtual void onAdditionalContentPressed()
	{
		// The screen registers itself as the delegate before showing, so the overlay can call
		// onIAPFinished.
		OverlayIAP overlay = (OverlayIAP)OverlayManager.it().getComponent(OverlayComponentType.eOverlayIAP);
		overlay.iapDelegate = this;
		overlay.showScreen();

		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_confirm, eAudioChannel.eAudioChannelUI);
		NSMutableDictionary options = NSMutableDictionary.dictionaryWithObjectsAndKeys(
			new object[]
			{
				"Opening Screen", "Origin", null
			}
		);
	}

	public virtual void onMoreGamesCollapsedPressed()
	{
		// Branches on the old flag, which is flipped only at the end. From collapsed (true) the
		// panel fades in and the flag becomes false.
		if (m_moreGamesIsCollapsed)
		{
			UIView.animateWithDurationanimations(0.25f, () => {
				m_moreGamesView.alpha = 1;
				}
			);
		}
		else
		{
			UIView.animateWithDurationanimations(0.25f, () => {
				m_moreGamesView.alpha = 0;
				}
			);
		}
		// Collapses an open streams panel so that only one panel is expanded at a time.
		if (!m_streamsIsCollapsed)
		{
			UIView.animateWithDurationanimations(0.25f, () => {
				m_streamsView.alpha = 0;
				}
			);
			m_streamsIsCollapsed = true;
		}
		m_moreGamesIsCollapsed = !m_moreGamesIsCollapsed;
		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_select, eAudioChannel.eAudioChannelUI);
	}

	public virtual void onStreamsCollapsedPressed()
	{
		// Mirrors onMoreGamesCollapsedPressed, with the roles of the two panels swapped.
		if (m_streamsIsCollapsed)
		{
			UIView.animateWithDurationanimations(0.25f, () => {
				m_streamsView.alpha = 1;
				}
			);
		}
		else
		{
			UIView.animateWithDurationanimations(0.25f, () => {
				m_streamsView.alpha = 0;
				}
			);
		}
		// Collapses an open more-games panel so that only one panel is expanded at a time.
		if (!m_moreGamesIsCollapsed)
		{
			UIView.animateWithDurationanimations(0.25f, () => {
				m_moreGamesView.alpha = 0;
				}
			);
			m_moreGamesIsCollapsed = true;
		}
		m_streamsIsCollapsed = !m_streamsIsCollapsed;
		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_select, eAudioChannel.eAudioChannelUI);
	}

	public virtual void onMoreGamesPressed()
	{
	}

	public virtual void onGamePressed(object sender)
	{
		ELROREL.UIButton button = (ELROREL.UIButton)sender;
		UIView view = (UIView)sender;
		// Button tags are 1-based: tag 1 opens MoreGamesLinks[0].
		int buttonTag = view.tag;
		UnityEngine.Application.OpenURL(URLParser.MoreGamesLinks[buttonTag - 1]);
	}

	public virtual void onStreamPressed(object sender)
	{
		ELROREL.UIButton button = (ELROREL.UIButton)sender;
		UIView view = (UIView)sender;
		// Tags are 1-based here too: tag 2 opens StreamsLinks[1].
		int buttonTag = view.tag;
		UnityEngine.Application.OpenURL(URLParser.StreamsLinks[buttonTag - 1]);
	}

	public virtual void toggleSaveGameSelection()
	{
		// Leaving selection also clears both slots, so gameUpdate dispatches nothing; the menu
		// alpha follows the new flag.
		m_tappedToStart = !m_tappedToStart;
		if (!m_tappedToStart)
		{
			m_newGameSlot = -1;
			m_continuationSlot = -1;
		}
		UIView.animateWithDurationanimations(0.25f, () => {
			m_menuView.alpha = (m_tappedToStart ? 0 : 1);
			}
		);
	}

	private void dealloc()
	{
		// Detaches from the select-save overlay before the views are released.
		OverlaySelectSave selectSave = (OverlaySelectSave)OverlayManager.it().getComponent(OverlayComponentType.eOverlaySelectSave);
		selectSave.setOpeningScreen(null);
		m_editorButton.release();
		m_sandboxButton.release();
		m_submitFeedbackButton.release();
		m_newContentView.release();
		m_moreGamesButton.release();
		m_streamsButton.release();
		m_menuView.release();
		m_checkingCloudView.release();
		base.dealloc();
	}

	private int resetFontCounter = 2;
	/// <summary>
	/// Resets the selection state to -1 and reads the optional language_was_changed option. That
	/// option later makes loadGameView rebuild ItemManager. With cloud on, the menu starts hidden
	/// behind the checking panel and gameUpdate fades it in after the check.
	/// </summary>
	public override GameViewController initGameViewController(GameViewOptions _options)
	{
		base.initGameViewController(_options);

		ExternalLightingFX.Initialise();

		if (this != null)
		{
			m_tappedToStart = false;
			m_continuationSlot = -1;
			m_newGameSlot = -1;
			m_videoPlayer = null;
			m_exitMethod = eExitMethod.eExitMethodLast;
			m_saveGameDictionary = null;
			m_moreGamesIsCollapsed = true;
			m_streamsIsCollapsed = true;

			m_reloadFromLanguageChange = false;
			NSMutableDictionary options = (NSMutableDictionary)_options.objectVar;
			if (_options.objectVar != null)
			{
				// The key may be missing; in that case the flag keeps its false default.
				DictionaryValueItem value = options.objectForKey("language_was_changed");
				if (value != null)
				{
					m_reloadFromLanguageChange = value.boolValue();
				}
			}

			if (GameSettings.it().getFeature(eFeature.eFeatureCloud))
			{
				m_menuView.alpha = 0;
				m_checkingCloudView.alpha = 1;
				m_moreGameCollapsedView.alpha = 0;
				m_moreGamesView.alpha = 0;
				m_streamsCollapsedView.alpha = 0;
				m_streamsView.alpha = 0;
				// Requests a cloud refresh after a short delay, while the checking panel is
				// showing.
				GameStartup.RequestCloudRefresh(0.01f);
			}
			else
			{
				m_menuView.alpha = 1;
				m_checkingCloudView.alpha = 0;
				m_moreGameCollapsedView.alpha = 0;
				m_moreGamesView.alpha = 0;
				m_streamsCollapsedView.alpha = 0;
				m_streamsView.alpha = 0;
			}

			// Outside TV mode the exit button is hidden and the button group is moved to a fixed
			// local position.
			if (!GameStartup.tvMode)
			{
				m_ExitButton.alpha = 0;
				m_menuView.unityWidget.transform.FindChild("originalButtons").localPosition = new Vector3(119, -102, 0);
			}

			m_newContentView.showNewContent();

			if (GameStartup.tvMode) //on tv we don't show the more games feature
			{ //if we hide the more games feature, don't load the achievement buttons in the corner.
				m_achievementsButton.unityButton.transform.position = m_moreGameCollapsedView.unityWidget.transform.position;
			}
		}
		return this;
	}

	public override void loadGameView()
	{
		// An Adventure left over from a previous game is closed and destroyed, so that
		// unloadGameView starts from a fresh one.
		if (Adventure.isActive())
		{
			AchievementManager.it().closeGame();
			Adventure.it().closeGame();
			Adventure.destroy(0);
		}

		// ItemManager is rebuilt only when this screen was reached after a language change.
		if (m_reloadFromLanguageChange)
		{
			if (ItemManager.isActive())
			{
				ItemManager.destroy(0);
			}
			ItemManager.initialise();
		}

		// Required overlays are set right away; the settings, about, IAP and spinner overlays are
		// only queued for loading.
		OverlayManager.it().cleanupOverlays();
		OverlayManager.it().setRequiredOverlay(OverlayComponentType.eOverlaySelectSave);
		OverlayManager.it().setRequiredOverlay(OverlayComponentType.eOverlayCreateParty);
		OverlayManager.it().setRequiredOverlay(OverlayComponentType.eOverlayMessageBox);
		OverlayManager.it().setRequiredOverlay(OverlayComponentType.eOverlayMessageBoxPortrait);
		OverlayManager.it().setRequiredOverlay(OverlayComponentType.eOverlayUIAlertView);
		OverlayManager.it().setRequiredOverlay(OverlayComponentType.eOverlayJournalNotification);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlaySettings);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayAboutScreen);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayIAP);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayWaitSpinner);
			
		OverlayManager.it().cleanupOverlays();

		{
			OverlaySelectSave overlay = (OverlaySelectSave)OverlayManager.it().getComponent(OverlayComponentType.eOverlaySelectSave);
			// Registration runs on the main thread without waiting, so the overlays may call back
			// before it completes.
			overlay.performSelectorOnMainThreadwithObjectwaitUntilDone(() => {
				overlay.setOpeningScreen(this);
				},
				this,
				false
			);
		}

		{
			OverlayCreateParty overlay = (OverlayCreateParty)OverlayManager.it().getComponent(OverlayComponentType.eOverlayCreateParty);
			overlay.performSelectorOnMainThreadwithObjectwaitUntilDone(() => {
				overlay.setOpeningScreen(this);
				},
				this,
				false
			);
		}

		m_achievementsButton.alpha = 1;
		m_submitFeedbackButton.alpha = 0;
		m_sandboxButton.alpha = 0;
		m_editorButton.alpha = 0;

		m_moreGamesButton.text = Localisation.GetLocalisedString("MORE_GAMES");
		m_streamsButton.text = Localisation.GetLocalisedString("FEEDS");

		// No slot stays active until the player chooses one.
		SaveGameManager.it().setActiveSlot(-1);

		m_videoPlayer = null;
		m_image = null;

		if (GameSettings.it().getFeature(eFeature.eFeatureVideoMenus))
		{
			float width = 0,height = 0;
			float scale = 0.0f;

			scale = DeviceSettings.it().getScreenScale();
			DeviceSettings.it().getScreenDimensions(ref width, ref height);

			if (scale != 0.0f)
			{
				width/=scale;
				height/=scale;
			}

			m_videoPlayer = (WQAVPlayer)new WQAVPlayer().initWithFrame(UIViewController.getFullscreenAspectCorrectFrame());
			m_videoPlayer.setupPlayerWithFilename("MainMenuVid");
			
			// Inserted at index 0 so the video sits behind every menu widget; it loops until
			// unloadGameView stops it.
			this.view.insertSubviewatIndex(m_videoPlayer, 0);
			m_videoPlayer.isLooping = true;
			m_videoPlayer.play();
		}
		else
		{ // display an image in place of video
			// Without video menus, a still image fills the same frame at the same depth.
			m_image = (UIImageView)new UIImageView().initWithFrame(UIViewController.getFullscreenAspectCorrectFrame());
			m_image.image = UIImage.imageNamed("MainMenu_Background.jpg");
			this.view.insertSubviewatIndex(m_image, 0);
		}

		AudioManager.it().requestMusic("title_screen_music", 5.0f, 1.0f);
		GameCenter.it().requestAuthentication();

		base.loadGameView();
	}

	/// <summary>
	/// Order matters. The new save is created first, then Adventure is set up and loaded, and the
	/// tutorial dungeon is built last because it needs Adventure's party.
	/// </summary>
	public override void unloadGameView()
	{
		switch (m_exitMethod)
		{
		case eExitMethod.eExitTutorial:
		case eExitMethod.eExitOpeningIntro:
			{
				OverlayCreateParty overlay = (OverlayCreateParty)OverlayManager.it().getComponent(OverlayComponentType.eOverlayCreateParty);
				// Passes true only for the tutorial exit; the opening intro passes false.
				overlay.createNewSave(m_exitMethod == eExitMethod.eExitTutorial);
				break;
			}

		default:
			break;
		}
		if (!Adventure.isActive())
		{
			Adventure.initialise();
			Adventure.it().initialiseDependencies();
			// Only continueGame's load-existing branch fills this dictionary; it is released once
			// it has been loaded.
			if (m_saveGameDictionary != null)
			{
				AchievementManager.it().loadGame(m_saveGameDictionary);
				Adventure.it().loadGame(m_saveGameDictionary);
				Extensions.release((NSDictionary)m_saveGameDictionary);
				m_saveGameDictionary = null;
			}
		}
		else
		{
			// Adventure is already active here, so only its dependencies are set up and the
			// journal unlocks are reset to an empty array.
			Adventure.it().initialiseDependencies();
			Journal.it().loadUnlockArray(new NSMutableArray());
		}
		switch (m_exitMethod)
		{
		case eExitMethod.eExitTutorial:
			{
				NSMutableDictionary blackboard = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder);
				// Flags the dungeon as the tutorial, so the dungeon code can tell it apart.
				blackboard.setObjectforKey(true, "is_tutorial_dungeon");

				Party party = Adventure.it().getParty();
				// Rebuilds the party as the tutorial set, with one warrior in slot 0 and slots 1
				// to 3 empty.
				party.killAllWarriors();
				party.createTutorialWarriorSet();
				party.setCurrentDungeonParty(0, WQWarriorType.eWQWarriorFirst);
				party.setCurrentDungeonParty(1, WQWarriorType.eWQWarriorNone);
				party.setCurrentDungeonParty(2, WQWarriorType.eWQWarriorNone);
				party.setCurrentDungeonParty(3, WQWarriorType.eWQWarriorNone);
				NSMutableArray partyArray = GlobalMembersDungeonHelper.createPartyUnitArray(party, ePlayerType.ePlayerLocal);
				DungeonCreator creator = new DungeonCreator();
				NSMutableDictionary dungeonDictionary = GlobalMembersDungeonHelper.createDungeonDictionary(partyArray, eChoreographerType.eChoreographerSinglePlayer);
				NSMutableDictionary layoutDictionary = creator.createDungeonWithCreatorClass("QuestTutorial");
				dungeonDictionary.setObjectforKey(layoutDictionary, "layout");
				NSMutableArray states = new NSMutableArray();
				NSMutableDictionary stateInfo = new NSMutableDictionary();
				stateInfo.setObjectforKey(DungeonStateIntro.getNameStatic(), "type");
				// The layout may have no intro events; in that case the intro state is stored with
				// its type alone.
				NSArray events = (NSArray)layoutDictionary.objectForKey("event_intro");
				if (events != null)
				{
					stateInfo.setObjectforKey(events, "event_intro");
				}
				states.addObject(stateInfo);
				dungeonDictionary.setObjectforKey(states, "states");
				GameViewInit init = GameControl.it().getGameViewInit();
				// Puts the dungeon into the options of the pending view swap, so the
				// DungeonController receives it when it loads.
				init.options.objectVar = dungeonDictionary;
				Extensions.release((NSDictionary)dungeonDictionary);
				break;
			}

		default:
			break;
		}
		if (m_videoPlayer != null)
		{
			m_videoPlayer.stop();
			m_videoPlayer.release();
			m_videoPlayer = null;
		}
		if (m_image != null)
		{
			m_image.release();
			m_image = null;
		}
		// Detaches from the overlay so that it keeps no reference to this screen after unload.
		OverlaySelectSave selectSave = (OverlaySelectSave)OverlayManager.it().getComponent(OverlayComponentType.eOverlaySelectSave);
		selectSave.setOpeningScreen(null);
		AudioManager.it().stopMusic(5.0f);
		AssetManager.it().freeUnityAssets();
		base.unloadGameView();
	}

	private void onAppEnteredBackground()
	{
		base.onAppEnteredBackground();
		if (m_videoPlayer != null)
		{
			// Stops the video while the app is in the background; the foreground handler restarts
			// it.
			m_videoPlayer.stop();
		}
	}

	private void onAppEnteredForeground()
	{
		base.onAppEnteredForeground();
		if (m_videoPlayer != null)
		{
			m_videoPlayer.play();
		}
	}

	public void onCloudEnabled()
	{
		// Hides the menu behind the checking panel and removes any pending fade-in, which would
		// otherwise reveal the menu during the check.
		m_menuView.alpha = 0;
		m_checkingCloudView.alpha = 1;
		if (menuFadeIn != null)
		{
			UIView.RemoveAnimation(menuFadeIn);
			menuFadeIn = null;
		}
	}

	/// <summary>
	/// Runs every frame. Escape can quit before anything else happens, and the cloud-check phase
	/// returns early. The invite label and the slot dispatch run only after those checks.
	/// </summary>
	public override void gameUpdate(float timeDelta)
	{
		CGRect screenRect = UIViewController.getFullscreenAspectCorrectFrame();

		// resize the image to fill the entire screen
		if (m_videoPlayer != null)
		{
			m_videoPlayer.frame = screenRect;
			m_videoPlayer.update(timeDelta);
		}

		// back / escape quits from the main menu
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton1))
		{
			// Quits only while the achievements button is usable, meaning no overlay covers the
			// menu.
			if (m_achievementsButton.IsVisibleAndClickable())
			{
				onExitPressed();
				return;
			}
		}

		// Sets the title every frame, so it follows sign-in changes without any event.
		if (GKLocalPlayer.androidSigninSuccessful)
		{
			m_achievementsButton.setTitleforState(Localisation.GetLocalisedString("LOC_ACHIEVEMENTS"), UIControlState.Normal);
			m_achievementsButton.setTitleforState(Localisation.GetLocalisedString("LOC_ACHIEVEMENTS"), UIControlState.Highlighted);
		}
		else
		{
			m_achievementsButton.setTitleforState(Localisation.GetLocalisedString("LOC_SIGNIN"), UIControlState.Normal);
			m_achievementsButton.setTitleforState(Localisation.GetLocalisedString("LOC_SIGNIN"), UIControlState.Highlighted);
		}
			
		// align background to top-left if letterboxing
		UIWidget background = ((UIPanel)view.unityPanel).transform.FindChild("view/background").GetComponent<UIWidget>();
		Vector3 pos = background.transform.localPosition;
		pos.x = screenRect.origin.x;
		pos.y = -screenRect.origin.y;
		background.transform.localPosition = pos;

		if (URLParser.moreGamesEnabled)
		{
			// The collapsed button's alpha is no longer 0 after this fade, so it fades in only
			// once.
			if (m_moreGameCollapsedView.alpha == 0)
			{
				UIView.animateWithDurationanimations(0.25f, () => {
					m_moreGameCollapsedView.alpha = 1;
					m_moreGamesView.alpha = 0;
					}
				);
			}
		}

		if (URLParser.streamsEnabled)
		{
			if (m_streamsCollapsedView.alpha == 0)
			{
				UIView.animateWithDurationanimations(0.25f, () => {
					m_streamsCollapsedView.alpha = 1;
					m_streamsView.alpha = 0;
					}
				);
			}
		}
			

		// A hidden menu with no slot chosen means the cloud-check phase; this block decides when
		// the menu may fade back in.
		if (m_newGameSlot == -1 && !m_tappedToStart && m_menuView.alpha == 0)
		{
			if (m_checkingCloudView.unityWidget != null)
			{
				UILabel[] cloudLabels = m_checkingCloudView.unityWidget.GetComponentsInChildren<UILabel>(true);
				if (cloudLabels.Length > 0)
				{
					// The checking label is shown only while Google Play is connected or
					// connecting.
					cloudLabels[0].enabled = GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED
						|| GooglePlayConnection.state == GPConnectionState.STATE_CONNECTING;
				}
			}
			if (GameSettings.it().getFeature(eFeature.eFeatureCloud) && CloudManager.manager().isCheckingForCloud())
			{
				if (m_checkingCloudView.alpha == 0)
				{
					UIView.animateWithDurationanimations(0.25f, () => {
						m_checkingCloudView.alpha = 0;
						m_menuView.alpha = 1;
						}
					);
				}
				// The check is still running, so the invite and slot handling below are skipped
				// for this frame.
				return;
			}
			else if (GameSettings.it().getFeature(eFeature.eFeatureCloud))
			{ // report any cloud error
				if (!string.IsNullOrEmpty(CloudManager.manager().cloudErrorMessage))
				{
					OverlayUIAlertView overlay = (OverlayUIAlertView)OverlayManager.it().getComponent(OverlayComponentType.eOverlayUIAlertView);
					// An open alert is not stacked again; a new alert can appear only after the
					// previous one closes.
					if (overlay != null && !overlay.isDisplaying())
					{
						UIAlertView alert = new UIAlertView().initWithTitlemessagedelegatecancelButtonTitleotherButtonTitles(Localisation.GetLocalisedString("ICLOUD_SYNC"), CloudManager.manager().cloudErrorMessage, null, Localisation.GetLocalisedString("LOC_OK"), null);
						alert.show();
					}
				}
			}
			if (menuFadeIn != null)
			{
				UIView.RemoveAnimation(menuFadeIn);
			}
			// The handle is stored so that onCloudEnabled can cancel this fade if a new check
			// starts.
			menuFadeIn = UIView.animateWithDurationanimations(0.25f, () => {
				m_checkingCloudView.alpha = 0;
				m_menuView.alpha = 1;
				}
			);
		}

		// With a controller in use and the menu fully shown, focus moves to the play button
		// whenever nothing active is selected.
		if (m_menuView.alpha >= 1 && OverlayManager.it().controllerIsUsed() && !AllowAutoUIRefocus())
		{
			if (UICamera.selectedObject == null || !UICamera.selectedObject.activeInHierarchy)
			{
				// The scheme is switched to Controller only while the selection is assigned, then
				// restored.
				UICamera.ControlScheme saved = UICamera.currentScheme;
				UICamera.currentScheme = UICamera.ControlScheme.Controller;
				UICamera.selectedObject = m_menuView.unityWidget.transform.FindChild("originalButtons/playButton").gameObject; // jump to first button...
				UICamera.currentScheme = saved;
			}
		}


		// Game Center multiplayer invites.
		GKInvite invite = GameCenter.it().getAcceptedInvite();
		// There are three cases: an invite that disappears fades the label out, a different invite
		// replaces the text, and a first invite sets the text and fades the label in.
		if (m_multiplayerInvite != null)
		{
			if (invite == null)
			{
				m_multiplayerInvite = invite;
				UIView.animateWithDurationanimations(0.5f, () => {
					m_multiplayerInviteLabel.alpha = 0;
					}
				);
			}
			else if (invite != m_multiplayerInvite)
			{
				m_multiplayerInvite.release();
				m_multiplayerInvite = invite;
				string friend = GameCenter.it().getFriendAliasFromID(invite.inviter);
				m_multiplayerInviteLabel.text = NSString.stringWithFormat("% has invited you to accompany them on an adventure.  You can join their party from any settlement.", new object[]
				{
					friend
				}
				);
			}
		}
		else if (invite != null)
		{
			m_multiplayerInvite = invite;
			string friend = GameCenter.it().getFriendAliasFromID(invite.inviter);
			m_multiplayerInviteLabel.text = NSString.stringWithFormat("% has invited you to accompany them on an adventure.  You can join their party from any settlement.", new object[]
				{
					friend
				}
			);
			UIView.animateWithDurationanimations(0.5f, () => {
				m_multiplayerInviteLabel.alpha = 1;
				}
			);
		}

		// State machine: a pending new-game slot waits for onContinueRequested, a real slot is
		// dispatched once, and the marker value 3 blocks repeat dispatches.
		if (m_newGameSlot != -1)
		{ // wait until the create party flow is complete - see onContinueRequested()
		}
		else
		if (m_continuationSlot != -1)
		{
			if (m_continuationSlot != 3)
			{
				SaveGameManager.it().setActiveSlot(m_continuationSlot);

				m_continueCancelled = false;
				// A new game skips the sync because there is no save to pull; the sync box is
				// shown only for existing saves.
				if (GameSettings.it().getFeature(eFeature.eFeatureCloud) && CloudManager.manager().cloudAvailable() && !m_isNewGame)
				{	// ok to sync - show progress box
					OverlayMessageBox messageBox = (OverlayMessageBox)OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox);
					messageBox.prepareToDisplayMessagewithTitledelegate(Localisation.GetLocalisedString("SYNCING_CLOUD_SAVES"), Localisation.GetLocalisedString("PLEASE_WAIT"), this);
					messageBox.displayWithCenterButton(Localisation.GetLocalisedString("LOC_CANCEL"));
					// Passing false marks this as a continue sync, unlike the new-game syncs,
					// which pass true.
					CloudManager.manager().synchroniseFileWithReadcompletion(SaveGameManager.it().getSlotNameCloud(m_continuationSlot), continueGame, false);
				}
				else
				{
					// Deferred to the main thread without waiting.
					performSelectorOnMainThreadwithObjectwaitUntilDone(continueGame, null, false);
				}
				// Marks the load as dispatched, so later frames take the else branch.
				m_continuationSlot = 3;
			}
			else
			{
				// While the marker is set and the cloud is available, the select-save overlay is
				// requested every frame.
				if (GameSettings.it().getFeature(eFeature.eFeatureCloud) && CloudManager.manager().cloudAvailable())
				{
					OverlayManager.it().showComponent(OverlayComponentType.eOverlaySelectSave);
				}
			}
		}
		else if (m_tappedToStart)
		{
			OverlayManager.it().showComponent(OverlayComponentType.eOverlaySelectSave);
		}
	}

	public void onMessageBoxButtonSelected(eMessageBoxButtonIndex button)
	{ // the centre button is cancel
		// Only the centre button exists on the sync box, and it is Cancel.
		if (button == eMessageBoxButtonIndex.eMBCenterButton)
		{
			m_continueCancelled = true;
		}
	}

	/// <summary>
	/// Runs directly or as a cloud-sync completion; a cancel made during the sync is consumed here,
	/// and that load is dropped.
	/// </summary>
	private void continueGame()
	{
		Debug.Log("continueGame called");
		if (m_continueCancelled)
		{
			Debug.Log("continueGame cancelled");
			m_continueCancelled = false;
			return;
		}
		// Hides the sync box whenever the cloud is available, even if this call was made without a
		// sync.
		if (GameSettings.it().getFeature(eFeature.eFeatureCloud) && CloudManager.manager().cloudAvailable())
		{ // hide any progress box
			OverlayMessageBox messageBox = (OverlayMessageBox)OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox);
			messageBox.stopDisplaying();
		}

		if (m_isNewGame)
		{
			if (m_playTutorial)
			{
				startTutorial();
			}
			else
			{
				startOpeningIntro();
			}
		}
		else
		{
			m_saveGameDictionary = SaveGameManager.it().loadGame(-1);
			// A null result means no save could be loaded, so the new-game flow restarts on the
			// active slot.
			if (m_saveGameDictionary == null)
			{
				onNewGameRequestedWithSlot(SaveGameManager.it().getActiveSlot());
				return;
			}
			NSMutableDictionary dungeonDictionary = (NSMutableDictionary)m_saveGameDictionary.objectForKey("dungeon");
			// The flag is set below before a dungeon swap and is cleared only here. Finding it set
			// with a dungeon in the save means the last dungeon load did not reach this point
			// again, so the dungeon is dropped and the map loads instead.
			if (dungeonDictionary != null && SaveGameManager.it().getDungeonLoadInProgress())
			{	// failed to load dungeon - display MetaGameController instead
				Debug.LogError("Previously tried and failed to load dungeon, so returning to metagame");
				dungeonDictionary = null;
				m_saveGameDictionary.removeObjectForKey("dungeon");
				SaveGameManager.it().setDungeonLoadInProgress(false);
			}
			if (dungeonDictionary != null)
			{
				GameControl.it().checkDungeonLoad = true;
				SaveGameManager.it().setDungeonLoadInProgress(true);
				m_exitMethod = eExitMethod.eExitContinueToDungeon;

				GameViewOptions controllerOptions = GameViewOptions.optionsWithName("DungeonController");
				controllerOptions.objectVar = dungeonDictionary;
				GameViewInit gameViewInit = new GameViewInit("DungeonController", "StandardLoadingController", controllerOptions);
				GameControl.it().swapGameView(gameViewInit, 0.0f);
			}
			else
			{
				// When the stored current location equals 85 and LoadedFirstDungeon is present and
				// false, the intro flow restarts. A missing TutorialRequested key counts as false
				// and leads to the opening intro.
				if (m_saveGameDictionary.objectForKey(GlobalMembersMetaGameEnums.c_metaSaveKey[2]).objectForKey("m_currentLocation").intValue() == 85
					&& m_saveGameDictionary.ContainsKey("LoadedFirstDungeon")
					&& !m_saveGameDictionary.objectForKey("LoadedFirstDungeon").boolValue())
				{ // we visited intro scene but didn't play tutorial - start intro scene at beginning
					if (m_saveGameDictionary.ContainsKey("TutorialRequested") && m_saveGameDictionary.objectForKey("TutorialRequested").boolValue())
					{
						startTutorial();
					}
					else
					{
						startOpeningIntro();
					}
				}
				else
				{
					// All other saves resume on the map, and unloadGameView then loads
					// m_saveGameDictionary into Adventure.
					m_exitMethod = eExitMethod.eExitContinueToMap;

					GameViewOptions controllerOptions = GameViewOptions.optionsWithName("Meta Game Controller");
					GameViewInit gameViewInit = new GameViewInit("MetaGameController", "StandardLoadingController", controllerOptions);
					GameControl.it().swapGameView(gameViewInit, 0.0f);
				}
			}
		}
	}

	private void onNewGameCreated()
	{
		// Queues slot 0 as a new game with the tutorial, which gameUpdate dispatches on the next
		// frame.
		m_continuationSlot = 0;
		m_isNewGame = true;
		m_playTutorial = true;
	}

	private void startEditors()
	{                        
		GameViewOptions options = GameViewOptions.optionsWithName("DungeonController");
		// Opens the dungeon view with no dungeon dictionary in its options.
		options.objectVar = null;
		GameViewInit gameViewInit = new GameViewInit("DungeonController", "StandardLoadingController", options);
		GameControl.it().swapGameView(gameViewInit, 0.0f);
	}
	
	private void onAdamTestbedTapped()
	{
		GameViewOptions options = GameViewOptions.optionsWithName("MeshRedController");
		GameViewInit gameViewInit = new GameViewInit("MeshRedController", "StandardLoadingController", options);
		GameControl.it().swapGameView(gameViewInit, 0.0f);
	}

	#region OverlayIAPDelegate implementation

	public void onIAPFinished()
	{
	}

	#endregion

	private enum eExitMethod
	{
		eExitTutorial,
		eExitOpeningIntro,
		eExitContinueToDungeon,
		eExitContinueToMap,
		/// <summary>
		/// Serves as the value meaning no exit has been chosen; unloadGameView's switches ignore
		/// it.
		/// </summary>
		eExitMethodLast
	}
}
