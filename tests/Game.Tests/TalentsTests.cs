using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using static DungeonRunner;

// The talents and skills: every class that registers with UnitTalentFactory is made from a Talents row of the game's
// database, as the game makes them.
public class TalentsTests
{
	// Every Talents row builds (TalentManager reads it, the class's converter turns p1..pN into its dictionary, the
	// factory makes it) a talent that answers to the row's base_talent_name; together the rows make every talent class.
	[Fact]
	public void EveryTalentClassIsMadeFromATalentsRow()
	{
		GameRunner.BootToOpeningScreen();
		// the adventure holds the talent manager (OpeningScreenController starts it so when a game is begun)
		Adventure.initialise();
		Adventure.it().initialiseDependencies();

		SQLResult rows = new SQLResult(Database.it().queryDatabase("SELECT id, base_talent_name FROM Talents"));
		HashSet<Type> made = new HashSet<Type>();
		List<string> failures = new List<string>();
		for (int row = 0; row < rows.getRowCount(); ++row)
		{
			int id = rows.intForColumn(row, "id");
			string typeName = rows.stringForColumn(row, "base_talent_name");
			try
			{
				IUnitTalent talent = GlobalMembersDungeonHelper.createTalentWithID(id);
				if (talent == null || !talent.respondsToIUnitTalent(typeName))
				{
					failures.Add(id + " " + typeName + ": " + (talent == null ? "not made" : "made as " + talent.getNameIUnitTalent()));
					continue;
				}
				made.Add(talent.GetType());
			}
			catch (Exception e)
			{
				failures.Add(id + " " + typeName + ": " + e.GetType().Name + " " + e.Message);
			}
		}
		Assert.True(failures.Count == 0, "rows that do not build:\n" + string.Join("\n", failures));

		foreach (Type type in typeof(UnitTalentFactory).Assembly.GetTypes())
		{
			if (RegistersWithTheFactory(type) && !MadeFromDictionariesOnly(type))
			{
				Assert.True(made.Contains(type), "no Talents row makes " + type.Name);
			}
		}
	}

	// In a warrior's hands: every talent of the [talents] rows on one warrior (663 is their webbed state), who strikes a
	// monster beside him once with each primary attack; the web is the monster's attack. The enemies' turn and the next
	// turn's power phase and player turn then run every talent's turn and attack hooks.
	[Fact]
	public void EveryTalentRunsInAWarriorsHandsThroughATurn()
	{
		EnterDungeon();
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		Unit warrior = Dungeon.it().getPlayerUnitGroup().getUnit(0);
		Unit monster = SpawnMonsterNextTo(warrior, 255, 200);
		Unit partyWarrior = Adventure.it().getParty().getWarriorUnitFromAdventure(warrior.getMetadata().getWarriorTypeID());
		Assert.True(partyWarrior.getTalent(UnitTalentInventory.getNameStatic()) is UnitTalentInventory);
		Assert.True(warrior.getTalent(UnitTalentGetHit.getNameStatic()) is UnitTalentGetHit);

		SQLResult rows = new SQLResult(Database.it().queryDatabase("SELECT id, base_talent_name FROM Talents WHERE id >= 3000 AND id < 3200 OR id = 663"));
		List<IUnitSkillAttack> primaryAttacks = new List<IUnitSkillAttack>();
		for (int row = 0; row < rows.getRowCount(); ++row)
		{
			int id = rows.intForColumn(row, "id");
			IUnitTalent talent = GlobalMembersDungeonHelper.createTalentWithID(id);
			IUnitSkillAttack attack = talent as IUnitSkillAttack;
			if (talent is UnitSkillWeb)
			{
				// the spiders' web strikes at the target their turn picks: the monster's attack
				monster.getAttackSkill().removeFromUnit();
				talent.addToUnitPermanent(monster);
				Assert.True(monster.getAttackSkill() == talent);
				continue;
			}
			if (attack != null && attack.isPrimaryAttack() && attack.respondsToIUnitTalent(IUnitSkillAttack.getNameStatic()))
			{
				primaryAttacks.Add(attack);
				continue;
			}
			talent.addToUnitPermanent(warrior);
			Assert.True(warrior.getTalentWithID(id) == talent, rows.stringForColumn(row, "base_talent_name") + " is not on the warrior");
		}

		// a unit has one primary attack: the warrior strikes once with each in his own's place
		IUnitSkillAttack ownAttack = warrior.getAttackSkill();
		ownAttack.removeFromUnit();
		foreach (IUnitSkillAttack attack in primaryAttacks)
		{
			attack.addToUnit(warrior);
			Assert.True(warrior.getAttackSkill() == attack, attack.getNameIUnitTalent() + " is not the warrior's attack");
			AttackOnce(warrior, monster);
			attack.removeFromUnit();
		}
		ownAttack.addToUnit(warrior);
		AttackOnce(warrior, monster);

		GameRunner.StepUntil(delegate { return GameObject.Find("m_endTurnButton") != null; }, 30, "the end turn button");
		GameRunner.Tap("m_endTurnButton");
		StepUntilState(DungeonStateEnemyTurn.getNameStatic(), 100);
		StepUntilState(DungeonStatePowerPhase.getNameStatic(), 600);
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		Assert.Equal(1, Dungeon.it().getTurnCount());
	}

