using System;
using UnityEngine;
using Xunit;
using static MapRunner;

public class StoreTests
{
	// The store from the opening screen's additional content button: the packs of ExpansionPacks by type, each with its
	// state; consumables are left out outside an adventure. Restoring finds nothing: the billing stand-in has no store.
	[Fact]
	public void StoreListsThePacksAndRestoreFindsNothing()
	{
		GameRunner.BootToOpeningScreen();
		GameRunner.StepUntil(delegate { return GameObject.Find("additionalContentButton") != null; }, 600, "the opening menu");
		GameRunner.Tap("additionalContentButton");
		OverlayIAP iap = (OverlayIAP)OverlayManager.it().getComponent(OverlayComponentType.eOverlayIAP);
		GameRunner.StepUntil(delegate { return iap.state == OverlayComponentState.eOverlayComponentShowing; }, 100, "the store");
		// the packs are listed after the store shows, so this waits for a non-empty product list
		GameRunner.StepUntil(delegate { return Store.defaultStore().productArray().count() > 0; }, 100, "the store's packs");
		// one more step so that the table's cells are built before they are counted
		GameRunner.Step(1);

		// four sections holding 7 + 2 + 5 + 3 = 17 rows, the same as the cell count below
		Assert.Equal(4, iap.numberOfSectionsInTableView(null));
		Assert.Equal(7, iap.tableViewnumberOfRowsInSection(null, 0));
		Assert.Equal(2, iap.tableViewnumberOfRowsInSection(null, 1));
		Assert.Equal(5, iap.tableViewnumberOfRowsInSection(null, 2));
		Assert.Equal(3, iap.tableViewnumberOfRowsInSection(null, 3));
		Assert.Equal(17, GameObject.FindObjectsOfType<UITableCellAttachment>().Length);
		// Find returns the first status label it meets, and that label must read "Purchased"
		Assert.Equal("Purchased", GameObject.Find("m_status").GetComponent<UILabel>().text);

		GameRunner.Tap("m_restoreButton");
		GameRunner.Step(2);
		Assert.Equal("The purchase was cancelled.", AlertText());
		// the spinner is hidden again, with an alpha of 0, once the alert answers
		Assert.Equal(0f, GameObject.Find("m_waitSpinner").GetComponent<UIPanel>().alpha);

		iap.view.unityPanel.transform.FindChild("view/m_backButton").gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		GameRunner.StepUntil(delegate { return iap.state == OverlayComponentState.eOverlayComponentHidden; }, 100, "the store closed");
		Assert.IsType<OpeningScreenController>(GameControl.it().getCurrentGameViewController());
	}

	// Gold bought on the map: the billing stand-in answers unpaid, so nothing is granted; once the test's own call has
	// paid for the pack, the purchase grants what Store.provideContent gives for it and the game is saved.
	[Fact]
	public void GoldIsGrantedOnlyForAPaidPurchase()
	{
		BootToMap();
		Wallet wallet = Adventure.it().getParty().getWallet();
		int gold = wallet.getGold();
		// kept in step with the first entry of the gold amounts
		int packGold = 4000; // GlobalMembersStore.s_goldAmounts[0], the first gold pack

		BuyFirstGoldPack();
		// the unpaid attempt must grant nothing and must raise the billing alert
		Assert.Equal(gold, wallet.getGold());
		Assert.Equal("Billing is not available.", AlertText());

		// the pack is marked as paid before the second purchase; the grant depends on this order
		Soomla.Store.SoomlaStore.TestPayFor("uk.co.evmemex.wq.goldpacka");
		BuyFirstGoldPack();
		Assert.Equal(gold + packGold, wallet.getGold());
		Assert.Equal("You have received " + packGold + " gold", AlertText());
		// loading slot -1 reads back the save the purchase wrote; the gold is nested under party /
		// m_wallet / m_gold
		NSMutableDictionary saved = SaveGameManager.it().loadGame(-1);
		Assert.Equal(gold + packGold, saved.objectForKey("party").objectForKey("m_wallet").objectForKey("m_gold").intValue());
	}

	// Reaching a settlement on the map counts towards visiting every settlement of its region (37 is one of the two in
	// region 1); the count is saved with the game and comes back when the game is loaded.
	[Fact]
	public void AchievementProgressFromPlayIsSavedAndLoaded()
	{
		BootToMap();
		TapMapLocation(37);
		GameRunner.Tap("settlementTravelButton");
		MapStatus mapStatus = Adventure.it().getMapStatus();
		GameRunner.StepUntil(delegate { return mapStatus.getCurrentLocationID() == 37; }, 600, "the party at the village");
		// the steps give the arrival time to be saved before it is loaded
		GameRunner.Step(5);

		NSMutableDictionary saved = SaveGameManager.it().loadGame(-1);
		// closing clears the progress (checked as 0), so the values seen after loading can only
		// come from the save
		AchievementManager.it().closeGame();
		Assert.Equal(0, SavedAchievements().Count);
		AchievementManager.it().loadGame(saved);

		NSMutableDictionary progress = SavedAchievements();
		// one of the region's two settlements visited: 1 / 2 = 50 percent
		Assert.Equal(50.0f, progress.objectForKey("WQ_VISIT_EVERY_STIRLAND_SETTLEMENT").floatValue());
		NSMutableDictionary resaved = new NSMutableDictionary();
		AchievementManager.it().saveGame(resaved);
		Assert.True(resaved.objectForKey("settlements_visited").objectForKey("37").boolValue());
		Assert.False(resaved.objectForKey("settlements_visited").objectForKey("40").boolValue());
	}

