/*
 * Drives a fresh game from the opening screen through events, the journal, saves, road travel and
 * the tutorial, as a player would: each test boots to the menu, then steps frames, taps named
 * objects and waits on conditions, each with a frame limit and a label for its failure. The state
 * checked lives in the game's singletons (Adventure, Dungeon, Journal, EventManager) and in
 * blackboard folders such as the event globals, where a decision leaves "selected_warrior". The
 * private helpers shorten recurring steps: reading the tutorial banner, restarting with the same
 * saves, tapping a button in a save slot, stepping the road to a page and counting stash items.
 */
using UnityEngine;
using Xunit;

// Events, the journal and the tutorial, reached as a new player reaches them: a new game from the opening screen.
public class EventsTests
{
	// a new game from the opening menu with no saves, with or without the tutorial
	private static void StartNewGame(bool tutorial)
	{
		GameRunner.BootToOpeningScreen();
		GameRunner.StartNewGameFromTheMenu(tutorial);
	}

	private static string BannerText()
	{
		// Looks through every label under the banner overlay's panel, inactive ones included
		// because of the true argument, and returns the text of the first one with the banner's
		// name; with no such label it returns null, which no expected banner text equals.
		foreach (UILabel label in OverlayManager.it().getComponent(OverlayComponentType.eOverlayTutorialBanner).view.unityPanel.GetComponentsInChildren<UILabel>(true))
		{
			if (label.name == "m_tutorialLandscapeBannerText")
			{
				return label.text;
			}
		}
		return null;
	}

