using System;
using UnityEngine;
using Xunit;

// The settlement: arriving from the map, the square, the market, the training grounds and the shrine.
public class SettlementTests
{
	[Fact]
	public void ArrivingShowsTheSquareAndGoingAdventuringLeavesToTheMap()
	{
		BootToSettlement();
		GameRunner.Tap("m_GoAdventuringButton");
		GameRunner.StepUntil(delegate { return TopState() == "user_active"; }, 600, "the map again");
	}

	[Fact]
	public void BuyingAtTheMarketPutsTheItemInTheStashAndSellingPutsItUpForBuyBack()
	{
		BootToSettlement();
		EnterPlace(WQSettlementLocation.eWQSettlementLocationMarket);
		Party party = Adventure.it().getParty();
		party.getWallet().setGold(200);
		int gold = party.getGold();
		int stashItems = party.getStash().getUsedSlots();

		// buy the hammer (60 gold)
		TapShopRow(3);
		GameRunner.Tap("m_actionButton");
		Assert.Equal(gold - 60, party.getGold());
		Assert.Equal(stashItems + 1, party.getStash().getUsedSlots());

		// sell it back (30 gold): it leaves the stash and waits to be bought back
		TapShopTab(ShopMode.eShopModeSell);
		TapShopRow(3);
		GameRunner.Tap("m_actionButton");
		Assert.Equal(gold - 30, party.getGold());
		Assert.Equal(stashItems, party.getStash().getUsedSlots());

		// buy it back for what it was sold for
		TapShopTab(ShopMode.eShopModeBuyBack);
		TapShopRow(3);
		GameRunner.Tap("m_actionButton");
		Assert.Equal(gold - 60, party.getGold());
		Assert.Equal(stashItems + 1, party.getStash().getUsedSlots());
	}

	[Fact]
	public void BuyingWithoutEnoughGoldBuysNothingAndOffersGold()
	{
		BootToSettlement();
		// purchases are on (the game's own switch for the gold store)
		PlayerPrefs.SetInt("ConsEn", 8444);
		EnterPlace(WQSettlementLocation.eWQSettlementLocationMarket);
		Party party = Adventure.it().getParty();
		party.getWallet().setGold(100);
		int stashItems = party.getStash().getUsedSlots();

		// the lantern costs 300
		TapShopRow(445);
		object shop = GameObject.Find("m_actionButton").GetComponent<UIButtonAttachment>().messageTarget;
		foreach (System.Reflection.FieldInfo f in typeof(WQShopController).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)) { Console.WriteLine("DBG " + f.Name + "=" + f.GetValue(shop)); }
		Console.WriteLine("DBG consen=" + PlayerPrefs.GetInt("ConsEn", 0) + " action=" + GameObject.Find("m_actionButton"));
		GameRunner.Tap("m_actionButton");
		OverlayComponent buyGold = OverlayManager.it().getComponent(OverlayComponentType.eOverlayBuyGold);
		GameRunner.StepUntil(delegate { return buyGold.state == OverlayComponentState.eOverlayComponentShowing; }, 100, "the buy gold screen");