	// A redeem code typed on the gold screen goes to the Parse stand-in, which fails as with no network: the code's
	// failure message shows and nothing is granted.
	[Fact]
	public void RedeemCodeFailsWithoutNetwork()
	{
		BootToMap();
		Wallet wallet = Adventure.it().getParty().getWallet();
		int gold = wallet.getGold();
		OverlayBuyGold buyGold = OpenGoldScreen();

		Transform screen = buyGold.view.unityPanel.transform;
		// the code is typed with spaces around it
		screen.FindChild("view/view/m_redeemCodeField").GetComponent<UIInput>().value = " GOLD-1234 ";
		screen.FindChild("view/view/m_redeemButton").gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		// the screen hides once the redeem has been answered
		GameRunner.StepUntil(delegate { return buyGold.state == OverlayComponentState.eOverlayComponentHidden; }, 100, "the redeem answered");

		Assert.Equal("Failed\nInvalid code?", AlertText());
		Assert.Equal(gold, wallet.getGold());
	}

	// The achievements' progress as AchievementManager writes it into a saved game.
	private static NSMutableDictionary SavedAchievements()
	{
		NSMutableDictionary save = new NSMutableDictionary();
		AchievementManager.it().saveGame(save);
		return (NSMutableDictionary)save.objectForKey("achievements");
	}

	private static bool IsUserActive()
	{
		// the map's state stack is private and read by reflection; an empty stack counts as not
		// active
		System.Reflection.FieldInfo field = typeof(MapScreen).GetField("m_stateStack", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		StateStack<IMetaGameState> stack = (StateStack<IMetaGameState>)field.GetValue(MapScreen.it());
		return stack.getSize() > 0 && stack.getState() is MetaGameStateUserActive;
	}

	// The gold screen from the map header's gold button, once the store has listed its packs.
	private static OverlayBuyGold OpenGoldScreen()
	{
		OverlayBuyGold buyGold = (OverlayBuyGold)OverlayManager.it().getComponent(OverlayComponentType.eOverlayBuyGold);
		GameRunner.Tap("m_goldButton");
		GameRunner.StepUntil(delegate { return buyGold.state == OverlayComponentState.eOverlayComponentShowing; }, 100, "the buy gold screen");
		// waits both for the overlay and for the store to list its packs
		GameRunner.StepUntil(delegate { return Store.defaultStore().productArray().count() > 0; }, 100, "the store's packs");
		return buyGold;
	}

	// The first gold pack bought on the gold screen.
	private static void BuyFirstGoldPack()
	{
		OverlayBuyGold buyGold = OpenGoldScreen();
		GameRunner.Tap("m_button1");
		GameRunner.StepUntil(delegate { return buyGold.state == OverlayComponentState.eOverlayComponentHidden; }, 100, "the purchase answered");
	}

	// The alert's message; then its OK button is tapped.
	private static string AlertText()
	{
		OverlayUIAlertView alert = (OverlayUIAlertView)OverlayManager.it().getComponent(OverlayComponentType.eOverlayUIAlertView);
		Assert.True(alert.isDisplaying());
		ELROREL.UILabel label = (ELROREL.UILabel)typeof(OverlayMessageBox).GetField("m_mainTextLabel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(alert);
		string text = label.text;
		// the alert is dismissed here, so the next check starts with no alert showing; it must be
		// showing before and hidden after
		alert.getButton(eMessageBoxButtonIndex.eMessageBoxButtonIndexCenter).unityButton.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		GameRunner.Step(1);
		Assert.False(alert.isDisplaying());
		return text;
	}

	// A new game as the opening screen makes it, then the map as the code opens it after the opening intro.
	private static void BootToMap()
	{
		GameRunner.BootToOpeningScreen();
		// the opening screen must be loaded before the new adventure is made
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController().isLoaded; }, 300, "the opening screen loaded");
		GameRunner.NewAdventure("Store Party");
		GameViewOptions options = GameViewOptions.optionsWithName("Meta Game Controller");
		// the game view is swapped directly with no delay, skipping the intro
		GameControl.it().swapGameView(new GameViewInit("MetaGameController", "StandardLoadingController", options), 0.0f);
		GameRunner.StepUntil(delegate { return MapScreen.isActive() && GameControl.it().getCurrentGameViewController().isLoaded; }, 600, "the map");
		// waits until the map's top state is the one that takes the player's input, so that taps
		// reach it
		GameRunner.StepUntil(delegate { return IsUserActive(); }, 600, "the map waiting for the player");
		GameRunner.Step(10);
	}
}
