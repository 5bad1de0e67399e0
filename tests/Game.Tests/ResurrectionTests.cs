using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// The resurrection talent in the dungeon: a fallen warrior raised by another's talent through its overlay.
public class ResurrectionTests
{
	// A warrior who has learnt the resurrection talent (and holds power, as a spell-caster does) uses it when a companion
	// has fallen, by its tap on the selected unit's talent: with no power left the talent is refused and nobody rises;
	// with power the overlay shows the fallen, cast raises the chosen one beside the caster with the talent's healing,
	// and the caster's power pays the talent's cost.
	[Fact]
	public void AFallenWarriorIsRaisedByTheResurrectionTalentForItsPower()
	{
		EnterDungeon();
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		UnitGroup party = Dungeon.it().getPlayerUnitGroup();
		Unit caster = party.getUnit(0);
		Unit fallen = party.getUnit(1);
		GlobalMembersDungeonHelper.createTalentWithID(3093).addToUnitPermanent(caster);
		IUnitTalent resurrect = GlobalMembersDungeonHelper.createTalentWithID(3102);
		resurrect.addToUnitPermanent(caster);
		UnitTalentPowerStore power = caster.getPowerStore();
		Assert.True(power != null, "the caster holds no power");
		power.setWindPower(0);
		Assert.Equal(1, GlobalMembersDungeonHelper.getManaCostForTalent(caster, 3102));

		// a fight (a monster of many wounds beside the one who falls)
		SpawnMonsterNextTo(fallen, 255, 200);
		CombatManager.it().startCombat();
		// killed outright (as the spells that take a unit off the board kill it), the warrior falls and leaves the board
		fallen.getGetHitTalent().killUnit(null, false);
		StepPlayingAnimationEvents(delegate { return !fallen.isPlaced(); }, 120, "the fallen warrior off the board");
		Assert.False(fallen.isAlive());

		// no power: refused
		OverlaySelectedUnit selected = (OverlaySelectedUnit)OverlayManager.it().getComponent(OverlayComponentType.eOverlaySelectedUnit);
		MethodInfo onTalentActivated = typeof(OverlaySelectedUnit).GetMethod("onTalentActivated", BindingFlags.Instance | BindingFlags.NonPublic);
		onTalentActivated.Invoke(selected, new object[] { resurrect });
		GameRunner.Step(20);
		Assert.False(OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayResurrection));
		Assert.False(fallen.isPlaced() || fallen.isAlive());

		// one power: the overlay, cast, the fallen raised beside the caster
		power.setWindPower(1);
		onTalentActivated.Invoke(selected, new object[] { resurrect });
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayResurrection); }, 60, "the resurrection overlay");
		GameRunner.StepUntil(delegate { return GameObject.Find("castButton") != null; }, 30, "the cast button");
		GameRunner.Tap("castButton");
		StepPlayingAnimationEvents(delegate { return fallen.isPlaced() && fallen.isAlive(); }, 300, "the fallen warrior raised");
		Assert.Equal(2, fallen.getWounds());
		Assert.True(IsBeside(caster, fallen), "the raised warrior is not beside the caster");
		Assert.Equal(0, power.getWindPower() + power.getAdditionalPower());
	}

	private static bool IsBeside(Unit a, Unit b)
	{
		DungeonTile tile = ((StandST)a.getStand()).getTile();
		for (int d = 0; d < (int)eDirection.eDirectionMax; ++d)
		{
			if (tile.getNeighbour((eDirection)d) == ((StandST)b.getStand()).getTile())
			{
				return true;
			}
		}
		return false;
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

	// the action events an attack or a death waits for, which a mini sends through the choreographer when its clip
	// reaches them, are sent here each frame ahead of the clips (quicker); and the player continues past the summary
	// of monsters arriving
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
			// monsters arriving (the power phase's unexpected event) wait for the player to continue
			GameObject continueButton = GameObject.Find("continueButton");
			if (continueButton != null && Dungeon.it().getState() != null && Dungeon.it().getState().getNameDungeonState() == DungeonEventSpawnUnits.getNameStatic())
			{
				continueButton.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
			GameRunner.Step(1);
		}
		Assert.True(condition(), "Not reached within " + maxFrames + " frames: " + what + " (the dungeon in " + (Dungeon.it().getState() != null ? Dungeon.it().getState().getNameDungeonState() : "no state") + ")");
	}

	private static void StepUntilState(string stateName, int maxFrames)
	{
		StepPlayingAnimationEvents(delegate { return Dungeon.it().getState() != null && Dungeon.it().getState().getNameDungeonState() == stateName; }, maxFrames,
			"the dungeon state " + stateName);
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
