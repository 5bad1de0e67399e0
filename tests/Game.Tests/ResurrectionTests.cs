using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using static DungeonRunner;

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
		// Power starts at none, so the first try must be refused.
		power.setWindPower(0);
		// A cost of 1 for this caster: one wind power is exactly enough, and none is not.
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
		// The handler is private, so it is called by reflection, as the talent's button would call
		// it.
		MethodInfo onTalentActivated = typeof(OverlaySelectedUnit).GetMethod("onTalentActivated", BindingFlags.Instance | BindingFlags.NonPublic);
		onTalentActivated.Invoke(selected, new object[] { resurrect });
		GameRunner.Step(20);
		Assert.False(OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayResurrection));
		// Refused means no overlay, and the fallen stays off the board and dead.
		Assert.False(fallen.isPlaced() || fallen.isAlive());

		// one power: the overlay, cast, the fallen raised beside the caster
		power.setWindPower(1);
		onTalentActivated.Invoke(selected, new object[] { resurrect });
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayResurrection); }, 60, "the resurrection overlay");
		GameRunner.StepUntil(delegate { return GameObject.Find("castButton") != null; }, 30, "the cast button");
		GameRunner.Tap("castButton");
		StepPlayingAnimationEvents(delegate { return fallen.isPlaced() && fallen.isAlive(); }, 300, "the fallen warrior raised");
		// Two wounds: the talent's healing on rising.
		Assert.Equal(2, fallen.getWounds());
		Assert.True(IsBeside(caster, fallen), "the raised warrior is not beside the caster");
		// The cost must leave both kinds of power together at zero.
		Assert.Equal(0, power.getWindPower() + power.getAdditionalPower());
	}

	/// <summary>
	/// Checks every direction from a's tile. Both units must stand on StandST stands, or the casts
	/// throw.
	/// </summary>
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
}