		Assert.Equal(100, party.getGold());
		Assert.Equal(stashItems, party.getStash().getUsedSlots());
	}

	// A tap on the square's button for the place (a button's tag is the place).
	private static void EnterPlace(WQSettlementLocation place)
	{
		GameObject button = null;
		foreach (UIButton candidate in GameObject.FindObjectsOfType<UIButton>())
		{
			if (candidate.name == "m_buttons" && candidate.gameObject.activeInHierarchy && candidate.gameObject.tag == ((int)place).ToString())
			{
				button = candidate.gameObject;
			}
		}
		Assert.True(button != null, "No button for " + place);
		button.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		GameRunner.StepUntil(delegate { return TopSettlementState() != "home"; }, 120, "the place");
		GameRunner.Step(20);
	}

	// A tap on the first row of the shop's list that shows the item.
	private static void TapShopRow(int itemID)
	{
		foreach (UITableCellAttachment cell in GameObject.FindObjectsOfType<UITableCellAttachment>())
		{
			WQShopCell shopCell = cell.cell as WQShopCell;
			if (shopCell != null && cell.gameObject.activeInHierarchy && ShopCellItem(shopCell) == itemID)
			{
				cell.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				GameRunner.Step(1);
				return;
			}
		}
		Assert.Fail("No row for item " + itemID);
	}

	// the item a row shows, by the name on it
	private static int ShopCellItem(WQShopCell cell)
	{
		System.Reflection.FieldInfo field = typeof(WQShopCell).GetField("m_itemName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		string name = ((ELROREL.UILabel)field.GetValue(cell)).text;
		foreach (int itemID in new int[] { 3, 49, 445 })
		{
			if (ItemManager.it().getTemplate(itemID).getDisplayName() == name)
			{
				return itemID;
			}
		}
		return -1;
	}

	// the name of the settlement state on top of SettlementScreen's stack
	private static string TopSettlementState()
	{
		System.Reflection.FieldInfo field = typeof(SettlementScreen).GetField("m_stateStack", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		StateStack<ISettlementState> stack = (StateStack<ISettlementState>)field.GetValue(SettlementScreen.it());
		return stack.getSize() > 0 ? stack.getState().getNameISettlementState() : null;
	}

	private static void TapShopTab(ShopMode mode)
	{
		foreach (UIButton candidate in GameObject.FindObjectsOfType<UIButton>())
		{
			if (candidate.gameObject.activeInHierarchy && candidate.GetComponent<NGUIButtonCallback>() != null && candidate.GetComponent<NGUIButtonCallback>().onPressedCallback == "onShopModePressed:" && candidate.gameObject.tag == ((int)mode).ToString())
			{
				candidate.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				GameRunner.Step(2);
				return;
			}
		}
		Assert.Fail("No tab " + mode);
	}

	// A new game as the opening screen makes it, the map as the code opens it, then the party travels to the
	// village (37) and arrives: the map hands the party to the settlement.
	private static void BootToSettlement()
	{
		GameRunner.BootToOpeningScreen();
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController().isLoaded; }, 300, "the opening screen loaded");
		SaveGameManager.it().setActiveSlot(0);
		NSMutableDictionary dictionary = new NSMutableDictionary();
		dictionary.setObjectforKey("Settlement Party", "name");
		dictionary.setObjectforKey(NSNumber.numberWithInt((int)eDifficulty.eDifficultyCasual), "difficulty");
		AchievementManager.it().createNewGame(dictionary);
		Adventure.initialise();
		Adventure.it().createNewGame(dictionary, false);
		Adventure.it().initialiseDependencies();
		GameViewOptions options = GameViewOptions.optionsWithName("Meta Game Controller");
		GameControl.it().swapGameView(new GameViewInit("MetaGameController", "StandardLoadingController", options), 0.0f);
		GameRunner.StepUntil(delegate { return MapScreen.isActive(); }, 300, "the map");
		GameRunner.StepUntil(delegate { return TopState() == "user_active"; }, 600, "the map waiting for the player");
		GameRunner.Step(10);

		TapMapLocation(37);
		GameRunner.Tap("settlementTravelButton");
		GameRunner.StepUntil(delegate { return SettlementScreen.it().isInSettlement(); }, 900, "the settlement's square");
		GameRunner.Step(10);
	}

	// the name of the map state on top of MapScreen's stack
	private static string TopState()
	{
		System.Reflection.FieldInfo field = typeof(MapScreen).GetField("m_stateStack", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		StateStack<IMetaGameState> stack = (StateStack<IMetaGameState>)field.GetValue(MapScreen.it());
		return stack.getSize() > 0 ? stack.getState().getNameIMetaGameState() : null;
	}

	// A tap on the map where the location is drawn, as NGUI hands it on.
	private static void TapMapLocation(int locationID)
	{
		float x = 0, y = 0;
		MapLocationData.it().getMapLocation(locationID).getPosition(ref x, ref y);
		Vector3 viewport = ELROREL.Camera.getActiveCamera().unityCamera.WorldToViewportPoint(new Vector3(x, y, 0));
		UICamera.MouseOrTouch touch = new UICamera.MouseOrTouch();
		touch.pos = new Vector2(viewport.x * DeviceSettings.it().getTouchWidth(), viewport.y * Screen.height);
		UICamera.currentTouch = touch;
		GameRunner.Tap("MapFocus");
		UICamera.currentTouch = null;
		GameRunner.Step(5);
	}
}