	[Fact]
	public void OpeningIntroDecisionTakesTheChosenBranch()
	{
		// False skips the tutorial, so the game goes straight to the opening intro rather than to
		// the tutorial dungeon that the last test enters.
		StartNewGame(false);
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewTextLarge; }, 300, "the opening intro's first event");
		Assert.IsType<OpeningIntroController>(GameControl.it().getCurrentGameViewController());
		Assert.Equal("The Road Begins", ((EventViewTextLarge)GameRunner.ShownEventView()).m_head.text);

		GameRunner.Tap("m_button");
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewStandardTextDecision; }, 100, "the decision");
		EventViewStandardTextDecision decision = (EventViewStandardTextDecision)GameRunner.ShownEventView();
		Assert.Equal(2, decision.m_numButtons);
		Assert.Equal("A Fork in the Road", decision.m_header.text);

		// Index 1 of the two-button row is the forest branch; the river test below taps index 0 of
		// the same row.
		GameRunner.TapEventButton("m_buttonsTwo", 1);
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewTextLarge; }, 100, "the forest branch");
		Assert.Equal("Into the Forest", ((EventViewTextLarge)GameRunner.ShownEventView()).m_head.text);
		// Journal page 300 is hidden until this branch shows, as the journal test checks just
		// before the same tap.
		Assert.False(Journal.it().getJournalEntryWithPageID(300).getHidden());

		GameRunner.Tap("m_button");
		// The chain only counts as ended when nothing is queued and nothing is shown, since one
		// event can queue the next after it closes.
		GameRunner.StepUntil(delegate { return !EventManager.it().hasEventsInQueue() && GameRunner.CurrentEvent() == null; }, 100, "the end of the chain");
	}

	[Fact]
	public void RiverRoadPaysItsGoldAndTheFirstDungeonsWarriorDecisionNamesTheChosenWarriorAndItsOutroEndsIt()
	{
		StartNewGame(false);
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewTextLarge; }, 300, "the opening intro's first event");
		GameRunner.Tap("m_button");
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewStandardTextDecision; }, 100, "the decision");
		GameRunner.TapEventButton("m_buttonsTwo", 0);
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewTextLarge; }, 100, "the river branch");
		Assert.Equal("By the River", ((EventViewTextLarge)GameRunner.ShownEventView()).m_head.text);
		// The wallet is read before the purse, so the check of a 50 gold gain holds whatever gold
		// a new party starts with; with 100 to start, 150 is expected.
		int gold = Adventure.it().getParty().getWallet().getGold();
		GameRunner.Tap("m_button");
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewReceiveItem; }, 100, "the purse found");
		Assert.Equal("You have received 50 gold", GameObject.Find("m_goldAmountLabel").GetComponent<UILabel>().text);
		GameRunner.Tap("m_okButton");
		GameRunner.StepUntil(delegate { return GameRunner.CurrentEvent() == null && !EventManager.it().hasEventsInQueue() && GameObject.Find("m_continueButton") != null; }, 100, "the end of the intro's chain");
		Assert.Equal(gold + 50, Adventure.it().getParty().getWallet().getGold());
		Assert.Equal(4, Adventure.it().getParty().getDungeonPartyCount());

		GameRunner.Tap("m_continueButton");
		GameRunner.StepUntil(delegate { return Dungeon.isActive() && GameRunner.ShownEventView() is EventViewTextLarge; }, 300, "the first dungeon's intro text");
		GameRunner.Tap("m_button");
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewChooseWarrior; }, 100, "the warrior decision");
		Assert.Equal("Choose who leads", ((EventViewChooseWarrior)GameRunner.ShownEventView()).m_actionText.text);

		// The test makes no choice of its own: finishButton accepts whichever warrior the view has
		// picked, and the page is then checked against that pick.
		GameRunner.Tap("finishButton");
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewTextLarge; }, 100, "the leader's page");
		// The decision stores the chosen warrior's type as an int; cast back to WQWarriorType it
		// finds the unit whose name the page must start with.
		int selected = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_eventGlobals).objectForKey("selected_warrior").intValue();
		Unit leader = Adventure.it().getParty().getWarriorUnit((WQWarriorType)selected);
		Assert.True(leader != null, "no warrior selected");
		Assert.Equal(leader.getName() + " takes the torch and leads the way down.", ((EventViewTextLarge)GameRunner.ShownEventView()).m_body.text);
		GameRunner.Tap("m_button");
		DungeonRunner.StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 300);

		// the lair: its page, its monsters; the fight won, its loot is found, the fight marked complete, and the way out
		// leads back to the map, where the dungeon's outro (set by its intro) plays
		DungeonRoom lair = null;
		// Finds the lair by the first reveal event in each room's "multiple_reveal" array, id 588;
		// rooms without that array are skipped, and if several match, the last one wins.
		for (int r = 0; r < Dungeon.it().getRoomCount(); ++r)
		{
			NSArray events = (NSArray)Dungeon.it().getRoom(r).getDictionary().objectForKey("multiple_reveal");
			if (events != null && ((NSMutableDictionary)events.objectAtIndex(0)).objectForKey("id").intValue() == 588)
			{
				lair = Dungeon.it().getRoom(r);
			}
		}
		// Counted before the reveal, so the lair's monsters show as a group count above this
		// number.
		int groupsBefore = Dungeon.it().getUnitGroupCount();
		// The room is revealed directly rather than walked to, which starts its page and monster
		// spawn at once.
		Dungeon.it().revealRoom(lair);
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewTextLarge && ((EventViewTextLarge)GameRunner.ShownEventView()).m_head.text == "The Lair"; }, 100, "the lair's page");
		GameRunner.Tap("m_button");
		// Waits for more groups, an empty event queue and the player's turn together, so the fight
		// starts only after the spawn has finished playing.
		DungeonRunner.StepPlayingAnimationEvents(delegate { return Dungeon.it().getUnitGroupCount() > groupsBefore && !EventManager.it().hasEventsInQueue() && GameRunner.CurrentEvent() == null && Dungeon.it().getState().getNameDungeonState() == DungeonStatePlayerTurn.getNameStatic(); }, 300, "the lair's monsters");
		DungeonRunner.BeatTheMonsters(Dungeon.it().getPlayerUnitGroup().getUnit(0), groupsBefore);
		// Read again after the fight, so the 25 gold checked below comes from the lair's loot
		// alone.
		gold = Adventure.it().getParty().getWallet().getGold();
		DungeonRunner.StepPlayingAnimationEvents(delegate { return GameRunner.ShownEventView() is EventViewReceiveItem; }, 300, "the lair's loot");
		GameRunner.Tap("m_okButton");
		Assert.Equal(gold + 25, Adventure.it().getParty().getWallet().getGold());
		DungeonRunner.StepUntilState(DungeonStateDungeonFinished.getNameStatic(), 100);
		GameRunner.StepUntil(delegate { return GameObject.Find("m_victoriousContinueButton") != null; }, 120, "the victory screen");
		DungeonRunner.ContinuePastTheVictoryAndTheReport();
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is MetaGameController && GameRunner.ShownEventView() is EventViewTextLarge; }, 600, "the outro on the map");
		Assert.Equal("Back in the Light", ((EventViewTextLarge)GameRunner.ShownEventView()).m_head.text);
	}

	[Fact]
	public void JournalPageUnlockedByAnEventIsNotifiedAndComesBackWithTheSave()
	{
		StartNewGame(false);
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewTextLarge; }, 300, "the opening intro's first event");
		GameRunner.Tap("m_button");
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewStandardTextDecision; }, 100, "the decision");
		// Still hidden at the decision, so the later unlock is tied to the forest choice.
		Assert.True(Journal.it().getJournalEntryWithPageID(300).getHidden());
		GameRunner.TapEventButton("m_buttonsTwo", 1);
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewTextLarge; }, 100, "the forest branch");
		JournalEntry page = Journal.it().getJournalEntryWithPageID(300);
		Assert.False(page.getHidden());
		// Unlocked but unread; opening the page through the notification turns it read.
		Assert.False(page.getRead());
		GameRunner.Tap("m_button");
		GameRunner.StepUntil(delegate { return GameRunner.CurrentEvent() == null && !EventManager.it().hasEventsInQueue() && GameObject.Find("m_continueButton") != null; }, 100, "the end of the intro's chain");
		GameRunner.Tap("m_continueButton");
		// The wait also needs the journal overlay to exist, because the notification and the
		// journal page open on top of the dungeon.
		GameRunner.StepUntil(delegate { return Dungeon.isActive() && OverlayManager.it().getComponent(OverlayComponentType.eOverlayJournal) != null; }, 300, "the first dungeon");

		// the pending notification shows when the game next shows notifications; it names the page, and a tap opens it
		Journal.it().showUnlockNotification();
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayJournalNotification); }, 100, "the journal notification");
		Assert.Equal("The Forest Road", GameObject.Find("m_journalEntryNameLabel").GetComponent<UILabel>().text);
		GameRunner.Tap("notificationButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayJournal); }, 100, "the journal");
		Assert.Equal("The Forest Road", GameObject.Find("m_titleLabel").GetComponent<UILabel>().text);
		Assert.True(page.getRead());
		GameRunner.Tap("backButton");

		// saved in the dungeon (as its menu's save does), then the player quits and continues the slot
		SaveGameManager.it().saveGame();
		RestartKeepingTheSaves();
		GameRunner.Tap("playButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlaySelectSave); }, 100, "the save slots");
		// Slot 0 holds the only save, written just above.
		TapInSlot(0, "m_continueButton");
		GameRunner.StepUntil(delegate { return Adventure.isActive() && Adventure.it().getIsLoaded(); }, 100, "the adventure loaded");
		Assert.False(Journal.it().getJournalEntryWithPageID(300).getHidden());
		// The unlock list comes back with page 300 as well as the page's visibility, so both are
		// carried by the save.
		Assert.Contains(300, Journal.it().getUnlockArray().ToArray());
	}

	// the player quits and starts the game again: the same save folder
	private static void RestartKeepingTheSaves()
	{
		// The player loop is reset and the scenes started again in the same process, so the save
		// folder from the run before is still there; the wait needs GameControl to exist before
		// its view controller is read.
		PlayerLoop.Reset();
		Scenes.Start();
		GameRunner.StepUntil(delegate { return GameControl.isActive() && GameControl.it().getCurrentGameViewController() is OpeningScreenController; }, 600, "the opening screen");
		GameRunner.StepUntilTheMenuShows();
	}

	// a tap on the named button of the save slot's view (the summary frame's children are the slots in order)
	private static void TapInSlot(int slot, string name)
	{
		// The summary frame's children are the slot views in slot order, so the slot number is the
		// child index.
		Transform slotView = GameObject.Find("m_summaryFrame").transform.GetChild(slot);
		// Only active objects are searched (false), and the slot view itself is included; the
		// first object with the name gets OnClick, the message the game's buttons react to.
		foreach (Transform child in slotView.GetComponentsInChildren<Transform>(false))
		{
			if (child.name == name)
			{
				child.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				// One frame runs, so the click has started to take effect before the caller's next
				// wait.
				GameRunner.Step(1);
				return;
			}
		}
		Assert.Fail("No active " + name + " in slot " + slot);
	}

	// A new party comes out of its first dungeon (85) with travel bread in its stash and takes the three weeks' road to
	// the settlement that dungeon revealed (40). On the road (each week's dice as seed 56 rolls them) the bread goes stale
	// (gen_consume_perishables: the stash loses it, a page tells), then the road's random chains meet the party, one
	// of them picking a warrior (gen_warrior_random) whom its page names.
	[Fact]
	public void ALongRoadAwayFromADungeonSpoilsTheBreadAndPicksAWarriorForItsEvent()
	{
		GameRunner.BootToOpeningScreen();
		GameRunner.NewAdventure("Road Party");
		// Marks the dungeon transition as a success, the flag the escape test finds false, before
		// the map view is loaded, as it would be after a won dungeon.
		GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder).setObjectforKey(true, "is_success");
		GameControl.it().swapGameView(new GameViewInit("MetaGameController", "StandardLoadingController", GameViewOptions.optionsWithName("Meta Game Controller")), 0.0f);
		GameRunner.StepUntil(delegate { return MapScreen.isActive() && MapRunner.TopState() == "user_active"; }, 900, "the map waiting for the player");
		// A few frames after the map is ready, so the location taps below reach a settled screen.
		GameRunner.Step(10);
		Party party = Adventure.it().getParty();
		// Adds one item of template 2, the bread; CountInStash checks by that same template ID.
		party.getStash().addItem(new ItemInstance(2, -1));
		Assert.Equal(1, CountInStash(2));

		MapRunner.TapMapLocation(40);
		GameRunner.Tap("settlementTravelButton");
		// Other pages met on the way are tapped past by StepUntilPage, so the order of the road's
		// other events does not matter here.
		StepUntilPage("Gone Stale");
		Assert.Equal(0, CountInStash(2));
		Assert.False(party.doesPartyHavePerishables());

		StepUntilPage("A Hare on the Road");
		Unit picked = party.getWarriorUnit((WQWarriorType)GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_eventGlobals).objectForKey("selected_warrior").intValue());
		// The picked warrior must be one of the full party's warrior types, not only some valid
		// type.
		Assert.Contains((int)picked.getWarriorTypeID(), party.getFullPartyArray().ToArray());
		Assert.Equal(picked.getName() + " spots a hare in the ditch and has it in the pot by nightfall.", ((EventViewTextLarge)GameRunner.ShownEventView()).m_body.text);
		GameRunner.Tap("m_button");
		// The journey ends at location 40 with no event left showing.
		GameRunner.StepUntil(delegate { return Adventure.it().getMapStatus().getCurrentLocationID() == 40 && GameRunner.CurrentEvent() == null; }, 900, "the party at the settlement");
	}

	// steps the road on, continuing past other pages, until the page with that title shows; while the party walks,
	// the dice are set to seed 56 (each week's event rolls the same)
	private static void StepUntilPage(string title)
	{
		GameRunner.StepUntil(delegate
		{
			// While the party travels the dice are reseeded every time the condition is checked,
			// so each week's roll starts from seed 56 and picks the same events on every run.
			if (MapRunner.TopState() == "map_travel")
			{
				GameRunner.SeedTheDice(56);
			}
			EventViewTextLarge page = GameRunner.ShownEventView() as EventViewTextLarge;
			// Large-text pages with another title are closed and the wait goes on; views of other
			// kinds are not tapped, so they must close by themselves before the 900-frame limit.
			if (page != null && page.m_head.text != title)
			{
				GameRunner.Tap("m_button");
				return false;
			}
			return page != null;
		}, 900, "the page " + title);
	}

	private static int CountInStash(int itemID)
	{
		InventoryFixedSize stash = Adventure.it().getParty().getStash();
		int count = 0;
		// Counts slots, not amounts: each slot holding the template adds one, and empty slots,
		// which hold null, are skipped.
		for (int i = 0; i < stash.getTotalSlots(); ++i)
		{
			if (stash.getItemInSlot(i) != null && stash.getItemInSlot(i).getItemTemplateID() == itemID)
			{
				count++;
			}
		}
		return count;
	}

	[Fact]
	public void TutorialDungeonEndLeadsToTheOpeningIntro()
	{
		// True sends the new game into the tutorial dungeon first; the check on
		// "is_tutorial_dungeon" below confirms it.
		StartNewGame(true);
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is DungeonController && OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayTutorialBanner); }, 300, "the tutorial dungeon with its first banner");
		Assert.True(GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder).objectForKey("is_tutorial_dungeon").boolValue());
		Assert.Equal("Bolthor Gunnvarr", Adventure.it().getParty().getWarriorUnit(WQWarriorType.eWQWarriorFirst).getName());
		Assert.Equal("Tap your warrior to select him.", BannerText());

		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewTextLarge; }, 100, "the dungeon's intro text");
		Assert.Equal("Under the Hill", ((EventViewTextLarge)GameRunner.ShownEventView()).m_head.text);
		GameRunner.Tap("m_button");

		// the first banner goes when the warrior is selected (a tap on him in the dungeon), and its chained banner follows
		GameRunner.StepUntil(delegate { return Dungeon.it().getState() is DungeonStatePlayerTurn; }, 300, "the player's turn");
		Unit warrior = Adventure.it().getParty().getWarriorUnit(WQWarriorType.eWQWarriorFirst);
		// A tap at the warrior's world position selects him, which is what the first banner waits
		// for.
		Dungeon.it().tapWorldPos(warrior.getPosition());
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayTutorialBanner) && BannerText() == "Drag along the floor to move."; }, 100, "the next banner");

		// the dungeon's way out, as the end of the tutorial's fight requests it
		EventManager.it().requestEventChain(84);
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is OpeningIntroController && GameRunner.ShownEventView() is EventViewTextLarge; }, 600, "the opening intro and its first event");
		// Requesting chain 84 ends the dungeon altogether: the dungeon is no longer active once
		// the opening intro shows.
		Assert.False(Dungeon.isActive());
		Assert.Equal("The Road Begins", ((EventViewTextLarge)GameRunner.ShownEventView()).m_head.text);
	}
}
