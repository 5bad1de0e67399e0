/*
 * Drives the inventory screen's rename flow by taps and stepped frames, then checks the new name
 * on the unit, on the screen's label, and again after a save, restart and continue from slot 0.
 * The test keeps the Unit it read before the rename and compares against it, so the rename has to
 * change that same object. TapInSlot finds a named button under the select save screen's slot
 * view, sends it OnClick and steps one frame so the click takes effect.
 */
using System;
using UnityEngine;
using Xunit;

// Renaming a warrior: a tap on his name on the inventory screen, a new name typed in, OK.
public class RenameTests
{
	[Fact]
	public void AWarriorRenamedOnTheInventoryScreenKeepsHisNameThroughASaveAndLoad()
	{
		Party party = InventoryTests.OpenInventory();
		Unit raider = party.getWarriorUnit(WQWarriorType.eWQWarriorFirst);
		// Makes sure the later equality comes from the rename and not from a starting name that
		// already matched.
		Assert.NotEqual("Harl Ashgrove", raider.getName());

		GameRunner.Tap("nameButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayChangeName); }, 60, "the change name screen");
		// The field opens filled with the current name; setting value directly replaces typing.
		Assert.Equal(raider.getName(), GameObject.Find("m_nameField").GetComponent<UIInput>().value);
		GameObject.Find("m_nameField").GetComponent<UIInput>().value = "Harl Ashgrove";
		GameRunner.Tap("okButton");
		GameRunner.StepUntil(delegate { return !OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayChangeName); }, 60, "the change name screen put away");

		Assert.Equal("Harl Ashgrove", raider.getName());
		Assert.Equal("Harl Ashgrove", GameObject.Find("m_warriorName").GetComponent<global::UILabel>().text);
		Assert.True(OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayCharacterView));

		// saved with the party moved on from where a new one starts, as after its first dungeon
		Adventure.it().getMapStatus().setCurrentLocation(37);
		SaveGameManager.it().saveGame();
		// After the restart the name is read through Adventure.it() afresh, not from raider, so
		// only the loaded data can satisfy the last check.
		GameRunner.Restart();
		GameRunner.Tap("playButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().getComponent(OverlayComponentType.eOverlaySelectSave).state == OverlayComponentState.eOverlayComponentShowing; }, 100, "the save slots");
		TapInSlot(0, "m_continueButton");
		GameRunner.StepUntil(delegate { return Adventure.isActive() && Adventure.it().getIsLoaded(); }, 100, "the adventure loaded");

		Assert.Equal("Harl Ashgrove", Adventure.it().getParty().getWarriorUnit(WQWarriorType.eWQWarriorFirst).getName());
	}

	private static void TapInSlot(int slot, string name)
	{
		// Slot n is the n-th child of m_summaryFrame, and FindIn searches that child for the named
		// button.
		Transform button = GameRunner.FindIn(GameObject.Find("m_summaryFrame").transform.GetChild(slot), name);
		Assert.True(button != null && button.gameObject.activeInHierarchy, "No active " + name + " in slot " + slot);
		// DontRequireReceiver keeps SendMessage from failing when nothing handles OnClick; the
		// assert above has already required an active button.
		button.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		GameRunner.Step(1);
	}
}
