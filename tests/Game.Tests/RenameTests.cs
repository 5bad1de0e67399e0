using System;
using UnityEngine;
using Xunit;

// Renaming a warrior: a tap on his name on the inventory screen, a new name typed in, OK.
public class RenameTests
{
	[Fact]
	public void AWarriorRenamedOnTheInventoryScreenKeepsHisNameThroughASaveAndLoad()
	{
		Party party = OpenInventory();
		Unit raider = party.getWarriorUnit(WQWarriorType.eWQWarriorFirst);
		Assert.NotEqual("Harl Ashgrove", raider.getName());

		GameRunner.Tap("nameButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayChangeName); }, 60, "the change name screen");
		Assert.Equal(raider.getName(), GameObject.Find("m_nameField").GetComponent<UIInput>().value);
		GameObject.Find("m_nameField").GetComponent<UIInput>().value = "Harl Ashgrove";
		GameRunner.Tap("okButton");
		GameRunner.StepUntil(delegate { return !OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayChangeName); }, 60, "the change name screen put away");

		Assert.Equal("Harl Ashgrove", raider.getName());
		Assert.Equal("Harl Ashgrove", GameObject.Find("m_warriorName").GetComponent<global::UILabel>().text);
		Assert.True(OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayCharacterView));

		Adventure.it().SetIsNewSave(false);
		SaveGameManager.it().saveGame();
		RestartKeepingTheSaves();
		GameRunner.Tap("playButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().getComponent(OverlayComponentType.eOverlaySelectSave).state == OverlayComponentState.eOverlayComponentShowing; }, 100, "the save slots");
		TapInSlot(0, "m_continueButton");
		GameRunner.StepUntil(delegate { return Adventure.isActive() && Adventure.it().getIsLoaded(); }, 100, "the adventure loaded");

		Assert.Equal("Harl Ashgrove", Adventure.it().getParty().getWarriorUnit(WQWarriorType.eWQWarriorFirst).getName());
	}

	// A new game on the map (as InventoryTests starts it), then the header's inventory button
	private static Party OpenInventory()
	{
		GameRunner.BootToOpeningScreen();
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController().isLoaded; }, 300, "the opening screen loaded");
		SaveGameManager.it().setActiveSlot(0);
		NSMutableDictionary dictionary = new NSMutableDictionary();
		dictionary.setObjectforKey("Pack Party", "name");
		dictionary.setObjectforKey(NSNumber.numberWithInt((int)eDifficulty.eDifficultyCasual), "difficulty");
		AchievementManager.it().createNewGame(dictionary);
		Adventure.initialise();
		Adventure.it().createNewGame(dictionary, false);
		Adventure.it().initialiseDependencies();
		Adventure.it().getParty().createNewWarriorSet();
		GameViewOptions options = GameViewOptions.optionsWithName("Meta Game Controller");
		GameControl.it().swapGameView(new GameViewInit("MetaGameController", "StandardLoadingController", options), 0.0f);
		GameRunner.StepUntil(delegate { return MapScreen.isActive() && GameObject.Find("m_inventoryButton") != null; }, 600, "the map's header");
		GameRunner.Step(10);

		GameRunner.Tap("m_inventoryButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayCharacterView); }, 60, "the inventory");
		GameRunner.Step(2);
		return Adventure.it().getParty();
	}

	// The player quits and starts the game again (as SavesTests does): the same save folder.
	private static void RestartKeepingTheSaves()
	{
		PlayerLoop.Reset();
		Scenes.Start();
		GameRunner.StepUntil(delegate { return GameControl.isActive() && GameControl.it().getCurrentGameViewController() is OpeningScreenController; }, 600, "the opening screen");
		GameRunner.StepUntil(delegate { return GameObject.Find("playButton") != null && GameObject.Find("m_menuView").GetComponent<UIWidget>().alpha >= 1.0f; }, 300, "the opening menu");
	}

	private static Transform Find(Transform parent, string name)
	{
		if (parent.name == name)
		{
			return parent;
		}
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform found = Find(parent.GetChild(i), name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	private static void TapInSlot(int slot, string name)
	{
		Transform button = Find(GameObject.Find("m_summaryFrame").transform.GetChild(slot), name);
		Assert.True(button != null && button.gameObject.activeInHierarchy, "No active " + name + " in slot " + slot);
		button.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		GameRunner.Step(1);
	}
}
