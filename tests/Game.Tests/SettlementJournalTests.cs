using UnityEngine;
using Xunit;
using static MapRunner;

// The journal pages the settlement's places and a fight unlock, and the settlement's random events.
public class SettlementJournalTests
{
	// the dice from this seed, as the party comes back from the training grounds: an event runs, the found purse
	const int Seed = 6;

	// Entering the market and the training grounds adds their pages: the notification names each, and the journal,
	// opened from the header in the training grounds, shows that place's page and lists both under the settlements.
	[Fact]
	public void EnteringTheMarketAndTheTrainingGroundsAddsTheirJournalPages()
	{
		BootToSettlement("Journal Party");
		EnterPlace(WQSettlementLocation.eWQSettlementLocationMarket);
		StepUntilTheNotificationNames("Market");
		// The back tap waits until the notification has gone.
		GameRunner.StepUntil(delegate { return !OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayJournalNotification); }, 300, "the notification gone");
		GameRunner.Tap("m_backButton");
		GameRunner.StepUntil(delegate { return TopSettlementState() == "home"; }, 120, "the square again");
		// A few frames in the square before entering the next place.
		GameRunner.Step(20);
		EnterPlace(WQSettlementLocation.eWQSettlementLocationTrainingGrounds);
		StepUntilTheNotificationNames("Training grounds");

		GameRunner.Tap("m_journalButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayJournal); }, 100, "the journal");
		Assert.Equal("Training grounds", GameObject.Find("m_titleLabel").GetComponent<UILabel>().text);
		Assert.Equal("A warrior with enough experience and gold trains here to reach his next level and learn new skills.", GameObject.Find("m_mechanicDescriptionLabel").GetComponent<UILabel>().text);
		Assert.Equal(new string[] { "The Map", "Settlements", "Market", "Training grounds" }, ListedEntries());
		// Two pages collected of 14, though four rows are listed.
		Assert.Equal("2 / 14 collected", GameObject.Find("m_completionLabel").GetComponent<UILabel>().text);
	}

	// A warrior struck down in a fight (one wound left, the orcs' chief beside him through the enemy turns) unlocks the page
	// on being knocked down.
	[Fact]
	public void AWarriorKnockedDownInAFightUnlocksItsPage()
	{
		DungeonRunner.EnterDungeon();
		DungeonRunner.StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		Unit warrior = Dungeon.it().getPlayerUnitGroup().getUnit(0);
		// Leaves him one wound, so one blow knocks him down. Wounds must be at least 1 here, or
		// the uint cast wraps to a huge amount.
		CombatManager.it().applyDamage(null, warrior, (uint)(warrior.getWounds() - 1));
		DungeonRunner.SpawnMonsterNextTo(warrior, 11, 0);
		// The page is hidden before the fight, so the fight is what unlocks it.
		Assert.True(Journal.it().getJournalEntryWithPageID(15).getHidden());

		// the chief strikes at him each enemy turn until a blow lands
		for (int turn = 0; turn < 20 && warrior.isAlive(); ++turn)
		{
			// End turn is tapped only once the dungeon and the choreographer are idle.
			GameRunner.StepUntil(delegate { return GameObject.Find("m_endTurnButton") != null && Dungeon.it().isIdle() && Choreographer.it().isIdle(); }, 100, "the end turn button");
			GameRunner.Tap("m_endTurnButton");
			DungeonRunner.StepUntilState(DungeonStateEnemyTurn.getNameStatic(), 100);
			// The enemy turn ends with his fall or with the player's turn again.
			DungeonRunner.StepPlayingAnimationEvents(delegate { return !warrior.isAlive() || Dungeon.it().getState() is DungeonStatePlayerTurn; }, 600, "the enemy turn's end");
		}
		Assert.False(warrior.isAlive());
		JournalEntry page = Journal.it().getJournalEntryWithPageID(15);
		Assert.False(page.getHidden());
		// Unlocking a page also shows its parent.
		Assert.False(page.getParent().getHidden());
		Assert.Equal("Knocked Down", page.getName());
	}

	// Coming back from the training grounds runs one of the settlement's events (the dice fixed): the found purse given
	// back to its owner pays 25 gold.
	[Fact]
	public void ComingBackFromAPlaceRunsASettlementEventWhoseChoicePays()
	{
		BootToSettlement("Event Party");
		EnterPlace(WQSettlementLocation.eWQSettlementLocationTrainingGrounds);
		int gold = Adventure.it().getParty().getGold();
		// Seeded right before the back tap, so the dice the return rolls come from Seed.
		GameRunner.SeedTheDice(Seed);
		GameRunner.Tap("m_backButton");
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewStandardTextDecision; }, 120, "the settlement's event");
		EventViewStandardTextDecision decision = (EventViewStandardTextDecision)GameRunner.ShownEventView();
		Assert.Equal("A Lost Purse", decision.m_header.text);
		// The event names the warrior selected in the settlement.
		string warrior = Adventure.it().getParty().getWarriorUnit(SettlementScreen.it().getSelectedWarrior()).getName();
		Assert.StartsWith(warrior + " finds a purse", decision.m_body.text);

		// The first of the two buttons: the purse given back.
		GameRunner.TapEventButton("m_buttonsTwo", 0);
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewTextLarge; }, 100, "the owner's thanks");
		GameRunner.Tap("m_button");
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewReceiveItem; }, 100, "the reward");
		GameRunner.Tap("m_okButton");
		GameRunner.StepUntil(delegate { return TopSettlementState() == "home" && GameRunner.CurrentEvent() == null; }, 120, "the square again");
		// 25 gold more than the party held in the training grounds.
		Assert.Equal(gold + 25, Adventure.it().getParty().getGold());
	}

	private static void StepUntilTheNotificationNames(string name)
	{
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayJournalNotification); }, 100, "the journal notification");
		Assert.Equal(name, GameObject.Find("m_journalEntryNameLabel").GetComponent<UILabel>().text);
	}

	// the names on the journal's contents rows, top to bottom
	private static string[] ListedEntries()
	{
		// Only labels named m_nameLabel, in hierarchy order. Inactive rows are left out.
		System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
		foreach (UILabel label in GameObject.Find("m_tableView").GetComponentsInChildren<UILabel>())
		{
			if (label.name == "m_nameLabel")
			{
				names.Add(label.text);
			}
		}
		return names.ToArray();
	}
}
