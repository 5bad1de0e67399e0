using System;
using UnityEngine;
using Xunit;
using static MapRunner;

// The settlement: arriving from the map, the square and its places (market, training grounds, shrine, teleporter, ...).
public class SettlementTests
{
	// the shrine's dice from this seed: two trials, a blessing and a page without one
	const int Seed = 4;

	[Fact]
	public void ArrivingShowsTheSquareAndGoingAdventuringLeavesToTheMap()
	{
		// every test boots afresh, so gold, XP and stash are set inside each test and nothing
		// carries over from another
		BootToSettlement("Settlement Party");
		// the square, once the quest the village gives on arrival has been shown
		GameRunner.StepUntil(delegate { return TopSettlementState() == "home"; }, 300, "the square");
		// the settlement's name is found through the adventuring button's parent, so it must stay
		// in the same panel as that button
		Assert.Equal("Millbrook", GameObject.Find("m_GoAdventuringButton").transform.parent.FindChild("m_settlementName").GetComponent<global::UILabel>().text);
		// arriving records the settlement as the last one visited; 37 is also the location the map
		// reports once the party has left
		Assert.Equal(37, Adventure.it().getMapStatus().getLastSettlementVisited());
		// the places for all (market, guild) and those of the selected warrior (alehouse, training grounds, teleporter)
		Assert.Equal(new string[] { "Market", "Adventurers' guild", "Alehouse", "Training grounds", "Teleporter" }, PlaceButtons());

		// leaving, the party walks on from the blue quest offered at the gate: declined, nothing put up (the stake an
		// earlier quest left is not taken for an answer)
		Party party = Adventure.it().getParty();
		// gold is set before the quest is answered, so the later check of 100 shows that no gold
		// was put up
		party.getWallet().setGold(100);
		// a gold choice of 40 is left on the event blackboard; since the party still has all 100
		// afterwards, that leftover was not taken as a stake
		GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_eventGlobals).setObjectforKey(40, "player_select_gold");
		GameRunner.Tap("m_GoAdventuringButton");
		StepUntilTheMapAnsweringTheBlueQuestOffer("the map again");
		Assert.False(SettlementScreen.it().isInSettlement());
		Assert.Equal(37, Adventure.it().getMapStatus().getCurrentLocationID());
		// a declined offer is recorded as out of time, not as accepted
		Assert.Equal(BlueQuestState.eBlueQuestOutOfTime, Adventure.it().getMapStatus().getBlueQuestStatus().getBlueQuestState());
		Assert.Equal(100, party.getGold());
	}

	[Fact]
	public void BuyingAtTheMarketPutsTheItemInTheStashAndSellingPutsItUpForBuyBack()
	{
		BootToSettlement("Settlement Party");
		EnterPlace(WQSettlementLocation.eWQSettlementLocationMarket);
		Party party = Adventure.it().getParty();
		party.getWallet().setGold(200);
		// expected amounts are relative to this value: 200 - 60 = 140 after buying, 140 + 30 = 170
		// after selling, 170 - 30 = 140 after buying back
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
		// selling pays half the 60 price, so the wallet is 30 below the start
		Assert.Equal(gold - 30, party.getGold());
		Assert.Equal(stashItems, party.getStash().getUsedSlots());

		// buy it back for what it was sold for
		TapShopTab(ShopMode.eShopModeBuyBack);
		TapShopRow(3);
		GameRunner.Tap("m_actionButton");
		// buying back charges the 30 it was sold for, so the wallet ends 60 below the start, as
		// after the first purchase
		Assert.Equal(gold - 60, party.getGold());
		Assert.Equal(stashItems + 1, party.getStash().getUsedSlots());
	}

	// the wallet can't afford it: the shop buys nothing (and, with purchases off on this platform, offers no gold to buy)
	[Fact]
	public void BuyingWithoutEnoughGoldBuysNothing()
	{
		BootToSettlement("Settlement Party");
		EnterPlace(WQSettlementLocation.eWQSettlementLocationMarket);
		Party party = Adventure.it().getParty();
		party.getWallet().setGold(100);
		int stashItems = party.getStash().getUsedSlots();

		// the lantern costs 300
		TapShopRow(445);
		GameRunner.Tap("m_actionButton");
		// the steps give a refusal, or a gold screen, time to appear before the checks
		GameRunner.Step(30);

		Assert.False(OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayBuyGold));
		Assert.Equal(100, party.getGold());
		Assert.Equal(stashItems, party.getStash().getUsedSlots());
	}

	[Fact]
	public void TrainingAWarriorWithEnoughXPAndGoldRaisesItsLevel()
	{
		BootToSettlement("Settlement Party");
		Party party = Adventure.it().getParty();
		Unit warrior = party.getWarriorUnit(SettlementScreen.it().getSelectedWarrior());
		UnitMetadata meta = warrior.getMetadata();
		// 100 XP is enough for the first level; after training, the next level needs more
		meta.addXP(100);
		party.getWallet().setGold(200);
		int weaponSkill = warrior.getUnmodifiedProperty(eCharacterProperty.eWeaponSkill);
		int strength = warrior.getUnmodifiedProperty(eCharacterProperty.eStrength);
		int wounds = warrior.getUnmodifiedProperty(eCharacterProperty.eMaxWounds);
		Assert.Equal(WQWarriorType.eWQWarriorNorseMarauder, meta.getWarriorTypeID());
		// ability 1 is the starting one, so it can be checked for being replaced by 3 below
		Assert.True(meta.doesUnitHaveAbility(1));

		EnterPlace(WQSettlementLocation.eWQSettlementLocationTrainingGrounds);
		GameRunner.Tap("m_trainButton");
		GameRunner.Step(120);

		Assert.Equal(1, meta.getLevel());
		// training costs 150: 200 - 150 = 50
		Assert.Equal(50, party.getGold());
		Assert.Equal(weaponSkill + 1, warrior.getUnmodifiedProperty(eCharacterProperty.eWeaponSkill));
		Assert.Equal(strength + 1, warrior.getUnmodifiedProperty(eCharacterProperty.eStrength));
		Assert.Equal(wounds + 2, warrior.getUnmodifiedProperty(eCharacterProperty.eMaxWounds));
		// the trainer's new ability, and the starting one upgraded
		Assert.True(meta.doesUnitHaveAbility(2));
		// each ability has a matching talent; the upgrade swaps talent 2101 for 2102 and adds 2100
		// for the new ability
		Assert.True(warrior.getTalentWithID(2100) != null);
		Assert.True(meta.doesUnitHaveAbility(3));
		Assert.False(meta.doesUnitHaveAbility(1));
		Assert.True(warrior.getTalentWithID(2102) != null);
		Assert.True(warrior.getTalentWithID(2101) == null);

		// the next level needs more XP: training again does nothing
		GameRunner.Tap("m_trainButton");
		Assert.Equal(1, meta.getLevel());
		Assert.Equal(50, party.getGold());
	}

	[Fact]
	public void TheShrineBlessesAWarriorOnceForItsOffering()
	{
		// the shrine is in the axeman's column: pick him on the square's warrior slide
		BootToSettlement("Settlement Party");
		Party party = Adventure.it().getParty();
		// the slide's order is the full party array's order, so the index there is the slide
		// position
		TapWarrior(party.getFullPartyArray().IndexOf((int)WQWarriorType.eWQWarriorDwarfTrollslayer));
		Assert.Equal(WQWarriorType.eWQWarriorDwarfTrollslayer, SettlementScreen.it().getSelectedWarrior());
		UnitMetadata meta = party.getWarriorUnit(WQWarriorType.eWQWarriorDwarfTrollslayer).getMetadata();
		party.getWallet().setGold(200);
		// 0 means no blessing yet; after the offering any nonzero value counts
		Assert.Equal(0, meta.hasReceivedBlessing());

		EnterPlace(WQSettlementLocation.eWQSettlementLocationTrollslayerShrine);
		// the seed is set after entering and just before the offering, so the shrine's rolls come
		// from Seed
		GameRunner.SeedTheDice(Seed);
		GameRunner.Tap("m_actionButton");
		// the offering costs 75: 200 - 75 = 125
		Assert.Equal(125, party.getGold());
		Assert.NotEqual(0, meta.hasReceivedBlessing());

		// the shrine's answer: its pages, and each blessing the dice give is a talent the axeman keeps
		int blessings = 0;
		// without this wait the loop below could end at once, before any event has started, with
		// nothing current and nothing queued
		GameRunner.StepUntil(delegate { return EventManager.it().getCurrentEvent() != null; }, 60, "the shrine's answer");
		GameRunner.StepUntil(delegate
		{
			IEvent current = EventManager.it().getCurrentEvent();
			// only blessing pages are counted, and only once their OK button exists
			if (current is EventApplyTalent && GameObject.Find("okButton") != null)
			{
				++blessings;
				GameRunner.Tap("okButton");
			}
			else if (current is EventTextLarge && GameObject.Find("m_button") != null && !((EventTextLarge)current).isActionCommitted())
			{
				GameRunner.Tap("m_button");
			}
			// done only when no event is current and none is waiting
			return current == null && !EventManager.it().hasEventsInQueue();
		}, 600, "the answer's end");
		Assert.Equal(1, blessings);
		// each blessing is kept as a long-term talent, one entry per blessing
		Assert.Equal(blessings, meta.getLongTermTalentsArray().count());
		foreach (NSMutableDictionary blessing in meta.getLongTermTalentsArray())
		{
			// the warrior's unit must also hold the talent that the stored entry names under
			// "talent_id"
			Assert.True(party.getWarriorUnit(WQWarriorType.eWQWarriorDwarfTrollslayer).getTalentWithID(blessing.objectForKey("talent_id").intValue()) != null);
		}

		// a second offering is refused and costs nothing
		GameRunner.Tap("m_actionButton");
		GameRunner.Step(5);
		// the refused second offering leaves the gold at 125
		Assert.Equal(125, party.getGold());
	}

	[Fact]
	public void ThePlacesOfTheSquareOpenAndTheBackButtonLeadsHome()
	{
		BootToSettlement("Settlement Party");
		foreach (WQSettlementLocation place in new WQSettlementLocation[] { WQSettlementLocation.eWQSettlementLocationAlehouse, WQSettlementLocation.eWQSettlementLocationAdventurersGuild })
		{
			EnterPlace(place);
			// both places open into the same "default_location" state
			Assert.Equal("default_location", TopSettlementState());
			GameRunner.Tap("m_backButton");
			GameRunner.StepUntil(delegate { return TopSettlementState() == "home"; }, 120, "the square again");
			// the extra steps let the square finish settling before the next place is entered
			GameRunner.Step(20);
		}
	}

	[Fact]
	public void TheTeleporterTakesThePartyToTheOtherRegionsSettlement()
	{
		BootToSettlement("Settlement Party");
		EnterPlace(WQSettlementLocation.eWQSettlementLocationTeleporter);
		GameRunner.Tap("m_teleportButton");
		StepUntilTheMapAnsweringTheBlueQuestOffer("the map");

		// 95 is where the teleporter lands: another region's settlement, not 37
		Assert.Equal(95, Adventure.it().getMapStatus().getCurrentLocationID());
		Assert.False(SettlementScreen.it().isInSettlement());
	}

	// the titles of the square's place buttons that are shown, column by column
	private static string[] PlaceButtons()
	{
		System.Collections.Generic.List<string> titles = new System.Collections.Generic.List<string>();
		foreach (string column in new string[] { "m_generalLocationsView", "m_warriorLocationsView" })
		{
			foreach (UIButtonAttachment button in GameObject.Find(column).GetComponentsInChildren<UIButtonAttachment>())
			{
				if (button.gameObject.activeInHierarchy)
				{
					titles.Add(button.normalText);
				}
			}
		}
		return titles.ToArray();
	}

	// A tap on the first row of the shop's list that shows the item.
	private static void TapShopRow(int itemID)
	{
		// rows are matched by the item they show, not by position, and inactive rows are skipped;
		// if no row matches, the test fails
		foreach (UITableCellAttachment cell in GameObject.FindObjectsOfType<UITableCellAttachment>())
		{
			WQShopCell shopCell = cell.cell as WQShopCell;
			if (shopCell != null && cell.gameObject.activeInHierarchy && ShopCellItem(shopCell) == itemID)
			{
				cell.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				// one step lets the selection register before the action button is tapped
				GameRunner.Step(1);
				return;
			}
		}
		Assert.Fail("No row for item " + itemID);
	}

	// the item a row shows, by the name on it
	private static int ShopCellItem(WQShopCell cell)
	{
		// the name label is private, so it is read by reflection; renaming the field makes this
		// throw
		System.Reflection.FieldInfo field = typeof(WQShopCell).GetField("m_itemName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		string name = ((ELROREL.UILabel)field.GetValue(cell)).text;
		// only these three IDs can be recognised; any other row gives -1, which no test passes; if
		// two items share a display name, the first in this list wins
		foreach (int itemID in new int[] { 3, 49, 445 })
		{
			if (ItemManager.it().getTemplate(itemID).getDisplayName() == name)
			{
				return itemID;
			}
		}
		return -1;
	}

	private static void TapShopTab(ShopMode mode)
	{
		foreach (UIButton candidate in GameObject.FindObjectsOfType<UIButton>())
		{
			// a tab is a button whose callback is onShopModePressed: and whose tag holds the
			// mode's number
			if (candidate.gameObject.activeInHierarchy && candidate.GetComponent<NGUIButtonCallback>() != null && candidate.GetComponent<NGUIButtonCallback>().onPressedCallback == "onShopModePressed:" && candidate.gameObject.tag == ((int)mode).ToString())
			{
				candidate.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				// two steps let the list refill for the new mode
				GameRunner.Step(2);
				return;
			}
		}
		Assert.Fail("No tab " + mode);
	}
}
