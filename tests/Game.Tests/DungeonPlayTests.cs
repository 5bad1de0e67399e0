using System;
using UnityEngine;
using Xunit;
using static DungeonRunner;

// Play in a dungeon: the turns, combat, the enemies' turn and the end of the dungeon.
public class DungeonPlayTests
{
	// The turn cycle: the intro, the power phase, the player's turn; the end turn button hands over to the enemies,
	// whose turn ends in the next turn's power phase and the player's turn again.
	[Fact]
	public void EndTurnButtonRunsTheEnemyTurnAndStartsTheNextTurn()
	{
		EnterDungeon();
		Assert.Equal(DungeonStateIntro.getNameStatic(), Dungeon.it().getState().getNameDungeonState());
		StepUntilState(DungeonStatePowerPhase.getNameStatic(), 300);
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 300);
		Assert.Equal(0, Dungeon.it().getTurnCount());
		GameRunner.StepUntil(delegate { return GameObject.Find("m_endTurnButton") != null; }, 30, "the end turn button");
		GameRunner.Tap("m_endTurnButton");
		StepUntilState(DungeonStateEnemyTurn.getNameStatic(), 100);
		StepUntilState(DungeonStatePowerPhase.getNameStatic(), 300);
		Assert.Equal(1, Dungeon.it().getTurnCount());
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 300);
	}

	// Exploring: a warrior walks (a tap on it, then two taps on a tile: the path, then the move) to the edge of its room,
	// which reveals the room beyond; a room's reveal event brings in its monsters from the quest's tables and the fight begins.
	[Fact]
	public void WalkingToTheNextRoomRevealsItAndItsMonsters()
	{
		// no room is revealed by walking during a fight, and the warrior walks there this turn: a dungeon whose first room
		// is quiet, with a way out within a warrior's steps
		Unit warrior = null;
		DungeonTile edge = null;
		DungeonRoom nextRoom = null;
		int groupsBefore = 0;
		// Up to ten fresh dungeons are tried, and a new one is entered only while no edge was
		// found or a fight is running.
		for (int attempt = 0; attempt < 10 && (edge == null || CombatManager.it().getInCombat()); ++attempt)
		{
			EnterDungeon();
			StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
			groupsBefore = Dungeon.it().getUnitGroupCount();

			// the warrior nearest to a tile of its room beside a room not yet revealed, and that tile
			edge = null;
			// The warrior is chosen by the smallest distance from its tile, so ties keep the first
			// warrior in the party order.
			int nearest = int.MaxValue;
			UnitGroup party = Dungeon.it().getPlayerUnitGroup();
			for (int w = 0; w < party.getUnitCount(); ++w)
			{
				DungeonTile start = ((StandST)party.getUnit(w).getStand()).getTile();
				foreach (DungeonTile tile in start.getRoom().getTiles())
				{
					for (int d = 0; d < (int)eDirection.eDirectionMax; ++d)
					{
						DungeonTile beyond = tile.getNeighbour((eDirection)d);
						// A tile qualifies when it is empty, borders a room that is neither the
						// warrior's nor revealed, and lies within the warrior's remaining steps.
						if (beyond != null && beyond.getRoom() != start.getRoom() && !beyond.getRoom().getRevealed() && tile.getUnit() == null && Distance(tile, start) < nearest && Distance(tile, start) <= party.getUnit(w).getStepsRemaining())
						{
							warrior = party.getUnit(w);
							edge = tile;
							nextRoom = beyond.getRoom();
							nearest = Distance(tile, start);
						}
					}
				}
			}
		}
		Assert.False(CombatManager.it().getInCombat());
		Assert.True(edge != null, "no way out of the first room within a warrior's steps");

		Dungeon.it().tapWorldPos(warrior.getPosition());
		// The two frames let the selection take hold before the tile is tapped.
		GameRunner.Step(2);
		Dungeon.it().tapWorldPos(edge.getPosition());
		GameRunner.StepUntil(delegate { return Choreographer.it().isIdle(); }, 60, "the warrior turning");
		// The second tap only moves the warrior once the turn towards the tile has played out.
		Dungeon.it().tapWorldPos(edge.getPosition());
		StepPlayingAnimationEvents(delegate { return nextRoom.getRevealed(); }, 300, "the next room revealed");
		Assert.Equal(edge, ((StandST)warrior.getStand()).getTile());

		// a room whose reveal event brings monsters: the one just revealed, or (when that one had none) the next such
		// room revealed as a warrior at its edge reveals it
		DungeonRoom monsterRoom = null;
		// The search stops at the first match. The room just revealed still counts, because the
		// walk itself marked it revealed.
		for (int r = 0; r < Dungeon.it().getRoomCount() && monsterRoom == null; ++r)
		{
			DungeonRoom room = Dungeon.it().getRoom(r);
			NSMutableDictionary reveal = (NSMutableDictionary)room.getDictionary().objectForKey("reveal");
			if (reveal != null && reveal.objectForKey("type").stringValue() == EventSpawnMonsters.getNameStatic() && (room == nextRoom || !room.getRevealed()))
			{
				monsterRoom = room;
			}
		}
		Assert.True(monsterRoom != null, "no room with monsters");
		// The room is revealed directly, so its reveal event runs even when it lies away from the
		// party.
		Dungeon.it().revealRoom(monsterRoom);
		StepUntilState(DungeonEventSpawnUnits.getNameStatic(), 100);
		// The spawn summary has to be dismissed before the player's turn comes back.
		GameRunner.StepUntil(delegate { return GameObject.Find("continueButton") != null; }, 60, "the spawn summary");
		GameRunner.Tap("continueButton");
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 100);

		Assert.True(CombatManager.it().getInCombat());
		Assert.True(Dungeon.it().getUnitGroupCount() > groupsBefore, "no monsters came");
		// Groups from index groupsBefore on are the ones the reveal added.
		for (int g = groupsBefore; g < Dungeon.it().getUnitGroupCount(); ++g)
		{
			UnitGroup monsters = Dungeon.it().getUnitGroup(g);
			for (int i = 0; i < monsters.getUnitCount(); ++i)
			{
				Assert.Equal(ePlayerType.ePlayerAI, monsters.getUnit(i).getPlayerType());
				Assert.True(monsters.getUnit(i).getRoom() == monsterRoom, "a monster outside the revealed room");
			}
		}
	}

	// A dungeon saved in the middle of a turn (the game saves with the dungeon up, e.g. on quitting with unsaved
	// purchases), after monsters came in by an event, comes back when the save is continued: the same turn, the party
	// where it stood with its wounds, the monsters.
	[Fact]
	public void ADungeonSavedMidwayLoadsAgainWhereItWas()
	{
		EnterDungeon();
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		GameRunner.StepUntil(delegate { return GameObject.Find("m_endTurnButton") != null; }, 30, "the end turn button");
		GameRunner.Tap("m_endTurnButton");
		StepUntilState(DungeonStateEnemyTurn.getNameStatic(), 100);
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		Unit warrior = Dungeon.it().getPlayerUnitGroup().getUnit(0);
		// The expected wounds of 25 at the end rest on this monster coming in with 30 wounds and
		// losing 5 to the warrior before the save.
		Unit monster = SpawnMonsterNextTo(warrior, 255, 30);
		CombatManager.it().applyDamage(monster, warrior, 2);
		CombatManager.it().applyDamage(warrior, monster, 5);
		// wandering monsters come in through their event, as on the power phase's unexpected event
		NSMutableDictionary wandering = EventManager.it().getEventDictionary(21);
		wandering.setObjectforKey(NSValue.valueWithPointer(warrior.getRoom()), IEvent.s_targetRoom);
		EventManager.it().requestEventChain(wandering);
		StepUntilState(DungeonEventSpawnUnits.getNameStatic(), 30);
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 100);
		// The group count is read after the wandering monsters have come in, so they are part of
		// what the save must keep.
		int groupCount = Dungeon.it().getUnitGroupCount();

		int turn = Dungeon.it().getTurnCount();
		int roomCount = Dungeon.it().getRoomCount();
		string name = warrior.getName();
		int x = ((StandST)warrior.getStand()).getTile().getX(), y = ((StandST)warrior.getStand()).getTile().getY();
		int wounds = warrior.getWounds();
		int monsterX = ((StandST)monster.getStand()).getTile().getX(), monsterY = ((StandST)monster.getStand()).getTile().getY();
		int monsterCSID = monster.getOwner().getCSID();
		SaveGameManager.it().saveGame();

		// From here on, the dungeon can only come back from the save just written.
		PlayerLoop.Reset();
		Scenes.Start();
		GameRunner.StepUntil(delegate { return GameControl.isActive() && GameControl.it().getCurrentGameViewController() is OpeningScreenController; }, 600, "the opening screen");
		// The play button is tapped only once the menu has fully faded in (alpha 1).
		GameRunner.StepUntil(delegate { return GameObject.Find("playButton") != null && GameObject.Find("m_menuView").GetComponent<UIWidget>().alpha >= 1.0f; }, 300, "the opening menu");
		GameRunner.Tap("playButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().getComponent(OverlayComponentType.eOverlaySelectSave).state == OverlayComponentState.eOverlayComponentShowing; }, 100, "the save slots");
		GameObject continueButton = null;
		Transform firstSlot = GameObject.Find("m_summaryFrame").transform.GetChild(0);
		foreach (NGUIButtonCallback callback in UnityEngine.Object.FindObjectsOfType<NGUIButtonCallback>())
		{
			// Only buttons named m_continueButton are walked up their parents; the one inside the
			// first slot is taken, since each slot has its own.
			for (Transform parent = callback.transform; parent != null && callback.gameObject.name == "m_continueButton"; parent = parent.parent)
			{
				if (parent == firstSlot)
				{
					continueButton = callback.gameObject;
				}
			}
		}
		Assert.True(continueButton != null, "no continue button in the first slot");
		continueButton.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is DungeonController && Dungeon.isActive() && Dungeon.it().getState() != null; }, 300, "the saved dungeon");
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 100);

		Assert.Equal(turn, Dungeon.it().getTurnCount());
		Assert.Equal(roomCount, Dungeon.it().getRoomCount());
		Assert.Equal(groupCount, Dungeon.it().getUnitGroupCount());
		Unit loaded = Dungeon.it().getPlayerUnitGroup().getUnit(0);
		Assert.Equal(name, loaded.getName());
		Assert.Equal(wounds, loaded.getWounds());
		Assert.Equal(x, ((StandST)loaded.getStand()).getTile().getX());
		Assert.Equal(y, ((StandST)loaded.getStand()).getTile().getY());
		Unit loadedMonster = null;
		// The monster is found again by its group's CSID and its tile; units off the board are
		// skipped before their stand is read.
		for (int g = 0; g < Dungeon.it().getUnitGroupCount(); ++g)
		{
			UnitGroup group = Dungeon.it().getUnitGroup(g);
			for (int i = 0; i < group.getUnitCount(); ++i)
			{
				DungeonTile tile = group.getUnit(i).isPlaced() ? ((StandST)group.getUnit(i).getStand()).getTile() : null;
				if (group.getCSID() == monsterCSID && tile != null && tile.getX() == monsterX && tile.getY() == monsterY)
				{
					loadedMonster = group.getUnit(i);
				}
			}
		}
		Assert.True(loadedMonster != null, "the monster is not where it stood");
		Assert.Equal(25, loadedMonster.getWounds());
	}

	// A monster killed after its side has had a turn is worth its gold: the party's wallet gains it as it dies.
	[Fact]
	public void AMonsterKilledAfterItsTurnPaysItsGold()
	{
		EnterDungeon();
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		Unit warrior = Dungeon.it().getPlayerUnitGroup().getUnit(0);
		Unit monster = SpawnMonsterNextTo(warrior, 255, 1);
		GameRunner.StepUntil(delegate { return GameObject.Find("m_endTurnButton") != null; }, 30, "the end turn button");
		GameRunner.Tap("m_endTurnButton");
		StepUntilState(DungeonStateEnemyTurn.getNameStatic(), 100);
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		// An AI controller shows the monster's side has had its turn, which is the condition for
		// its gold to be paid.
		Assert.True(monster.getOwner().getAIController() != null);

		int gold = Adventure.it().getParty().getWallet().getGold();
		// The wallet must gain exactly this value, e.g. 100 gold and a value of 15 give 115.
		int value = GlobalMembersDungeonHelper.getUnitValue(monster.getOwner().getCSID());
		Assert.True(value > 0);
		CombatManager.it().applyDamage(warrior, monster, 1);
		StepPlayingAnimationEvents(delegate { return !monster.isPlaced(); }, 60, "the dead monster off the board");
		Assert.Equal(gold + value, Adventure.it().getParty().getWallet().getGold());
	}

	// The magic button of the player's turn opens the schools of magic: a spell is refused when its condition fails
	// (mass resurrection on the casual difficulty, the smart bomb outside a fight) and costs nothing; buying points finds
	// no store (billing answers unpaid); so the party's magic points stay as they were.
	[Fact]
	public void MagicSpellsAreRefusedOutsideTheirConditionsAndTheStoreSellsNothing()
	{
		EnterDungeon();
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		int magic = Adventure.it().getParty().getWallet().getMagic();
		Assert.True(magic > 0);
		GameRunner.StepUntil(delegate { return GameObject.Find("magicButton") != null; }, 30, "the magic button");
		GameRunner.Tap("magicButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayBuyMagic); }, 60, "the schools of magic");
		OverlayMessageBox messageBox = (OverlayMessageBox)OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox);
		GameRunner.StepUntil(delegate { return messageBox.isDisplaying(); }, 30, "the first-time notice");
		// The overlay's first opening shows a notice, dismissed with its centre button before any
		// spell is tried.
		TapMessageBoxButton(1);

		GameRunner.Tap("m_use1");
		GameRunner.StepUntil(delegate { return messageBox.isDisplaying(); }, 30, "the resurrection's refusal");
		Assert.Equal(Localisation.GetLocalisedString("MASS_RESURRECT_ERROR"), GameObject.Find("m_mainTextLabel").GetComponent<UILabel>().text);
		TapMessageBoxButton(1);
		GameRunner.Tap("m_use2");
		GameRunner.StepUntil(delegate { return messageBox.isDisplaying(); }, 30, "the smart bomb's refusal");
		Assert.Equal(Localisation.GetLocalisedString("SMART_BOMB_ERROR"), GameObject.Find("m_mainTextLabel").GetComponent<UILabel>().text);
		TapMessageBoxButton(1);

		GameRunner.Tap("buyButton1");
		OverlayComponent alert = OverlayManager.it().getComponent(OverlayComponentType.eOverlayUIAlertView);
		GameRunner.StepUntil(delegate { return alert.state == OverlayComponentState.eOverlayComponentShowing; }, 30, "the store's answer");
		// Whatever the store answers, its alert is dismissed, and the magic points must be
		// unchanged.
		TapMessageBoxButton(1);
		Assert.Equal(magic, Adventure.it().getParty().getWallet().getMagic());
		GameRunner.Tap("cancelButton");
		GameRunner.StepUntil(delegate { return !OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayBuyMagic); }, 60, "the schools of magic closed");
		Assert.Equal(DungeonStatePlayerTurn.getNameStatic(), Dungeon.it().getState().getNameDungeonState());
	}

	// A turn counter set by an event shows the turns left and, when they run out, plays its event (here the way out).
	[Fact]
	public void TurnCounterPlaysItsEventWhenItsTurnsRunOut()
	{
		EnterDungeon();
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		NSMutableDictionary counter = new NSMutableDictionary();
		counter.setObjectforKey(EventSetTurnEvent.getNameStatic(), "type");
		// A counter of 1 runs out when the first turn ends, so the dungeon finishes with a turn
		// count of 1.
		counter.setObjectforKey(1, "turn_counter");
		counter.setObjectforKey(84, "trigger_event");
		counter.setObjectforKey(0, "on_turn");
		counter.setObjectforKey(0, "next_event");
		EventManager.it().requestEventChain(counter);
		GameRunner.StepUntil(delegate { return GameObject.Find("m_turnsRemaining") != null; }, 30, "the turn counter");
		Assert.StartsWith("1", GameObject.Find("m_turnsRemaining").GetComponent<UILabel>().text);

		GameRunner.StepUntil(delegate { return GameObject.Find("m_endTurnButton") != null; }, 30, "the end turn button");
		GameRunner.Tap("m_endTurnButton");
		StepUntilState(DungeonStateEnemyTurn.getNameStatic(), 100);
		StepUntilState(DungeonStateDungeonFinished.getNameStatic(), 600);
		Assert.Equal(1, Dungeon.it().getTurnCount());
	}

	// a tap on the message box's button of that index (0 left, 1 centre, 2 right)
	private static void TapMessageBoxButton(int index)
	{
		foreach (NGUIButtonCallback callback in UnityEngine.Object.FindObjectsOfType<NGUIButtonCallback>())
		{
			// Message box buttons share one name and are told apart by a tag holding the index as
			// text.
			if (callback.gameObject.name == "m_buttonArray" && callback.gameObject.tag == index.ToString())
			{
				callback.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				// Two frames let the click take effect before the caller goes on.
				GameRunner.Step(2);
				return;
			}
		}
		Assert.Fail("No message box button " + index);
	}

	private static int Distance(DungeonTile a, DungeonTile b)
	{
		// This is the Manhattan distance: from (2,3) to (5,1) it is 3 + 2 = 5.
		return Math.Abs(a.getX() - b.getX()) + Math.Abs(a.getY() - b.getY());
	}

	// A warrior's melee attack: a hit takes (damage dice + strength), less 5% a point of the target's toughness, off
	// the target's wounds, and the wounds show as combat text; a miss takes nothing.
	[Fact]
	public void MeleeAttackDamageFollowsTheDiceAndTheStats()
	{
		EnterDungeon();
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		Unit warrior = Dungeon.it().getPlayerUnitGroup().getUnit(0);
		Unit monster = SpawnMonsterNextTo(warrior, 255, 40);

		IUnitSkillAttack attack = warrior.getAttackSkill();
		int strength = warrior.getProperty(eCharacterProperty.eStrength) * attack.getStrengthMultiplier();
		Assert.True(strength > 0, "the attack adds no strength");
		float toughness = 1.0f - monster.getToughnessIncludingArmour() * 0.05f;
		// The cast to int truncates. With dice of 1 to 6, strength 2 and toughness 3 (multiplier
		// 0.85), the range is (int)(3 × 0.85) = 2 to (int)(8 × 0.85) = 6.
		int lowest = (int)((DiceMaths.it().getResultFromString(attack.getBaseDamage(), DiceRollMode.eDiceRollMinimum) + strength) * toughness);
		int highest = (int)((DiceMaths.it().getResultFromString(attack.getBaseDamage(), DiceRollMode.eDiceRollMaximum) + strength) * toughness);

		int hits = 0;
		// An attack can miss, so up to twelve are made and the loop stops at the first hit.
		for (int attempt = 0; attempt < 12 && hits == 0; ++attempt)
		{
			int woundsBefore = monster.getWounds();
			AttackOnce(warrior, monster);
			int lost = woundsBefore - monster.getWounds();
			if (lost != 0)
			{
				Assert.InRange(lost, lowest, highest);
				hits++;
				// the wounds done rise over the board
				GameRunner.StepUntil(delegate { return GameObject.Find("m_combatText") != null; }, 30, "the combat text");
				// The combat text shows the wounds just lost, as plain digits.
				Assert.Equal(lost.ToString(), GameObject.Find("m_combatText").GetComponent<UILabel>().text);
			}
		}
		Assert.True(hits > 0, "twelve attacks and no hit");
		// the selected warrior's card names it
		Assert.Equal(warrior.getName(), GameObject.Find("m_unitNameLabelArray").GetComponent<UILabel>().text);
	}

	// Attacks at range: the waywatcher's bow (a starting item) shoots a monster that is not beside the warrior (a tap on the
	// warrior, a tap on the monster to aim, another to shoot): a hit takes (damage dice + strength), less 5% a point of
	// the target's toughness, and the shot is spent. A wizard who holds power casts the fire dart chosen on the selected
	// unit's talent slot at the monster: a hit takes the spell's dice, and each cast spends its power.
	[Fact]
	public void ABowShotAndASpellHitAMonsterOutOfReach()
	{
		EnterDungeon();
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		Unit archer = PartyWarrior(WQWarriorType.eWQWarriorElfWaywatcher);
		UnitSkillAttackRanged bow = archer.getRangedAttackSkill();
		Assert.True(bow != null && bow.getItemInstance().getItemTemplateID() == 386, "the waywatcher's bow does not shoot");
		Unit monster = SpawnMonsterNextTo(archer, 255, 40);
		PlaceOutOfReach(monster, archer);

		int strength = archer.getProperty(eCharacterProperty.eStrength) * bow.getStrengthMultiplier();
		float toughness = 1.0f - monster.getToughnessIncludingArmour() * 0.05f;
		int hits = 0;
		for (int attempt = 0; attempt < 12 && hits == 0; ++attempt)
		{
			// The shot is restored before every attempt, so each try can shoot and is then checked
			// to have spent it.
			archer.setRangedAttacksRemaining(1);
			int woundsBefore = monster.getWounds();
			UseOn(archer, null, monster);
			Assert.Equal(0, archer.getRangedAttacksRemaining());
			int lost = woundsBefore - monster.getWounds();
			if (lost != 0)
			{
				// The bow's range is worked out the same way as the melee range above: (dice +
				// strength) × toughness, truncated.
				Assert.InRange(lost, (int)((DiceMaths.it().getResultFromString(bow.getBaseDamage(), DiceRollMode.eDiceRollMinimum) + strength) * toughness),
					(int)((DiceMaths.it().getResultFromString(bow.getBaseDamage(), DiceRollMode.eDiceRollMaximum) + strength) * toughness));
				hits++;
			}
		}
		Assert.True(hits > 0, "twelve shots and no hit");

		Unit wizard = PartyWarrior(WQWarriorType.eWQWarriorGreyWizard);
		UnitSkillProjectileMagic dart = (UnitSkillProjectileMagic)wizard.getTalentWithID(3094);
		UnitTalentPowerStore power = wizard.getPowerStore();
		PlaceOutOfReach(monster, wizard);
		hits = 0;
		for (int attempt = 0; attempt < 12 && hits == 0; ++attempt)
		{
			// The wind power is reset to 1 before each cast; wind plus additional power must drop
			// by exactly 1.
			power.setWindPower(1);
			int powerHeld = power.getWindPower() + power.getAdditionalPower();
			int woundsBefore = monster.getWounds();
			UseOn(wizard, dart, monster);
			Assert.Equal(powerHeld - 1, power.getWindPower() + power.getAdditionalPower());
			int lost = woundsBefore - monster.getWounds();
			if (lost != 0)
			{
				// The spell's range is its dice alone, with no strength and no toughness applied.
				Assert.InRange(lost, DiceMaths.it().getResultFromString(dart.getDamageString(), DiceRollMode.eDiceRollMinimum),
					DiceMaths.it().getResultFromString(dart.getDamageString(), DiceRollMode.eDiceRollMaximum));
				hits++;
			}
		}
		Assert.True(hits > 0, "twelve casts and no hit");
	}

	// A warrior's attack resolves on its own: the mini's attack clip reaches its action event, which applies the hit and
	// ends the attack, with nothing sent in its place.
	[Fact]
	public void AnAttackResolvesFromItsAnimationEvents()
	{
		EnterDungeon();
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		Unit warrior = Dungeon.it().getPlayerUnitGroup().getUnit(0);
		Unit monster = SpawnMonsterNextTo(warrior, 255, 40);

		// Exactly one attack is allowed, so the count falling to 0 shows that attack was spent.
		warrior.setAttacksRemaining(1);
		warrior.stopDisplayingOptions();
		Dungeon.it().tapWorldPos(warrior.getPosition());
		GameRunner.Step(2);
		Dungeon.it().tapWorldPos(monster.getPosition());
		GameRunner.StepUntil(delegate { return Choreographer.it().isIdle(); }, 60, "the warrior turning");
		// As with walking, the second tap on the target only attacks once the warrior has turned.
		Dungeon.it().tapWorldPos(monster.getPosition());
		GameRunner.Step(2);
		Assert.True(warrior.getTopState() is IUnitSkillAttack, "the warrior is not attacking");
		// The attack has ended only when the warrior, the dungeon and the choreographer are all
		// idle.
		GameRunner.StepUntil(delegate { return warrior.isIdle() && Dungeon.it().isIdle() && Choreographer.it().isIdle(); }, 300, "the attack's end");
		Assert.Equal(0, warrior.getAttacksRemaining());
		Assert.False(warrior.getTopState() is IUnitSkillAttack, "the attack did not end");
	}

	// puts a monster of the character sheet on the tile beside the unit, as the dungeon's spawn event brings monsters in
	// The enemies' turn: a monster beside a warrior attacks it, a monster out of reach moves towards the party; the turn
	// then ends in the next power phase.
	[Fact]
	public void EnemyTurnMovesOrAttacksWithEachMonster()
	{
		EnterDungeon();
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		Unit warrior = Dungeon.it().getPlayerUnitGroup().getUnit(0);
		// The unit returned is index 0 of its group, the one beside the warrior; the rest of the
		// group stand elsewhere.
		Unit attacker = SpawnMonsterNextTo(warrior, 1, 0);
		UnitGroup monsters = attacker.getOwner();
		Vector4[] startPositions = new Vector4[monsters.getUnitCount()];
		for (int i = 0; i < monsters.getUnitCount(); ++i)
		{
			startPositions[i] = monsters.getUnit(i).getPosition();
		}

		GameRunner.StepUntil(delegate { return GameObject.Find("m_endTurnButton") != null; }, 30, "the end turn button");
		GameRunner.Tap("m_endTurnButton");
		StepUntilState(DungeonStateEnemyTurn.getNameStatic(), 100);
		bool[] attacked = new bool[monsters.getUnitCount()];
		bool[] moved = new bool[monsters.getUnitCount()];
		// Monsters are watched for at most 600 frames while the enemies' turn lasts.
		for (int frame = 0; frame < 600 && Dungeon.it().getState().getNameDungeonState() == DungeonStateEnemyTurn.getNameStatic(); ++frame)
		{
			for (int i = 0; i < monsters.getUnitCount(); ++i)
			{
				Unit monster = monsters.getUnit(i);
				if (monster.getTopState() is IUnitSkillAttack)
				{
					attacked[i] = true;
					// An attacking monster is sent its "hit" action event every frame it attacks,
					// so its attack resolves.
					Choreographer.it().requestAnimationEvent(new AnimationEvent(eAnimationEventType.eAnimationEventStateAction, 0.0f, "hit"), monster);
				}
				// Once a monster has been seen away from its start, it stays counted as moved.
				moved[i] |= monster.getPosition() != startPositions[i];
			}
			GameRunner.Step(1);
		}
		Assert.NotEqual(DungeonStateEnemyTurn.getNameStatic(), Dungeon.it().getState().getNameDungeonState());

		// the one beside the warrior struck at it without moving; every other one moved or struck
		Assert.True(attacked[0], "the monster beside the warrior did not attack");
		Assert.False(moved[0], "the monster beside the warrior moved");
		for (int i = 1; i < monsters.getUnitCount(); ++i)
		{
			Assert.True(attacked[i] || moved[i], "monster " + i + " neither moved nor attacked");
		}
	}

	// Zero wounds: a monster dies (the death state takes it off the board); a warrior is knocked down, no longer alive
	// but still on the board; with the whole party down the dungeon is lost and continuing goes back to the map.
	[Fact]
	public void ZeroWoundsKillsAMonsterAndDownsAWarriorTillThePartyIsDefeated()
	{
		EnterDungeon();
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		UnitGroup party = Dungeon.it().getPlayerUnitGroup();
		Unit warrior = party.getUnit(0);
		Unit monster = SpawnMonsterNextTo(warrior, 255, 0);

		// The damage equals all the monster's wounds, taking it to zero.
		CombatManager.it().applyDamage(warrior, monster, (uint)monster.getWounds());
		Assert.False(monster.isAlive());
		Assert.True(monster.getTopState() is UnitStateDeath, "the monster's top state is " + monster.getTopState().GetType().Name);
		StepPlayingAnimationEvents(delegate { return !monster.isPlaced(); }, 60, "the dead monster off the board");
		Assert.Equal(1, CombatManager.it().getKillCountForUnit(warrior));

		int wounds = warrior.getWounds();
		// For example, 12 wounds less 11 leaves 1. The cast to uint needs at least one wound to
		// begin with.
		CombatManager.it().applyDamage(null, warrior, (uint)(wounds - 1));
		Assert.Equal(1, warrior.getWounds());
		Assert.True(warrior.isAlive() && warrior.isStanding());
		CombatManager.it().applyDamage(null, warrior, 1);
		Assert.Equal(0, warrior.getWounds());
		Assert.False(warrior.isAlive());
		Assert.False(warrior.isStanding());
		Assert.True(warrior.isPlaced());
		// A few frames show that one downed warrior does not end the dungeon.
		GameRunner.Step(5);
		Assert.Equal(DungeonStatePlayerTurn.getNameStatic(), Dungeon.it().getState().getNameDungeonState());

		// The loop starts at 1 because warrior 0 is already down.
		for (int i = 1; i < party.getUnitCount(); ++i)
		{
			CombatManager.it().applyDamage(null, party.getUnit(i), (uint)party.getUnit(i).getWounds());
		}
		StepUntilState(DungeonStateDungeonFinished.getNameStatic(), 30);
		GameRunner.StepUntil(delegate { return GameObject.Find("m_defeatedContinueButton") != null; }, 120, "the defeat screen");
		GameRunner.Tap("m_defeatedContinueButton");
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is MetaGameController; }, 300, "the map");
		Assert.False(GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder).objectForKey("was_success").boolValue());
	}

	// Clearing the dungeon: the warrior who killed a monster gets its XP when the dungeon is left victorious (the victory
	// screen, then the combat report), and the party goes back to the map with the dungeon won.
	[Fact]
	public void ClearingTheDungeonPaysTheKillsXP()
	{
		EnterDungeon();
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		Unit warrior = Dungeon.it().getPlayerUnitGroup().getUnit(0);
		Unit partyWarrior = Adventure.it().getParty().getWarriorUnitFromAdventure(warrior.getMetadata().getWarriorTypeID());
		int xpBefore = partyWarrior.getMetadata().getXP();
		Unit monster = SpawnMonsterNextTo(warrior, 255, 1);
		int xpAwarded = GlobalMembersDungeonHelper.getUnitXPAwarded(monster.getOwner().getCSID());
		Assert.True(xpAwarded > 0);
		// The fight is started by hand so its end can be awaited after the kill.
		CombatManager.it().startCombat();

		// Attacks can miss, so up to twenty are made until the monster is off the board.
		for (int attempt = 0; attempt < 20 && monster.isPlaced(); ++attempt)
		{
			AttackOnce(warrior, monster);
		}
		Assert.False(monster.isPlaced(), "twenty attacks and the monster still stands");
		// The fight must be over before the dungeon is completed.
		GameRunner.StepUntil(delegate { return !CombatManager.it().getInCombat(); }, 60, "the end of the fight");
		Assert.Equal(1, CombatManager.it().getKillCountForUnit(warrior));

		// the objective room's completion: its fight marked complete, then the way out
		EventManager.it().requestEventChain(85);
		EventManager.it().requestEventChain(84);
		StepUntilState(DungeonStateDungeonFinished.getNameStatic(), 60);
		GameRunner.StepUntil(delegate { return GameObject.Find("m_victoriousContinueButton") != null; }, 120, "the victory screen");
		GameRunner.Tap("m_victoriousContinueButton");
		StepUntilState(DungeonEventRewardXP.getNameStatic(), 30);
		GameRunner.StepUntil(delegate { return GameObject.Find("m_continueButton") != null && GameObject.Find("m_continueButton").GetComponent<UIWidget>().alpha > 0; }, 300, "the combat report's continue");
		GameRunner.Tap("m_continueButton");
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is MetaGameController; }, 300, "the map");

		// The XP earned in the dungeon moves to the warrior's XP on leaving, which leaves the
		// dungeon XP at 0.
		Assert.Equal(xpBefore + xpAwarded, partyWarrior.getMetadata().getXP());
		Assert.Equal(0, partyWarrior.getMetadata().getDungeonXP());
		Assert.True(GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder).objectForKey("was_success").boolValue());
	}
}