	// Deathblow: when the warrior fells a foe, the attack asks the talent for the next foe beside him to strike; one he
	// has already struck this turn is never that foe
	[Fact]
	public void DeathblowStrikesOnAtNoFoeAlreadyStruckThisTurn()
	{
		EnterDungeon();
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		Unit warrior = Dungeon.it().getPlayerUnitGroup().getUnit(0);
		UnitTalentDeathBlow deathblow = (UnitTalentDeathBlow)GlobalMembersDungeonHelper.createTalentWithID(3051);
		deathblow.addToUnitPermanent(warrior);
		Unit struck = SpawnMonsterNextTo(warrior, 255, 200);
		Unit felled = SpawnMonsterNextTo(warrior, 255, 200);

		// the three on tiles of the room, the two monsters the only foes beside the warrior, where the deathblow carries
		// on from the felled monster to the other
		DungeonTileList roomTiles = warrior.getRoom().getTiles();
		bool placed = false;
		foreach (DungeonTile tile in roomTiles)
		{
			for (int pair = 0; pair < 64 && !placed; ++pair)
			{
				DungeonTile[] tiles = { tile, tile.getNeighbour((eDirection)(pair / 8)), tile.getNeighbour((eDirection)(pair % 8)) };
				Unit[] units = { warrior, felled, struck };
				foreach (Unit unit in units)
				{
					((StandST)unit.getStand()).removeFromBoard();
				}
				if (pair / 8 == pair % 8 || Array.Exists(tiles, delegate(DungeonTile t) { return t == null || !roomTiles.Contains(t) || t.getUnit() != null; }))
				{
					continue;
				}
				for (int i = 0; i < 3; ++i)
				{
					((StandST)units[i].getStand()).placeOnBoard(tiles[i]);
				}
				UnitList foesBeside = new UnitList();
				warrior.getListOfAdjacentEnemies(foesBeside);
				placed = foesBeside.size() == 2 && deathblow.getNextTarget(felled) == struck;
			}
		}
		Assert.True(placed, "no tiles where the deathblow carries on from one monster to the other");

		for (int attack = 0; attack < 30 && deathblow.getNumTargets() == 0; ++attack)
		{
			AttackOnce(warrior, struck);
		}
		Assert.Equal(1, deathblow.getNumTargets());
		Assert.Null(deathblow.getNextTarget(felled));
	}

	private static bool RegistersWithTheFactory(Type type)
	{
		foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
		{
			if (field.FieldType == typeof(IUnitTalentRegistrar))
			{
				return true;
			}
		}
		return false;
	}

	// no row converter: the warriors' inventory and get-hit talents are built from dictionaries the game writes itself
	// (a new warrior's talents), and the abstract move skill leaves its making to its subclass (move_st)
	private static bool MadeFromDictionariesOnly(Type type)
	{
		return type == typeof(UnitTalentInventory) || type == typeof(UnitTalentGetHit) || type == typeof(IUnitSkillMove);
	}
}
