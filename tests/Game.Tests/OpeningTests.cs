/*
 * Drives the opening screen through GameRunner: it boots, taps controls by their object names,
 * steps frames until an overlay shows or closes, then checks GameSettings, PlayerPrefs,
 * Localisation and the current view controller. Tests that restart keep the folder from
 * Application.persistentDataPath, read right after boot, and Restart passes it back through
 * UNITY_PERSISTENT_DATA_PATH before GameRunner.Restart, so the restarted game can read the
 * preferences and saves written earlier. BootToTheMap builds on this: it saves a new game at
 * location 37, restarts, and continues that save from the first slot, so the map and dungeon menu
 * tests start from a loaded save.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class OpeningTests
{
	[Fact]
	public void StartOnAFreshInstallOpensTheNewPartyScreenAndCancelBringsTheMenuBack()
	{
		GameRunner.BootToOpeningScreen();
		GameRunner.StepUntilTheMenuShows();

		GameRunner.Tap("playButton");
		GameRunner.StepUntilShowing(OverlayComponentType.eOverlayCreateParty);
		// While the create party overlay is up, the menu is fully faded out.
		Assert.Equal(0.0f, GameRunner.MenuAlpha());
		Assert.Equal(0, SaveGameManager.it().getActiveSlot());

		GameRunner.Tap("m_cancelButton");
		GameRunner.StepUntilTheMenuShows();
		Assert.IsType<OpeningScreenController>(GameControl.it().getCurrentGameViewController());
	}

	[Fact]
	public void SettingsChangedAndConfirmedAreThereAfterARestart()
	{
		GameRunner.BootToOpeningScreen();
		// Read before any restart, so the restarted game gets the same folder back.
		string folder = Application.persistentDataPath;
		OpenSettings();

		// The font setting is read before the tap, so the check after the restart expects its
		// opposite whatever it started as.
		bool readableFont = GameStartup.androidSystemFont;
		GameRunner.Tap("m_bloodSwitch");
		GameRunner.Tap("m_cloudSwitch");
		GameRunner.Tap("m_FontReadability");
		// The slider values are written directly instead of dragged; the restart then shows
		// whether OK kept them.
		GameObject.Find("m_musicSlider").GetComponent<UISlider>().value = 0.2f;
		GameObject.Find("m_sfxSlider").GetComponent<UISlider>().value = 0.8f;
		GameRunner.Tap("m_OKButton");
		// The restart waits for the overlay to close, so the check covers the state after OK has
		// finished.
		GameRunner.StepUntil(delegate { return !OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlaySettings); }, 60, "the settings closed");

		Restart(folder);
		Assert.False(GameSettings.it().getFeature(eFeature.eFeatureBlood));
		Assert.False(GameSettings.it().getFeature(eFeature.eFeatureCloud));
		Assert.Equal(!readableFont, GameStartup.androidSystemFont);
		// Compared exactly: the test expects the stored volume to come back unchanged.
		Assert.Equal(0.2f, GameSettings.it().getVolume(eAudioType.eAudioTypeMusic));
		Assert.Equal(0.8f, GameSettings.it().getVolume(eAudioType.eAudioTypeSFX));
		// Reopening the screen checks that its switches and slider are set again from the stored
		// settings.
		OpenSettings();
		Assert.False(GameObject.Find("m_bloodSwitch").GetComponent<UIToggle>().value);
		Assert.False(GameObject.Find("m_cloudSwitch").GetComponent<UIToggle>().value);
		Assert.Equal(0.2f, GameObject.Find("m_musicSlider").GetComponent<UISlider>().value);
	}

	[Fact]
	public void CancelInSettingsPutsBackWhatTheScreenOpenedWith()
	{
		GameRunner.BootToOpeningScreen();
		OpenSettings();
		// Read once the screen is open, so this is the value Cancel has to put back.
		float music = GameSettings.it().getVolume(eAudioType.eAudioTypeMusic);

		GameRunner.Tap("m_bloodSwitch");
		GameRunner.Tap("german");
		GameObject.Find("m_musicSlider").GetComponent<UISlider>().value = 0.1f;
		// Changes take effect while the overlay is still open: blood is already off and "de" is
		// already stored, so Cancel has both to undo.
		Assert.False(GameSettings.it().getFeature(eFeature.eFeatureBlood));
		Assert.Equal("de", PlayerPrefs.GetString("language"));
		GameRunner.Tap("cancelButton");
		GameRunner.StepUntil(delegate { return !OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlaySettings); }, 60, "the settings closed");

		Assert.True(GameSettings.it().getFeature(eFeature.eFeatureBlood));
		Assert.Equal(music, GameSettings.it().getVolume(eAudioType.eAudioTypeMusic));
		// Cancel also writes the restored volume back to the preference under this key.
		Assert.Equal(music, PlayerPrefs.GetFloat("Volume0"));
		Assert.Equal(Localisation.SupportedLanguages.eLanguageEnglish, Localisation.GetLanguage());
		Assert.Equal("en-GB", PlayerPrefs.GetString("language"));
		// The play button's English label shows that the screen's text was switched back as well.
		Assert.Equal("Play", ButtonLabel("playButton"));
	}

	[Fact]
	public void ChoosingFrenchReloadsTheOpeningScreenInFrenchAndKeepsItAfterARestart()
	{
		GameRunner.BootToOpeningScreen();
		string folder = Application.persistentDataPath;
		// Kept so the wait below can tell a new controller from this one; choosing French puts a
		// new OpeningScreenController in place.
		OpeningScreenController before = (OpeningScreenController)GameControl.it().getCurrentGameViewController();
		OpenSettings();

		GameRunner.Tap("french");
		GameRunner.Tap("m_OKButton");
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is OpeningScreenController && GameControl.it().getCurrentGameViewController() != before; }, 300, "the opening screen again");
		GameRunner.StepUntilTheMenuShows();

		Assert.Equal(Localisation.SupportedLanguages.eLanguageFrench, Localisation.GetLanguage());
		Assert.Equal("Jouer", ButtonLabel("playButton"));
		Assert.Equal("Paramètres", ButtonLabel("settingsButton"));

		Restart(folder);
		Assert.Equal(Localisation.SupportedLanguages.eLanguageFrench, Localisation.GetLanguage());
		Assert.Equal("Jouer", ButtonLabel("playButton"));
	}

	[Fact]
	public void AKeyMissingFromTheTableIsShownAsTheKeyItself()
	{
		GameRunner.BootToOpeningScreen();

		// A missing key comes back as itself, an empty key as an empty string, and null as null.
		Assert.Equal("Play", Localisation.GetLocalisedString("MENU_START"));
		Assert.Equal("NO_SUCH_TEXT", Localisation.GetLocalisedString("NO_SUCH_TEXT"));
		Assert.Equal("", Localisation.GetLocalisedString(""));
		Assert.Null(Localisation.GetLocalisedString(null));
	}

	[Fact]
	public void AliasesInATextAreReplacedOnceTheAdventureNamesThem()
	{
		GameRunner.BootToOpeningScreen();
		// no adventure yet: nothing names the alias, the token stays
		Assert.Contains("<party_leader>", Localisation.GetLocalisedString("ARE_YOU_SURE_QUIT_ESCAPE"));

		StartANewGameFromTheMenu();
		Party party = Adventure.it().getParty();
		// The leader only exists once there is a warrior set and slot 0 of the dungeon party holds
		// a warrior.
		party.createNewWarriorSet();
		party.setCurrentDungeonParty(0, WQWarriorType.eWQWarriorDwarfIronbreaker);
		// The name is read from the unit, so the expected text does not depend on which name was
		// generated.
		string leader = party.getWarriorUnit(WQWarriorType.eWQWarriorDwarfIronbreaker).getName();

		string text = Localisation.GetLocalisedString("ARE_YOU_SURE_QUIT_ESCAPE");
		// The whole text is compared, so no part of the <party_leader> token may be left in it.
		Assert.Equal("Escape from the dungeon? " + leader + " leads the party out and the quest is lost.", text);
	}

	[Fact]
	public void AboutShowsUntilContinueAndEscapeOnTheMenuEndsTheRun()
	{
		GameRunner.BootToOpeningScreen();
		GameRunner.StepUntilTheMenuShows();

		GameRunner.Tap("aboutButton");
		GameRunner.StepUntilShowing(OverlayComponentType.eOverlayAboutScreen);
		GameRunner.Tap("m_continueButton");
		GameRunner.StepUntil(delegate { return !OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayAboutScreen); }, 60, "the about screen closed");

		// the exit button shows on television sets only; elsewhere escape (or back) on the menu exits
		Assert.False(PlayerLoop.QuitRequested);
		// Escape is held for one frame and then released; the step in between is when the menu
		// reads the key.
		Input.SetKey(KeyCode.Escape, true);
		GameRunner.Step(1);
		Input.SetKey(KeyCode.Escape, false);
		Assert.True(PlayerLoop.QuitRequested);
	}

	[Fact]
	public void TheMapsInGameMenuOpensSettingsAndTheJournalAndQuitsToTheTitle()
	{
		BootToTheMap();
		Assert.IsType<MetaGameController>(GameControl.it().getCurrentGameViewController());

		GameRunner.Tap("m_optionsButton");
		GameRunner.StepUntilShowing(OverlayComponentType.eOverlayMainMenu);
		// the map's page shows, the dungeon's (with its escape) doesn't
		Transform menu = OverlayManager.it().getComponent(OverlayComponentType.eOverlayMainMenu).view.unityPanel.transform;
		// The alpha of each button's parent widget shows which page is up: the map's quit page at
		// 1, the dungeon's escape page at 0.
		Assert.Equal(1.0f, GameRunner.FindIn(menu, "mapQuitButton").parent.GetComponent<UIWidget>().alpha);
		Assert.Equal(0.0f, GameRunner.FindIn(menu, "m_escapeButton").parent.GetComponent<UIWidget>().alpha);

		GameRunner.Tap("mapSettingsButton");
		GameRunner.StepUntilShowing(OverlayComponentType.eOverlaySettings);
		GameRunner.Tap("m_OKButton");
		GameRunner.StepUntil(delegate { return !OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlaySettings); }, 60, "the settings closed");
		// Settings opened over the main menu, so closing settings leaves the menu showing.
		Assert.True(OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayMainMenu));

		GameRunner.Tap("mapJournalButton");
		GameRunner.StepUntilShowing(OverlayComponentType.eOverlayJournal);
		Assert.Equal(Localisation.GetLocalisedString("JOURNAL_DUNGEON_TEXT"), GameObject.Find("m_mechanicDescriptionLabel").GetComponent<UILabel>().text);

		GameRunner.Tap("mapQuitButton");
		GameRunner.StepUntilShowing(OverlayComponentType.eOverlayMessageBox);
		Assert.Equal(Localisation.GetLocalisedString("ARE_YOU_SURE_QUIT_TO_MAIN"), GameObject.Find("m_mainTextLabel").GetComponent<UILabel>().text);
		GameRunner.TapMessageBoxButton("OK");
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is OpeningScreenController; }, 300, "the title screen");
		GameRunner.StepUntilTheMenuShows();
		// Quitting to the title also ends the adventure.
		Assert.False(Adventure.isActive());
	}

	[Fact]
	public void NotSignedInAndWithoutNetworkTheMenuOffersSignInAndHidesMoreGamesAndStreams()
	{
		GameRunner.BootToOpeningScreen();
		GameRunner.StepUntilTheMenuShows();
		// The menu gets 30 more frames before its labels and flags are read.
		GameRunner.Step(30);

		Assert.Equal("Sign In", ButtonLabel("m_achievementsButton"));
		GameRunner.Tap("m_achievementsButton");
		Assert.False(URLParser.moreGamesEnabled);
		Assert.False(URLParser.streamsEnabled);
		Assert.Null(GameObject.Find("moreGamesButton"));
		Assert.Null(GameObject.Find("streamsButton"));
		// Tapping Sign In leaves the opening screen in place.
		Assert.IsType<OpeningScreenController>(GameControl.it().getCurrentGameViewController());
	}

	[Fact]
	public void TheDungeonsInGameMenuEscapesFromTheDungeon()
	{
		BootToTheMap();
		// the party enters the dungeon where it stands
		MapScreen.it().pushState(MetaGameStateFactory.it().createObject("dungeon_enter"));
		GameRunner.StepUntil(delegate { return GameObject.Find("m_readyButton") != null; }, 100, "the party select");
		GameRunner.Tap("m_readyButton");
		GameRunner.StepUntil(delegate { return Dungeon.isActive() && Dungeon.it().getState() is DungeonStatePlayerTurn; }, 600, "the player's turn");
		// The options button is tapped only after the main menu button overlay shows.
		GameRunner.StepUntilShowing(OverlayComponentType.eOverlayMainMenuButton);
		Assert.IsType<DungeonController>(GameControl.it().getCurrentGameViewController());

		GameRunner.Tap("m_optionsButton");
		GameRunner.StepUntilShowing(OverlayComponentType.eOverlayMainMenu);
		Transform menu = OverlayManager.it().getComponent(OverlayComponentType.eOverlayMainMenu).view.unityPanel.transform;
		Assert.Equal(1.0f, GameRunner.FindIn(menu, "m_escapeButton").parent.GetComponent<UIWidget>().alpha);
		GameRunner.Tap("m_escapeButton");
		GameRunner.StepUntilShowing(OverlayComponentType.eOverlayMessageBox);
		Party party = Adventure.it().getParty();
		// The confirmation names the warrior in slot 0 of the dungeon party, the leader the escape
		// text refers to.
		Assert.Contains(party.getWarriorUnit(party.getCurrentDungeonParty(0)).getName(), GameObject.Find("m_mainTextLabel").GetComponent<UILabel>().text);
		GameRunner.TapMessageBoxButton("OK");
		// the way out (event 84): the dungeon ends and its result screen shows
		GameRunner.StepUntil(delegate { return Dungeon.it().getState() is DungeonStateDungeonFinished; }, 300, "the dungeon finished");
		GameRunner.StepUntilShowing(OverlayComponentType.eOverlayGamesdayEnd);
		// Once the result screen is up, the main menu is gone.
		Assert.False(OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayMainMenu));
	}

	// A new game saved as after the first dungeon (the party made, back in the village), then continued after a restart.
	private static void BootToTheMap()
	{
		GameRunner.BootToOpeningScreen();
		string folder = Application.persistentDataPath;
		StartANewGameFromTheMenu();
		// Without a warrior set the saved party would be empty.
		Adventure.it().getParty().createNewWarriorSet();
		// The save puts the party at the village, 37.
		Adventure.it().getMapStatus().setCurrentLocation(37);
		// Saved before the restart, so the restarted game finds this save in the folder.
		SaveGameManager.it().saveGame();

		Restart(folder);
		GameRunner.Tap("playButton");
		GameRunner.StepUntilShowing(OverlayComponentType.eOverlaySelectSave);
		// The frame's first child is the first save slot.
		Transform slot = GameObject.Find("m_summaryFrame").transform.GetChild(0);
		// OnClick is sent directly to that slot's continue button.
		GameRunner.FindIn(slot, "m_continueButton").gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		// The header tab overlay is taken as the sign that the continued game is up.
		GameRunner.StepUntilShowing(OverlayComponentType.eOverlayHeaderTab);
	}

	// The create party screen with its defaults but no tutorial: the new adventure starts with the opening intro.
	private static void StartANewGameFromTheMenu()
	{
		// False gives the default party with no tutorial.
		GameRunner.StartNewGameFromTheMenu(false);
		// The adventure has to be both active and loaded before the tests touch its party or map
		// status.
		GameRunner.StepUntil(delegate { return Adventure.isActive() && Adventure.it().getIsLoaded(); }, 100, "the new adventure");
	}

	private static void OpenSettings()
	{
		GameRunner.StepUntilTheMenuShows();
		GameRunner.Tap("settingsButton");
		GameRunner.StepUntilShowing(OverlayComponentType.eOverlaySettings);
		// the switches are set from the settings for two frames before taps count
		GameRunner.Step(3);
	}

	// The player quits and starts the game again with the same saves and preferences.
	private static void Restart(string persistentFolder)
	{
		// The restarted game reads its persistent folder from this variable.
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", persistentFolder);
		GameRunner.Restart();
	}


	private static string ButtonLabel(string button)
	{
		// The label is the first UILabel under the button.
		return GameObject.Find(button).GetComponentInChildren<UILabel>().text;
	}
}
