/*
 * One test drives the dungeon's overlays as a player would. It taps widgets by name or sends
 * OnClick and OnPress messages to them, then steps frames until OverlayManager reports a component
 * showing or hidden. The steps run in order: the player's turn, the main menu, the store and its
 * refused purchase, the settings, and finally a long press on a talent slot that opens the
 * talent's card.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// The overlays of a dungeon: the in-game menu's store and settings, and a talent's card.
public class DungeonOverlaysTests
{
	// In the first dungeon the menu's store lists the consumables too, and a purchase is refused by the unpaid billing;
	// its settings keep a change; a long press on a talent of the selected warrior shows the talent's card, and OK puts
	// it away.
	[Fact]
	public void TheMenuOpensTheStoreAndSettingsAndALongPressShowsATalentsCard()
	{
		// The test waits for the first player turn and then for the menu button before it taps
		// options.
		DungeonRunner.EnterDungeon();
		DungeonRunner.StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		GameRunner.StepUntilShowing(OverlayComponentType.eOverlayMainMenuButton);
		GameRunner.Tap("m_optionsButton");
		GameRunner.StepUntilShowing(OverlayComponentType.eOverlayMainMenu);

		GameRunner.Tap("dungeonAdditionalContentButton");
		GameRunner.StepUntilShowing(OverlayComponentType.eOverlayIAP);
		// The test polls until the store holds products, then steps one more frame before it
		// searches the table's cells.
		GameRunner.StepUntil(delegate { return Store.defaultStore().productArray().count() > 0; }, 100, "the store's packs");
		GameRunner.Step(1);
		OverlayIAP iap = (OverlayIAP)OverlayManager.it().getComponent(OverlayComponentType.eOverlayIAP);
		// Sections are counted from zero: section 4 is the fifth, and it is expected to hold three
		// rows.
		Assert.Equal(5, iap.numberOfSectionsInTableView(null));
		Assert.Equal(3, iap.tableViewnumberOfRowsInSection(null, 4));
		// Every cell found at section 4, row 0 gets the click, and the status and purchase checks
		// below act on it.
		foreach (UITableCellAttachment cell in GameObject.FindObjectsOfType<UITableCellAttachment>())
		{
			if (cell.section == 4 && cell.row == 0)
			{
				cell.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
		}
		GameRunner.Step(1);
		Transform store = iap.view.unityPanel.transform;
		Assert.Equal("Available", store.FindChild("view/m_status").GetComponent<UILabel>().text);
		// The gold is read before the purchase, so an unchanged wallet after the billing alert
		// shows that nothing was charged.
		int gold = Adventure.it().getParty().getWallet().getGold();
		store.FindChild("view/m_purchaseButton").gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		GameRunner.StepUntilShowing(OverlayComponentType.eOverlayUIAlertView);
		Assert.Equal("Billing is not available.", GameObject.Find("m_mainTextLabel").GetComponent<UILabel>().text);
		Assert.Equal(gold, Adventure.it().getParty().getWallet().getGold());
		OverlayUIAlertView alert = (OverlayUIAlertView)OverlayManager.it().getComponent(OverlayComponentType.eOverlayUIAlertView);
		// The alert is dismissed through its centre button before the store's back button is sent.
		alert.getButton(eMessageBoxButtonIndex.eMessageBoxButtonIndexCenter).unityButton.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		store.FindChild("view/m_backButton").gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		// Closing is checked by the store overlay's own state reaching hidden.
		GameRunner.StepUntil(delegate { return iap.state == OverlayComponentState.eOverlayComponentHidden; }, 100, "the store closed");

		GameRunner.Tap("dungeonSettingsButton");
		GameRunner.StepUntilShowing(OverlayComponentType.eOverlaySettings);
		// the switches are set from the settings for two frames before taps count
		GameRunner.Step(3);
		// One tap of the blood switch followed by OK is expected to leave the blood feature off in
		// GameSettings.
		GameRunner.Tap("m_bloodSwitch");
		GameRunner.Tap("m_OKButton");
		GameRunner.StepUntil(delegate { return !OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlaySettings); }, 60, "the settings closed");
		Assert.False(GameSettings.it().getFeature(eFeature.eFeatureBlood));
		GameRunner.Tap("m_resumeButton");
		GameRunner.StepUntil(delegate { return !OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayMainMenu); }, 100, "the menu closed");

		// the wizard's fire dart: the player taps him on the board
		Unit warrior = DungeonRunner.PartyWarrior(WQWarriorType.eWQWarriorGreyWizard);
		IUnitTalent dart = warrior.getTalentWithID(3094);
		// Tapping the wizard's board position selects him, and after that the selected-unit
		// overlay's talent views are searched.
		Dungeon.it().tapWorldPos(warrior.getPosition());
		OverlaySelectedUnit card = (OverlaySelectedUnit)OverlayManager.it().getComponent(OverlayComponentType.eOverlaySelectedUnit);
		TappableTalentView slot = null;
		GameRunner.StepUntil(delegate
		{
			// m_talentViews is not public, so it is read by reflection on every poll. A view
			// counts only if it holds the very same talent object as the dart and its gesture
			// widget is active in the hierarchy. If more than one view matches, the last one wins.
			foreach (TappableTalentView view in (NSArray<TappableTalentView>)typeof(OverlaySelectedUnit).GetField("m_talentViews", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(card))
			{
				if (view.getTalent() == dart && view.m_gestureView.unityWidget.gameObject.activeInHierarchy)
				{
					slot = view;
				}
			}
			return slot != null;
		}, 60, "the fire dart on a talent slot");

		// the press held past the recogniser's press duration
		UICamera.currentTouch = new UICamera.MouseOrTouch();
		// UICamera.currentTouch is set before the press and cleared after the release, and twenty
		// frames pass between OnPress true and OnPress false.
		GameObject pressed = slot.m_gestureView.unityWidget.gameObject;
		pressed.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		GameRunner.Step(20);
		pressed.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		UICamera.currentTouch = null;
		GameRunner.StepUntilShowing(OverlayComponentType.eOverlayTalent);
		Transform talentCard = OverlayManager.it().getComponent(OverlayComponentType.eOverlayTalent).view.unityPanel.transform;
		// The card is checked by its name label and by its text line, which here gives only the
		// talent's type.
		Assert.Equal("Fire Dart", GameRunner.FindIn(talentCard, "m_abilityName").GetComponent<UILabel>().text);
		Assert.Equal("Talent of type projectile_magic.", GameRunner.FindIn(talentCard, "m_abilityTextView").GetComponent<UILabel>().text);

		// The card's button puts the card away, and the wait is on the talent overlay's state
		// becoming hidden.
		talentCard.FindChild("view/button").gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		GameRunner.StepUntil(delegate { return OverlayManager.it().getComponent(OverlayComponentType.eOverlayTalent).state == OverlayComponentState.eOverlayComponentHidden; }, 100, "the talent's card closed");
	}

}
