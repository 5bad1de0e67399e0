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
		Unit monster = SpawnMonsterNextTo(warrior, 1, 40);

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
			warrior.setAttacksRemaining(1);
			Dungeon.it().tapWorldPos(warrior.getPosition());
			GameRunner.Step(2);
			Assert.True(warrior.isDisplayingOptions(), "the tapped warrior shows no options");
			// the first tap on the monster makes it the target, the second attacks it
			Dungeon.it().tapWorldPos(monster.getPosition());
			GameRunner.StepUntil(delegate { return Choreographer.it().isIdle(); }, 60, "the warrior turning");
			Dungeon.it().tapWorldPos(monster.getPosition());
			GameRunner.Step(2);
			StrikeOnAnimationEvent(warrior);
			GameRunner.StepUntil(delegate { return warrior.isIdle() && Dungeon.it().isIdle() && Choreographer.it().isIdle(); }, 300, "the attack's end");
			Assert.Equal(0, warrior.getAttacksRemaining());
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
		for (int frame = 0; frame < 600 && Dungeon.it().getState().getNameDungeonState() == DungeonStateEnemyTurn.getNameStatic(); ++frame)
		{
			for (int i = 0; i < monsters.getUnitCount(); ++i)
			{
				if (monsters.getUnit(i).getTopState() is IUnitSkillAttack)
				{
					Choreographer.it().requestAnimationEvent(new AnimationEvent(eAnimationEventType.eAnimationEventStateAction, 0.0f, "hit"), monsters.getUnit(i));
				}
			}
			GameRunner.Step(1);
		}
		for (int i = 0; i < monsters.getUnitCount(); ++i) Console.WriteLine("DBG m" + i + " top " + monsters.getUnit(i).getTopState().GetType().Name + " att " + monsters.getUnit(i).getAttacksRemaining() + " steps " + monsters.getUnit(i).getStepsRemaining() + " pos " + monsters.getUnit(i).getPosition() + " was " + startPositions[i]);
		Console.WriteLine("DBG idle " + Dungeon.it().isIdle() + " ch " + Choreographer.it().isIdle() + " ev " + (EventManager.it().getCurrentEvent() != null));
		for (int i = 0; i < Dungeon.it().getPlayerUnitGroup().getUnitCount(); ++i) Console.WriteLine("DBG w" + i + " top " + Dungeon.it().getPlayerUnitGroup().getUnit(i).getTopState().GetType().Name + " idle " + Dungeon.it().getPlayerUnitGroup().getUnit(i).isIdle());
		Assert.NotEqual(DungeonStateEnemyTurn.getNameStatic(), Dungeon.it().getState().getNameDungeonState());

		// the one beside the warrior struck at it (a hit, a miss or a deflection is in its combat report)
		Assert.Equal(0, attacker.getAttacksRemaining());
		Assert.Equal(startPositions[0], attacker.getPosition());
		for (int i = 1; i < monsters.getUnitCount(); ++i)
		{
			Unit monster = monsters.getUnit(i);
			Assert.True(monster.getAttacksRemaining() == 0 || monster.getPosition() != startPositions[i], "monster " + i + " neither moved nor attacked");
		}
	}

	// A warrior whose wounds fall to zero dies: the death state takes it off the board.
	[Fact]
	public void WarriorReducedToZeroWoundsDies()
	{
		EnterDungeon();
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		Unit warrior = Dungeon.it().getPlayerUnitGroup().getUnit(0);
		Unit monster = SpawnMonsterNextTo(warrior, 1, 0);
		int wounds = warrior.getWounds();

		CombatManager.it().applyDamage(monster, warrior, (uint)(wounds - 1));
		Assert.Equal(1, warrior.getWounds());
		Assert.True(warrior.isAlive());

		CombatManager.it().applyDamage(monster, warrior, 1);
		Assert.Equal(0, warrior.getWounds());
		Assert.True(warrior.getTopState() is UnitStateDeath, "top state " + warrior.getTopState().GetType().Name);
		GameRunner.StepUntil(delegate { return !warrior.isPlaced(); }, 300, "the dead warrior off the board");
		Assert.False(warrior.isAlive());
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

	// the minis are blank placeholders whose animations have no clips: the attack animation's action event, which the
	// mini sends through the choreographer when its clip reaches it, is sent here
	private static void StrikeOnAnimationEvent(Unit unit)
	{
		for (int frame = 0; frame < 60 && unit.getTopState() is IUnitSkillAttack; ++frame)
		{
			Choreographer.it().requestAnimationEvent(new AnimationEvent(eAnimationEventType.eAnimationEventStateAction, 0.0f, "hit"), unit);
			GameRunner.Step(1);
		}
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
