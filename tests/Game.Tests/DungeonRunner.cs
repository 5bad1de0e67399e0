using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// Play in a dungeon as the tests drive it: entering one with a new party, monsters brought beside a unit, the player's
// attack, and frames stepped with the animation events the dungeon waits for.
public static class DungeonRunner
{
	// brings the monsters of a MonsterTable row in through the dungeon's spawn event and puts the first on the tile beside
	// the unit (with the wounds given, when not 0)
	public static Unit SpawnMonsterNextTo(Unit unit, int monsterTableID, int wounds)
	{
		// The call takes the denizen by ref; whatever value it leaves there is not read again
		// here.
		WQDenizen denizen = WQDenizen.eWQDenizenOrcsGoblins;
		NSMutableArray groups = new MonsterTable().requestMonstersWithMonsterTableID(monsterTableID, ref denizen);
		// With wounds 0, the row's own wounds stand. Otherwise only the first unit of the first
		// group is changed.
		if (wounds != 0)
		{
			NSMutableDictionary unitDict = (NSMutableDictionary)((NSMutableArray)((NSMutableDictionary)groups.objectAtIndex(0)).objectForKey("units")).objectAtIndex(0);
			((NSMutableDictionary)unitDict.objectForKey("charactersheet")).setObjectforKey(NSNumber.numberWithInt(wounds), "6");
			// Every gethit talent of that unit is given the same wounds as its character sheet.
			foreach (NSMutableDictionary talent in (NSMutableArray)unitDict.objectForKey("talents"))
			{
				if ((string)talent.objectForKey("type") == "gethit")
				{
					talent.setObjectforKey(NSNumber.numberWithInt(wounds), "wounds");
				}
			}
		}
		NSMutableDictionary spawn = new NSMutableDictionary();
		spawn.setObjectforKey(DungeonEventSpawnUnits.getNameStatic(), "type");
		spawn.setObjectforKey(groups, "units");
		spawn.setObjectforKey(NSValue.valueWithPointer(unit.getRoom()), IEvent.s_targetRoom);
		// The count is read before the push. The first group the spawn adds then sits at this
		// index, and the monster returned is its first unit.
		int groupCount = Dungeon.it().getUnitGroupCount();
		Dungeon.it().pushState(DungeonStateFactory.it().createObject(spawn));
		Unit monster = Dungeon.it().getUnitGroup(groupCount).getUnit(0);

		// TileBeside may itself move the unit to another tile of its room before giving the tile.
		DungeonTile beside = TileBeside(unit);
		((StandST)monster.getStand()).removeFromBoard();
		((StandST)monster.getStand()).placeOnBoard(beside);
		// The spawn either ends by itself or waits on its summary's continueButton. Either one
		// ends this wait.
		GameRunner.StepUntil(delegate { return GameObject.Find("continueButton") != null || Dungeon.it().getState().getNameDungeonState() != DungeonEventSpawnUnits.getNameStatic(); }, 60, "the spawn summary");
		// The button is tapped only while the spawn state still holds. A spawn that has already
		// moved on needs no tap.
		if (Dungeon.it().getState().getNameDungeonState() == DungeonEventSpawnUnits.getNameStatic())
		{
			GameRunner.Tap("continueButton");
		}
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 100);
		// The turn can begin while the dungeon or the choreographer is still busy. Callers tap
		// next, so both must be idle first.
		GameRunner.StepUntil(delegate { return Dungeon.it().isIdle() && Choreographer.it().isIdle(); }, 100, "the dungeon idle");
		return monster;
	}

	// an empty tile beside the unit; a unit hemmed in (by walls and the party) is first moved to a tile of its room that
	// has one
	public static DungeonTile TileBeside(Unit unit)
	{
		// The unit's own tile is tried first. The loop moves the unit only while this is null.
		DungeonTile beside = unit.getRandomAdjacentEmptyTile();
		foreach (DungeonTile tile in unit.getRoom().getTiles())
		{
			if (beside != null)
			{
				break;
			}
			// The unit is moved to each empty tile of its room in turn until one has an empty
			// neighbour. It stays on that tile afterwards.
			if (tile.getUnit() == null)
			{
				((StandST)unit.getStand()).removeFromBoard();
				((StandST)unit.getStand()).placeOnBoard(tile);
				beside = unit.getRandomAdjacentEmptyTile();
			}
		}
		// A room with no empty tile next to an empty tile fails the test here.
		Assert.True(beside != null, "no empty tile beside " + unit.getName());
		return beside;
	}

	// the player's attack: a tap on the warrior shows its options, a first tap on the monster makes it the target, a
	// second attacks it (the warrior is given one attack again first, and its options are shown afresh)
	public static void AttackOnce(Unit warrior, Unit monster)
	{
		// Each call gets exactly one attack, so repeated calls each strike. The closing assert
		// shows that the attack was spent.
		warrior.setAttacksRemaining(1);
		warrior.stopDisplayingOptions();
		Dungeon.it().tapWorldPos(warrior.getPosition());
		GameRunner.Step(2);
		Assert.True(warrior.isDisplayingOptions(), "the tapped warrior shows no options");
		Dungeon.it().tapWorldPos(monster.getPosition());
		// The first tap on the monster turns the warrior. The second tap must wait until that turn
		// is over.
		GameRunner.StepUntil(delegate { return Choreographer.it().isIdle(); }, 60, "the warrior turning");
		Dungeon.it().tapWorldPos(monster.getPosition());
		GameRunner.Step(2);
		StepPlayingAnimationEvents(delegate { return warrior.isIdle() && Dungeon.it().isIdle() && Choreographer.it().isIdle(); }, 300, "the attack's end");
		Assert.Equal(0, warrior.getAttacksRemaining());
	}

	// the action events an attack or a death waits for, which a mini sends through the choreographer when its clip
	// reaches them, are sent here each frame ahead of the clips (quicker); and the player continues past the summary
	// of monsters arriving
	public static void StepPlayingAnimationEvents(Func<bool> condition, int maxFrames, string what)
	{
		// The condition is checked before each frame. One that already holds steps no frame, and a
		// maxFrames of 0 steps none and only asserts.
		for (int frame = 0; frame < maxFrames && !condition(); ++frame)
		{
			for (int g = 0; g < Dungeon.it().getUnitGroupCount(); ++g)
			{
				UnitGroup group = Dungeon.it().getUnitGroup(g);
				// A null group is skipped rather than read.
				for (int i = 0; group != null && i < group.getUnitCount(); ++i)
				{
					Unit unit = group.getUnit(i);
					// The event is sent on every frame while a unit stays in an attack or death
					// state, not once per unit.
					if (unit.getTopState() is IUnitSkillAttack || unit.getTopState() is UnitStateDeath)
					{
						Choreographer.it().requestAnimationEvent(new AnimationEvent(eAnimationEventType.eAnimationEventStateAction, 0.0f, "hit"), unit);
					}
				}
			}
			// monsters arriving (the power phase's unexpected event) wait for the player to continue
			GameObject continueButton = GameObject.Find("continueButton");
			// The button is clicked only while the spawn state is current, so another view's
			// continueButton is left alone.
			if (continueButton != null && Dungeon.it().getState() != null && Dungeon.it().getState().getNameDungeonState() == DungeonEventSpawnUnits.getNameStatic())
			{
				continueButton.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
			GameRunner.Step(1);
		}
		// The failure names the state the dungeon was left in, or "no state".
		Assert.True(condition(), "Not reached within " + maxFrames + " frames: " + what + " (the dungeon in " + (Dungeon.it().getState() != null ? Dungeon.it().getState().getNameDungeonState() : "no state") + ")");
	}

	// each monster of the groups from that one on brought beside the warrior and attacked until it falls
	public static void BeatTheMonsters(Unit warrior, int firstGroup)
	{
		// The group count is read again on each pass, so groups added during the fight are fought
		// too.
		for (int g = firstGroup; g < Dungeon.it().getUnitGroupCount(); ++g)
		{
			UnitGroup monsters = Dungeon.it().getUnitGroup(g);
			for (int i = 0; i < monsters.getUnitCount(); ++i)
			{
				Unit monster = monsters.getUnit(i);
				// Monsters already off the board, and units not played by the AI, are passed over.
				if (!monster.isPlaced() || monster.getPlayerType() != ePlayerType.ePlayerAI)
				{
					continue;
				}
				// This may move the warrior, so the tile is found again for each monster.
				DungeonTile beside = TileBeside(warrior);
				((StandST)monster.getStand()).removeFromBoard();
				((StandST)monster.getStand()).placeOnBoard(beside);
				// At most 60 attacks are made. The loop stops as soon as the monster leaves the
				// board.
				for (int attempt = 0; attempt < 60 && monster.isPlaced(); ++attempt)
				{
					AttackOnce(warrior, monster);
				}
				Assert.False(monster.isPlaced(), "sixty attacks and the monster still stands");
			}
		}
	}

	// the quest's final room (dealt last), where the objective monsters come out, opened, its monsters fought beside the
	// first warrior until none is left, and the pages and loot of its completion tapped past until the condition holds
	public static void WinTheObjectiveRoom(Func<bool> condition, string what)
	{
		// The last room by index is the one opened. A dungeon with no rooms would ask for index
		// -1.
		DungeonRoom objective = Dungeon.it().getRoom(Dungeon.it().getRoomCount() - 1);
		int groupsBefore = Dungeon.it().getUnitGroupCount();
		Dungeon.it().revealRoom(objective);
		StepPlayingAnimationEvents(delegate
		{
			if (GameRunner.ShownEventView() is EventViewTextLarge)
			{
				GameRunner.Tap("m_button"); // what the party sees as the room opens
			}
			// The wait needs new groups, no event current or queued, and the player's turn again.
			// Then the monsters are placed and may be attacked.
			return Dungeon.it().getUnitGroupCount() > groupsBefore && EventManager.it().getCurrentEvent() == null && !EventManager.it().hasEventsInQueue() && Dungeon.it().getState().getNameDungeonState() == DungeonStatePlayerTurn.getNameStatic();
		}, 300, "the objective room's monsters");
		BeatTheMonsters(Dungeon.it().getPlayerUnitGroup().getUnit(0), groupsBefore);
		StepPlayingAnimationEvents(delegate
		{
			if (GameRunner.ShownEventView() is EventViewReceiveItem)
			{
				// The gold page shows m_okButton and an item page shows m_addToStashButton.
				// Whichever is present is tapped.
				GameRunner.Tap(GameObject.Find("m_okButton") != null ? "m_okButton" : "m_addToStashButton"); // the room's gold or item
			}
			else if (GameRunner.ShownEventView() is EventViewTextLarge)
			{
				GameRunner.Tap("m_button");
			}
			return condition();
		}, 400, what);
	}

	// the victory page's continue, then the combat report's once it shows
	public static void ContinuePastTheVictoryAndTheReport()
	{
		GameRunner.Tap("m_victoriousContinueButton");
		// The button exists before it is seen. It is tapped only once its alpha rises above 0.
		GameRunner.StepUntil(delegate { return GameObject.Find("m_continueButton") != null && GameObject.Find("m_continueButton").GetComponent<UIWidget>().alpha > 0; }, 300, "the combat report's continue");
		GameRunner.Tap("m_continueButton");
	}

	// the in-game menu's escape, confirmed: the dungeon ends (won only when its objective room's fight was marked complete)
	public static void EscapeByTheMenu()
	{
		GameRunner.StepUntil(delegate { return GameObject.Find("m_optionsButton") != null; }, 300, "the menu button");
		GameRunner.Tap("m_optionsButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayMainMenu); }, 100, "the in-game menu");
		GameRunner.Tap("m_escapeButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayMessageBox); }, 100, "the escape's question");
		GameRunner.TapMessageBoxButton("OK");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayGamesdayEnd); }, 300, "the result");
	}

	/// <summary>
	/// The first party unit of that warrior type is returned. Assert.Fail throws, so the null below
	/// is never returned.
	/// </summary>
	public static Unit PartyWarrior(WQWarriorType type)
	{
		UnitGroup party = Dungeon.it().getPlayerUnitGroup();
		for (int i = 0; i < party.getUnitCount(); ++i)
		{
			if (party.getUnit(i).getMetadata().getWarriorTypeID() == type)
			{
				return party.getUnit(i);
			}
		}
		Assert.Fail("no " + type + " in the party");
		return null;
	}

	// the monster moved to an empty tile the unit sees, two tiles or more away
	public static void PlaceOutOfReach(Unit monster, Unit unit)
	{
		DungeonTileList tiles = new DungeonTileList();
		unit.getListOfVisibleEmptyTiles(tiles);
		foreach (DungeonTile tile in tiles)
		{
			// The first visible empty tile at a world distance of 2.0 or more is taken. The list's
			// order decides which tile that is.
			if (VectorMathHelpers.Vector4Distance(tile.getPosition(), unit.getPosition()) >= 2.0f)
			{
				((StandST)monster.getStand()).removeFromBoard();
				((StandST)monster.getStand()).placeOnBoard(tile);
				return;
			}
		}
		Assert.Fail("no tile out of reach in sight of " + unit.getName());
	}

	// the player's taps: the unit (its options shown afresh), the talent's slot on the selected unit's card (when a
	// talent is given; when the slot shows another of its talents, the slot's arrow, then the talent in the selector it
	// opens), then the target twice (choose, act); steps till the unit and its projectile are done
	public static void UseOn(Unit unit, IUnitTalent talent, Unit target)
	{
		unit.stopDisplayingOptions();
		Dungeon.it().tapWorldPos(unit.getPosition());
		GameRunner.Step(2);
		if (talent != null)
		{
			TappableTalentView slot = null;
			OverlayComponent card = OverlayManager.it().getComponent(OverlayComponentType.eOverlaySelectedUnit);
			// The selected unit's card keeps its slots in a private field, read by reflection. A
			// rename of that field only shows when the test runs.
			foreach (TappableTalentView view in (NSArray<TappableTalentView>)typeof(OverlaySelectedUnit).GetField("m_talentViews", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(card))
			{
				// There is no break, so when several slots list the talent, the last one wins.
				if (view.getTalentList().Contains(talent))
				{
					slot = view;
				}
			}
			Assert.True(slot != null, talent.getDisplayName() + " is on no talent slot");
			// The delegate reads the captured variable slot. After the selector reassigns slot, it
			// checks the selector's view, not the first slot.
			Func<bool> slotShown = delegate { return slot.m_gestureView.unityWidget.gameObject.activeInHierarchy && slot.m_gestureView.enabled; };
			GameRunner.StepUntil(slotShown, 30, "the talent's slot shown");
			// The slot lists the talent but shows another, so the talent has to be picked from the
			// slot's selector.
			if (slot.getTalent() != talent)
			{
				GameRunner.FindIn(slot.unityWidget.transform, "m_expandButton").gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				slot = ((TalentSelectionView)typeof(OverlaySelectedUnit).GetField("m_talentSelector", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(card)).findSelectedViewOrDefault(talent);
				Assert.True(slot.getTalent() == talent, talent.getDisplayName() + " is not in the slot's selector");
				GameRunner.StepUntil(slotShown, 30, "the selector shown");
			}
			slot.m_gestureView.unityWidget.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			Assert.True(talent.isDisplayingOptions(), "the tapped talent shows no targets");
		}
		Dungeon.it().tapWorldPos(target.getPosition());
		GameRunner.StepUntil(delegate { return Choreographer.it().isIdle(); }, 60, "the unit turning");
		Dungeon.it().tapWorldPos(target.getPosition());
		GameRunner.Step(2);
		// A shot can end with its projectile still in flight. The wait also needs no active
		// projectile.
		StepPlayingAnimationEvents(delegate { return unit.isIdle() && ProjectileManager.it().getActiveProjectileCount() == 0 && Dungeon.it().isIdle() && Choreographer.it().isIdle(); }, 300, "the shot's end");
	}

	public static void StepUntilState(string stateName, int maxFrames)
	{
		// A null state counts as not yet reached.
		StepPlayingAnimationEvents(delegate { return Dungeon.it().getState() != null && Dungeon.it().getState().getNameDungeonState() == stateName; }, maxFrames,
			"the dungeon state " + stateName);
	}

	// a new game, the map, and the red dungeon beside the start entered with the whole party through the party select, past
	// the quest's intro page
	public static void EnterDungeon()
	{
		GameRunner.BootToOpeningScreen();
		EnterDungeonWithANewParty();
	}

	// the same from the opening screen
	public static void EnterDungeonWithANewParty()
	{
		GameRunner.NewAdventure("Dungeon Party");

		GameControl.it().swapGameView(new GameViewInit("MetaGameController", "StandardLoadingController", GameViewOptions.optionsWithName("Meta Game Controller")), 0.0f);
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is MetaGameController && MapScreen.isActive(); }, 300, "the map");
		// The map is given 30 more frames before its state is pushed.
		GameRunner.Step(30);
		MapScreen.it().pushState(MetaGameStateFactory.it().createObject("dungeon_enter"));
		GameRunner.StepUntil(delegate { return GameObject.Find("m_readyButton") != null; }, 100, "the party select");
		GameRunner.Tap("m_readyButton");
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is DungeonController && Dungeon.isActive() && Dungeon.it().getState() != null; }, 300, "the dungeon");
		// the layout's dice came from the clock; the play's repeat from here
		GameRunner.SeedTheDice(1);
		TapThroughTheIntro();
	}

	// a new game from the opening menu without the tutorial: the opening intro by the forest road, then the first
	// dungeon's pages and its leader chosen, until the player's first turn (the play's dice repeat from the dungeon's start)
	public static void NewGameIntoTheFirstDungeon()
	{
		GameRunner.BootToOpeningScreen();
		GameRunner.StartNewGameFromTheMenu(false);
		ReadThePage("the opening intro's page");
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewStandardTextDecision; }, 100, "the choice of roads");
		GameRunner.TapEventButton("m_buttonsTwo", 1);
		ReadThePage("the forest road's page");
		GameRunner.StepUntil(delegate { return GameRunner.CurrentEvent() == null && !EventManager.it().hasEventsInQueue() && GameObject.Find("m_continueButton") != null; }, 100, "the end of the intro");
		GameRunner.Tap("m_continueButton");
		GameRunner.StepUntil(delegate { return Dungeon.isActive() && GameRunner.ShownEventView() is EventViewTextLarge; }, 300, "the first dungeon's intro");
		// The seed is set before the intro's page is tapped, so the play from the dungeon's start
		// repeats.
		GameRunner.SeedTheDice(1);
		GameRunner.Tap("m_button");
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewChooseWarrior; }, 100, "the warrior decision");
		GameRunner.Tap("finishButton");
		ReadThePage("the leader's page");
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
	}

	private static void ReadThePage(string what)
	{
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewTextLarge; }, 300, what);
		GameRunner.Tap("m_button");
	}

	// the quest's opening page (its event_intro) read and continued past, as the dungeon waits for it
	public static void TapThroughTheIntro()
	{
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewTextLarge; }, 300, "the quest's intro page");
		GameRunner.Tap("m_button");
	}
}
