/*
 * Exercises save slots end to end: a party created from the menu is written to slot 0, the game
 * restarts, and the select save screen's slot views are tapped to continue, delete or start anew.
 * The helpers map a slot number to its view, which is the m_summaryFrame child at that index, and
 * to its file, which is persistentDataPath plus the manager's local slot name. Each wait is a
 * bounded StepUntil labelled with what it awaits. CreatePartyFromTheMenu steps until the create
 * party screen appears straight after play, so those tests need a menu with no saves.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class SavesTests
{
	[Fact]
	public void NewGameIsSavedAndContinuingItBringsBackTheSameAdventure()
	{
		GameRunner.BootToOpeningScreen();
		CreatePartyFromTheMenu("The Lantern Bearers");

		AdventureHeader header = Adventure.it().getAdventureHeader();
		Assert.Equal("The Lantern Bearers", header.getPartyName());
		// Hardcore comes from the tap in CreatePartyFromTheMenu, and the view is still the intro
		// because no dungeon has been reached.
		Assert.Equal(eDifficulty.eDifficultyHardcore, header.getDifficulty());
		Assert.Equal("OpeningIntroController", GameControl.it().getGameViewInit().viewControllerName);
		// The slot file exists right after creation, before any saveGame call in this test, and
		// its text holds no "plist".
		Assert.True(File.Exists(SlotFile(0)));
		Assert.DoesNotContain("plist", File.ReadAllText(SlotFile(0)));

		// the party is made from the database and the adventure moves on, as after the first dungeon; then it is saved
		Party party = Adventure.it().getParty();
		// Builds the warriors from the database so the dwarf has a name and wounds to compare
		// after loading.
		party.createNewWarriorSet();
		party.getWallet().addGold(125);
		Adventure.it().getMapStatus().setCurrentLocation(37);
		// A blackboard key with a known number checks that arbitrary blackboard entries survive
		// the round trip.
		Adventure.it().getBlackboard().setObjectforKey(NSNumber.numberWithInt(7), "saves_test_marker");
		SaveGameManager.it().saveGame();
		// These values are read after saving, and nothing changes them before the restart, so they
		// are what the save holds.
		string dwarfName = party.getWarriorUnit(WQWarriorType.eWQWarriorDwarfIronbreaker).getName();
		int wounds = party.getWarriorUnit(WQWarriorType.eWQWarriorDwarfIronbreaker).getWounds();
		int gold = party.getWallet().getGold();
		int partyCount = party.getPartyCount();
		Assert.Equal("Dorrik Flintbrow", dwarfName);

		GameRunner.Restart();
		GameRunner.Tap("playButton");
		StepUntilSelectSaveShows();
		Assert.Equal("The Lantern Bearers", LabelText(SlotView(0), "m_partyNameLabel"));
		TapInSlot(0, "m_continueButton");
		GameRunner.StepUntil(delegate { return Adventure.isActive() && Adventure.it().getIsLoaded(); }, 100, "the adventure loaded");

		// With the location moved on to 37, continuing goes to MetaGameController; in the next
		// test the save never moved on and continuing returns to OpeningIntroController.
		Assert.Equal("MetaGameController", GameControl.it().getGameViewInit().viewControllerName);
		Party loaded = Adventure.it().getParty();
		Assert.Equal("The Lantern Bearers", Adventure.it().getAdventureHeader().getPartyName());
		Assert.Equal(eDifficulty.eDifficultyHardcore, Adventure.it().getDifficulty());
		Assert.Equal(partyCount, loaded.getPartyCount());
		Assert.Equal(dwarfName, loaded.getWarriorUnit(WQWarriorType.eWQWarriorDwarfIronbreaker).getName());
		Assert.Equal(wounds, loaded.getWarriorUnit(WQWarriorType.eWQWarriorDwarfIronbreaker).getWounds());
		Assert.Equal(gold, loaded.getWallet().getGold());
		Assert.Equal(37, Adventure.it().getMapStatus().getCurrentLocationID());
		Assert.Equal(7, Adventure.it().getBlackboard().objectForKey("saves_test_marker").intValue());
	}

	[Fact]
	public void ContinuingASaveThatNeverReachedItsFirstDungeonStartsTheIntroAgainWithTheSameParty()
	{
		GameRunner.BootToOpeningScreen();
		CreatePartyFromTheMenu("The Late Starters");

		GameRunner.Restart();
		GameRunner.Tap("playButton");
		StepUntilSelectSaveShows();
		TapInSlot(0, "m_continueButton");
		GameRunner.StepUntil(delegate { return Adventure.isActive() && Adventure.it().getIsLoaded(); }, 100, "the adventure made again");

		Assert.Equal("OpeningIntroController", GameControl.it().getGameViewInit().viewControllerName);
		Assert.Equal("The Late Starters", Adventure.it().getAdventureHeader().getPartyName());
		Assert.Equal(eDifficulty.eDifficultyHardcore, Adventure.it().getDifficulty());
		// The header sits under c_metaSaveKey[0] in the loaded dictionary, and its party name
		// shows the reloaded save still holds the same party.
		NSMutableDictionary saved = SaveGameManager.it().loadGame(0);
		Assert.Equal("The Late Starters", new AdventureHeader((NSMutableDictionary)saved.objectForKey(GlobalMembersMetaGameEnums.c_metaSaveKey[0])).getPartyName());
	}

	[Fact]
	public void DeletingASlotRemovesTheSaveAndItsRecordingAndEmptiesTheSlot()
	{
		GameRunner.BootToOpeningScreen();
		CreatePartyFromTheMenu("The Short Lived");
		// A recording file is written by hand so that the delete can be seen to remove it as well.
		File.WriteAllText(Choreographer.getRecordingFilePath(0), "recording");

		GameRunner.Restart();
		GameRunner.Tap("playButton");
		StepUntilSelectSaveShows();
		// Delete asks in the same slot for confirmation with yesButton, then shows a message box
		// closed with the localised OK.
		TapInSlot(0, "deleteButton");
		TapInSlot(0, "yesButton");
		TapMessageBoxButton(Localisation.GetLocalisedString("LOC_OK"));

		Assert.False(File.Exists(SlotFile(0)));
		Assert.False(File.Exists(Choreographer.getRecordingFilePath(0)));
		// After deletion the slot shows its new-save view at full alpha and hides the
		// existing-save view at zero.
		Assert.Equal(1.0f, ViewAlpha(SlotView(0), "m_newSaveView"));
		Assert.Equal(0.0f, ViewAlpha(SlotView(0), "m_existingSaveView"));
	}

	[Fact]
	public void ASaveThatFailsToLoadIsBackedUpAndItsSlotOffersANewGame()
	{
		GameRunner.Boot();
		// slot 0's file, there before the game starts
		string slotFile = Path.Combine(Application.persistentDataPath, "earheart.local");
		// The directory is created first because persistentDataPath may not exist yet at this
		// point of the boot.
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(slotFile, "this is not a saved game");
		GameRunner.StepUntil(delegate { return GameControl.isActive() && GameControl.it().getCurrentGameViewController() is OpeningScreenController; }, 600, "the opening screen");
		GameRunner.StepUntilTheMenuShows();

		GameRunner.Tap("playButton");
		StepUntilSelectSaveShows();

		// The unreadable file is kept beside the slot file with a .backup suffix, and its contents
		// are unchanged.
		Assert.Equal("this is not a saved game", File.ReadAllText(slotFile + ".backup"));
		Assert.Equal(1.0f, ViewAlpha(SlotView(0), "m_newSaveView"));
		TapInSlot(0, "newGameButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().getComponent(OverlayComponentType.eOverlayCreateParty).state == OverlayComponentState.eOverlayComponentShowing; }, 100, "the create party screen");
	}

	// From the menu with no saves: the create party screen, a name typed in, hardcore, no tutorial, start.
	private static void CreatePartyFromTheMenu(string partyName)
	{
		GameRunner.StepUntilTheMenuShows();
		GameRunner.Tap("playButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().getComponent(OverlayComponentType.eOverlayCreateParty).state == OverlayComponentState.eOverlayComponentShowing; }, 100, "the create party screen");
		// Setting the input's value directly replaces typing the name.
		GameObject.Find("m_partyNameField").GetComponent<UIInput>().value = partyName;
		GameRunner.Tap("hardcore");
		GameRunner.Tap("m_tutorialSwitch");
		GameRunner.Tap("m_startButton");
		// Waits for the loaded adventure; by then slot 0 already has its file, as the first test
		// checks.
		GameRunner.StepUntil(delegate { return Adventure.isActive() && Adventure.it().getIsLoaded(); }, 100, "the new adventure");
	}

	private static void StepUntilSelectSaveShows()
	{
		GameRunner.StepUntil(delegate { return OverlayManager.it().getComponent(OverlayComponentType.eOverlaySelectSave).state == OverlayComponentState.eOverlayComponentShowing; }, 100, "the save slots");
	}

	private static string SlotFile(int slot)
	{
		// The file name comes from the manager, so these tests follow any change to slot naming.
		return Path.Combine(Application.persistentDataPath, SaveGameManager.it().getSlotNameLocal(slot));
	}

	// The slot's view as the select save screen lays them out: the summary frame's children in slot order.
	private static Transform SlotView(int slot)
	{
		Transform frame = GameObject.Find("m_summaryFrame").transform;
		return frame.GetChild(slot);
	}

	private static void TapInSlot(int slot, string name)
	{
		Transform button = GameRunner.FindIn(SlotView(slot), name);
		// A button that is present but inactive fails here, so a tap never reaches a button in a
		// hidden view.
		Assert.True(button != null && button.gameObject.activeInHierarchy, "No active " + name + " in slot " + slot);
		button.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		// One stepped frame lets the click's handler run before the caller's next check.
		GameRunner.Step(1);
	}

	private static void TapMessageBoxButton(string title)
	{
		// Waits for the message box to be showing, because it may not be up yet when the
		// confirmation tap returns.
		GameRunner.StepUntil(delegate { return OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox).state == OverlayComponentState.eOverlayComponentShowing; }, 100, "the message box");
		GameRunner.TapMessageBoxButton(title);
	}

	private static string LabelText(Transform slotView, string name)
	{
		return GameRunner.FindIn(slotView, name).GetComponent<UILabel>().text;
	}

	private static float ViewAlpha(Transform slotView, string name)
	{
		// Visibility in these tests is the widget's alpha, 1 or 0, not whether the object is
		// active.
		return GameRunner.FindIn(slotView, name).GetComponent<UIWidget>().alpha;
	}
}
