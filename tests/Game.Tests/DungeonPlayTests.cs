using System;
using UnityEngine;
using Xunit;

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

	// A warrior's melee attack: a hit takes (damage dice + strength), less 5% a point of the target's toughness, off
	// the target's wounds; a miss takes nothing.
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
		int lowest = (int)((DiceMaths.it().getResultFromString(attack.getBaseDamage(), DiceRollMode.eDiceRollMinimum) + strength) * toughness);
		int highest = (int)((DiceMaths.it().getResultFromString(attack.getBaseDamage(), DiceRollMode.eDiceRollMaximum) + strength) * toughness);

		int hits = 0;
		for (int attempt = 0; attempt < 12 && hits == 0; ++attempt)
		{
			int woundsBefore = monster.getWounds();
			AttackOnce(warrior, monster);
			int lost = woundsBefore - monster.getWounds();
			if (lost != 0)
			{
				Assert.InRange(lost, lowest, highest);
				hits++;
			}
		}
		Assert.True(hits > 0, "twelve attacks and no hit");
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
		for (int frame = 0; frame < 600 && Dungeon.it().getState().getNameDungeonState() == DungeonStateEnemyTurn.getNameStatic(); ++frame)
		{
			for (int i = 0; i < monsters.getUnitCount(); ++i)
			{
				Unit monster = monsters.getUnit(i);
				if (monster.getTopState() is IUnitSkillAttack)
				{
					attacked[i] = true;
					Choreographer.it().requestAnimationEvent(new AnimationEvent(eAnimationEventType.eAnimationEventStateAction, 0.0f, "hit"), monster);
				}
				moved[i] |= monster.getPosition() != startPositions[i];
			}
			GameRunner.Step(1);
		}
		for (int i = 0; i < monsters.getUnitCount(); ++i) Console.WriteLine("DBG m" + i + " f " + monsters.getUnit(i).getFacing() + " tf " + monsters.getUnit(i).getTargetFacing() + " top " + monsters.getUnit(i).getTopState().GetType().Name + " att " + monsters.getUnit(i).getAttacksRemaining() + " steps " + monsters.getUnit(i).getStepsRemaining() + " pos " + monsters.getUnit(i).getPosition() + " alive " + monsters.getUnit(i).isAlive());
		for (int i = 0; i < monsters.getUnitCount(); ++i) { var st = monsters.getUnit(i).getTopState(); if (st is UnitSkillMoveST) { var bf = System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.Public; var t = typeof(UnitSkillMoveST); AssetHandle an = (AssetHandle)t.GetField("m_animation", bf).GetValue(st); float inf = (float)t.GetField("m_initialFacing", bf).GetValue(st);
			Console.WriteLine("DBG stuck unit " + monsters.getUnit(i).GetHashCode() + " anim " + (an != null) + " valid " + (an != null && an.isValid()) + " same " + (monsters.getUnit(i).getCurrentAnimation() == an) + " init " + inf + " facing " + monsters.getUnit(i).isFacing(inf) + " prog " + t.GetField("m_splineProgress", bf).GetValue(st) + " path " + ((UnitSkillMoveST)st).getPath().Count); } }
		{ var q = typeof(Choreographer).GetField("m_queue", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance); var ca = typeof(Choreographer).GetField("m_currentAction", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance);
		Console.WriteLine("DBG idle " + Dungeon.it().isIdle() + " q " + ((System.Collections.ICollection)q.GetValue(Choreographer.it())).Count + " cur " + ca.GetValue(Choreographer.it()) + " ev " + (EventManager.it().getCurrentEvent() != null)); 
		for (int i = 0; i < Dungeon.it().getPlayerUnitGroup().getUnitCount(); ++i) Console.WriteLine("DBG w" + i + " top " + Dungeon.it().getPlayerUnitGroup().getUnit(i).getTopState().GetType().Name + " idle " + Dungeon.it().getPlayerUnitGroup().getUnit(i).isIdle() + " idling " + Dungeon.it().getPlayerUnitGroup().getUnit(i).isIdling()); }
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

		CombatManager.it().applyDamage(warrior, monster, (uint)monster.getWounds());
		Assert.False(monster.isAlive());
		Assert.True(monster.getTopState() is UnitStateDeath, "the monster's top state is " + monster.getTopState().GetType().Name);
		StepPlayingAnimationEvents(delegate { return !monster.isPlaced(); }, 60, "the dead monster off the board");
		Assert.Equal(1, CombatManager.it().getKillCountForUnit(warrior));

		int wounds = warrior.getWounds();
		CombatManager.it().applyDamage(null, warrior, (uint)(wounds - 1));
		Assert.Equal(1, warrior.getWounds());
		Assert.True(warrior.isAlive() && warrior.isStanding());
		CombatManager.it().applyDamage(null, warrior, 1);
		Assert.Equal(0, warrior.getWounds());
		Assert.False(warrior.isAlive());
		Assert.False(warrior.isStanding());
		Assert.True(warrior.isPlaced());
		GameRunner.Step(5);
		Assert.Equal(DungeonStatePlayerTurn.getNameStatic(), Dungeon.it().getState().getNameDungeonState());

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
		CombatManager.it().startCombat();

		for (int attempt = 0; attempt < 20 && monster.isPlaced(); ++attempt)
		{
			AttackOnce(warrior, monster);
		}
		Assert.False(monster.isPlaced(), "twenty attacks and the monster still stands");
		GameRunner.StepUntil(delegate { return !CombatManager.it().getInCombat(); }, 60, "the end of the fight");
		Assert.Equal(1, CombatManager.it().getKillCountForUnit(warrior));

		// the way out
		EventManager.it().requestEventChain(84);
		StepUntilState(DungeonStateDungeonFinished.getNameStatic(), 60);
		GameRunner.StepUntil(delegate { return GameObject.Find("m_victoriousContinueButton") != null; }, 120, "the victory screen");
		GameRunner.Tap("m_victoriousContinueButton");
		StepUntilState(DungeonEventRewardXP.getNameStatic(), 30);
		GameRunner.StepUntil(delegate { return GameObject.Find("m_continueButton") != null && GameObject.Find("m_continueButton").GetComponent<UIWidget>().alpha > 0; }, 300, "the combat report's continue");
		GameRunner.Tap("m_continueButton");
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is MetaGameController; }, 300, "the map");

		Assert.Equal(xpBefore + xpAwarded, partyWarrior.getMetadata().getXP());
		Assert.Equal(0, partyWarrior.getMetadata().getDungeonXP());
		Assert.True(GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder).objectForKey("was_success").boolValue());
	}

	// brings the monsters of a MonsterTable row in through the dungeon's spawn event and puts the first on the tile beside
	// the unit (with the wounds given, when not 0)
	private static Unit SpawnMonsterNextTo(Unit unit, int monsterTableID, int wounds)
	{
		WQDenizen denizen = WQDenizen.eWQDenizenOrcsGoblins;
		NSMutableArray groups = new MonsterTable().requestMonstersWithMonsterTableID(monsterTableID, ref denizen);
		if (wounds != 0)
		{
			NSMutableDictionary unitDict = (NSMutableDictionary)((NSMutableArray)((NSMutableDictionary)groups.objectAtIndex(0)).objectForKey("units")).objectAtIndex(0);
			((NSMutableDictionary)unitDict.objectForKey("charactersheet")).setObjectforKey(NSNumber.numberWithInt(wounds), "6");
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
		int groupCount = Dungeon.it().getUnitGroupCount();
		Dungeon.it().pushState(DungeonStateFactory.it().createObject(spawn));
		Unit monster = Dungeon.it().getUnitGroup(groupCount).getUnit(0);

		DungeonTile beside = unit.getRandomAdjacentEmptyTile();
		Assert.True(beside != null, "no empty tile beside " + unit.getName());
		((StandST)monster.getStand()).removeFromBoard();
		((StandST)monster.getStand()).placeOnBoard(beside);
		GameRunner.StepUntil(delegate { return GameObject.Find("continueButton") != null || Dungeon.it().getState().getNameDungeonState() != DungeonEventSpawnUnits.getNameStatic(); }, 60, "the spawn summary");
		if (Dungeon.it().getState().getNameDungeonState() == DungeonEventSpawnUnits.getNameStatic())
		{
			GameRunner.Tap("continueButton");
		}
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 100);
		GameRunner.StepUntil(delegate { return Dungeon.it().isIdle() && Choreographer.it().isIdle(); }, 100, "the dungeon idle");
		return monster;
	}

	// the player's attack: a tap on the warrior shows its options, a first tap on the monster makes it the target, a
	// second attacks it (the warrior is given one attack again first, and its options are shown afresh)
	private static void AttackOnce(Unit warrior, Unit monster)
	{
		warrior.setAttacksRemaining(1);
		warrior.stopDisplayingOptions();
		Dungeon.it().tapWorldPos(warrior.getPosition());
		GameRunner.Step(2);
		Assert.True(warrior.isDisplayingOptions(), "the tapped warrior shows no options");
		Dungeon.it().tapWorldPos(monster.getPosition());
		GameRunner.StepUntil(delegate { return Choreographer.it().isIdle(); }, 60, "the warrior turning");
		Dungeon.it().tapWorldPos(monster.getPosition());
		GameRunner.Step(2);
		StepPlayingAnimationEvents(delegate { return warrior.isIdle() && Dungeon.it().isIdle() && Choreographer.it().isIdle(); }, 300, "the attack's end");
		Assert.Equal(0, warrior.getAttacksRemaining());
	}

	// the minis are blank placeholders whose animations have no clips: the action events an attack or a death waits
	// for, which a mini sends through the choreographer when its clip reaches them, are sent here each frame
	private static void StepPlayingAnimationEvents(Func<bool> condition, int maxFrames, string what)
	{
		for (int frame = 0; frame < maxFrames && !condition(); ++frame)
		{
			for (int g = 0; g < Dungeon.it().getUnitGroupCount(); ++g)
			{
				UnitGroup group = Dungeon.it().getUnitGroup(g);
				for (int i = 0; group != null && i < group.getUnitCount(); ++i)
				{
					Unit unit = group.getUnit(i);
					if (unit.getTopState() is IUnitSkillAttack || unit.getTopState() is UnitStateDeath)
					{
						Choreographer.it().requestAnimationEvent(new AnimationEvent(eAnimationEventType.eAnimationEventStateAction, 0.0f, "hit"), unit);
					}
				}
			}
			GameRunner.Step(1);
		}
		Assert.True(condition(), "Not reached within " + maxFrames + " frames: " + what);
	}

	private static void StepUntilState(string stateName, int maxFrames)
	{
		GameRunner.StepUntil(delegate { return Dungeon.it().getState() != null && Dungeon.it().getState().getNameDungeonState() == stateName; }, maxFrames,
			"the dungeon state " + stateName + " (now " + (Dungeon.it().getState() != null ? Dungeon.it().getState().getNameDungeonState() : "none") + ")");
	}

	// a new game, the map, and the red dungeon beside the start entered with the whole party through the party select
	private static void EnterDungeon()
	{
		GameRunner.BootToOpeningScreen();
		SaveGameManager.it().setActiveSlot(0);
		NSMutableDictionary dictionary = new NSMutableDictionary();
		dictionary.setObjectforKey("Dungeon Party", "name");
		dictionary.setObjectforKey(NSNumber.numberWithInt((int)eDifficulty.eDifficultyCasual), "difficulty");
		AchievementManager.it().createNewGame(dictionary);
		Adventure.initialise();
		Adventure.it().createNewGame(dictionary, false);
		Adventure.it().initialiseDependencies();

		GameControl.it().swapGameView(new GameViewInit("MetaGameController", "StandardLoadingController", GameViewOptions.optionsWithName("Meta Game Controller")), 0.0f);
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is MetaGameController && MapScreen.isActive(); }, 300, "the map");
		GameRunner.Step(30);
		MapScreen.it().pushState(MetaGameStateFactory.it().createObject("dungeon_enter"));
		GameRunner.StepUntil(delegate { return GameObject.Find("m_readyButton") != null; }, 100, "the party select");
		GameRunner.Tap("m_readyButton");
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is DungeonController && Dungeon.isActive() && Dungeon.it().getState() != null; }, 300, "the dungeon");
	}
}
