using UnityEngine;
using Xunit;
using static DungeonRunner;

// Magic and gold: the wizards' spells, the powers the party's magic points buy in the dungeon, and the wallet's checks.
public class MagicTests
{
	// A new party's grey wizard is made with his power and two spells, offered on the selected unit's talent slot (the
	// fire dart shown, the mending touch behind the slot's arrow, in its selector). Each is cast by taps for one power:
	// the touch gives a wounded companion its dice back, the dart (then chosen in the selector) is shot at a monster.
	[Fact]
	public void AWizardCastsHisTwoSpellsFromHisTalentSlot()
	{
		EnterDungeon();
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		Unit wizard = PartyWarrior(WQWarriorType.eWQWarriorGreyWizard);
		UnitSkillProjectileMagic dart = (UnitSkillProjectileMagic)wizard.getTalentWithID(3094);
		UnitSkillHealUnit touch = (UnitSkillHealUnit)wizard.getTalentWithID(3200);
		Assert.True(dart != null && touch != null, "the wizard has no spells");
		UnitTalentPowerStore power = wizard.getPowerStore();
		// Two power, one per spell. The budget adds getAdditionalPower() because the checks ask
		// only that each cast takes one from the total, not which store it comes from.
		power.setWindPower(2);
		int powerHeld = power.getWindPower() + power.getAdditionalPower();

		Unit companion = PartyWarrior(WQWarriorType.eWQWarriorFirst);
		// This leaves the companion on one wound, so after the touch getWounds() - 1 is exactly
		// what was healed: 8 wounds take 7 damage, and a heal back to 5 reads 4.
		CombatManager.it().applyDamage(null, companion, (uint)(companion.getWounds() - 1));
		int least = 0, most = 0;
		touch.getHealBounds(ref least, ref most);
		UseOn(wizard, touch, companion);
		Assert.InRange(companion.getWounds() - 1, least, most);
		Assert.Equal(powerHeld - 1, power.getWindPower() + power.getAdditionalPower());

		Unit monster = SpawnMonsterNextTo(wizard, 255, 40);
		PlaceOutOfReach(monster, wizard);
		int woundsBefore = monster.getWounds();
		UseOn(wizard, dart, monster);
		// the dart rolls to hit: a hit takes its dice, a miss nothing
		int lost = woundsBefore - monster.getWounds();
		// && binds tighter than ||, so this passes on a miss (0) or on a hit between the damage
		// string's minimum and maximum roll.
		Assert.True(lost == 0 || lost >= DiceMaths.it().getResultFromString(dart.getDamageString(), DiceRollMode.eDiceRollMinimum)
			&& lost <= DiceMaths.it().getResultFromString(dart.getDamageString(), DiceRollMode.eDiceRollMaximum), "the dart took " + lost);
		// Two casts, two power gone from the sum.
		Assert.Equal(powerHeld - 2, power.getWindPower() + power.getAdditionalPower());
	}

	// The schools of magic (the player's turn's magic button) each spend a magic point: mass resurrection raises a warrior
	// killed off the board beside the party, the strike takes its dice off every monster on the board, double loot doubles
	// the gold the next kill pays; with no point left a power is refused with the "not enough magic" box.
	[Fact]
	public void MagicPointsRaiseTheFallenStrikeTheMonstersAndDoubleTheLoot()
	{
		EnterDungeon();
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		// mass resurrection is refused on the casual difficulty a new test party plays
		Adventure.it().getAdventureHeader().setDifficulty(eDifficulty.eDifficultyAdventurer);
		Wallet wallet = Adventure.it().getParty().getWallet();
		// Three points for three powers: resurrection leaves 2, the strike 1 and double loot 0, so
		// the fourth tap is the one refused.
		wallet.setMagic(3);
		UnitGroup party = Dungeon.it().getPlayerUnitGroup();
		Unit monster = SpawnMonsterNextTo(party.getUnit(0), 255, 40);
		CombatManager.it().startCombat();
		// the monster's side has a turn (a kill pays its gold after it)
		GameRunner.StepUntil(delegate { return GameObject.Find("m_endTurnButton") != null; }, 30, "the end turn button");
		GameRunner.Tap("m_endTurnButton");
		StepUntilState(DungeonStateEnemyTurn.getNameStatic(), 100);
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		// The second warrior falls; the first stays beside the monster and makes the kill that
		// pays the loot.
		Unit fallen = party.getUnit(1);
		fallen.getGetHitTalent().killUnit(null, false);
		// Resurrection wants the warrior off the board, so the kill's animations are played out
		// first.
		StepPlayingAnimationEvents(delegate { return !fallen.isPlaced(); }, 120, "the fallen warrior off the board");

		UseMagic("m_use1");
		StepPlayingAnimationEvents(delegate { return fallen.isPlaced() && fallen.isAlive(); }, 120, "the fallen warrior raised");
		Assert.Equal(4, fallen.getWounds());
		Assert.Equal(2, wallet.getMagic());

		int woundsBefore = monster.getWounds();
		UseMagic("m_use2");
		GameRunner.StepUntil(delegate { return monster.getWounds() < woundsBefore; }, 120, "the strike");
		Assert.InRange(woundsBefore - monster.getWounds(), 1, 6);
		Assert.Equal(1, wallet.getMagic());

		UseMagic("m_use3");
		Transform schools = OverlayManager.it().getComponent(OverlayComponentType.eOverlayBuyMagic).view.unityPanel.transform;
		// Double loot is seen active on the schools' panel before the next tap, which finds no
		// point left.
		GameRunner.StepUntil(delegate { return GameRunner.FindIn(schools, "m_doubleLootActive").GetComponent<UIWidget>().alpha == 1.0f; }, 30, "double loot shown active");
		GameRunner.Tap("m_use1");
		OverlayMessageBox box = (OverlayMessageBox)OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox);
		GameRunner.StepUntil(delegate { return box.state == OverlayComponentState.eOverlayComponentShowing; }, 30, "the refusal");
		Assert.Equal(Localisation.GetLocalisedString("NOT_ENOUGH_MAGIC_POINTS"), GameRunner.FindIn(box.view.unityPanel.transform, "m_mainTextLabel").GetComponent<UILabel>().text);
		Assert.Equal(0, wallet.getMagic());
		GameRunner.TapMessageBoxButton("OK");
		GameRunner.Tap("cancelButton");

		int gold = wallet.getGold();
		CombatManager.it().applyDamage(party.getUnit(0), monster, (uint)monster.getWounds());
		StepPlayingAnimationEvents(delegate { return !monster.isPlaced(); }, 60, "the dead monster off the board");
		// Double loot pays twice the unit's value: a monster worth 15 pays 30.
		Assert.Equal(gold + 2 * GlobalMembersDungeonHelper.getUnitValue(monster.getOwner().getCSID()), wallet.getGold());
	}

	// a tap on the magic button (which answers in the player's turn with the dungeon idle), the first time's notice put
	// away, and a tap on the power's button
	private static void UseMagic(string power)
	{
		StepPlayingAnimationEvents(delegate { return GameObject.Find("magicButton") != null && Dungeon.it().isIdle() && Choreographer.it().isIdle(); }, 120, "the magic button");
		GameRunner.Tap("magicButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayBuyMagic); }, 60, "the schools of magic");
		OverlayMessageBox notice = (OverlayMessageBox)OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox);
		// The notice is answered only when it is displaying; otherwise the call goes straight to
		// the power.
		if (notice.isDisplaying())
		{
			GameRunner.StepUntil(delegate { return notice.state == OverlayComponentState.eOverlayComponentShowing; }, 30, "the first time's notice");
			GameRunner.TapMessageBoxButton("OK");
			// The box must be gone so the power's tap reaches the schools of magic.
			GameRunner.StepUntil(delegate { return !notice.isDisplaying(); }, 30, "the notice put away");
		}
		GameRunner.Tap(power);
	}

	// The training grounds and the shrine take only what the party holds: with too little gold training is refused (its
	// notice says so, a tap levels nobody) and the shrine's offering can't be made; with enough both go through.
	[Fact]
	public void TrainingAndTheShrineWantTheGoldThePartyHolds()
	{
		MapRunner.BootToSettlement("Gold Party");
		Party party = Adventure.it().getParty();
		UnitMetadata meta = party.getWarriorUnit(SettlementScreen.it().getSelectedWarrior()).getMetadata();
		meta.addXP(100);
		// One gold short: training costs 150 here, as 200 leaves 50 below.
		party.getWallet().setGold(149);
		MapRunner.EnterPlace(WQSettlementLocation.eWQSettlementLocationTrainingGrounds);
		Assert.Equal(Localisation.GetLocalisedString("NEED_MORE_GOLD_TO_LEVEL_UP"), GameObject.Find("m_levelUp").GetComponent<UILabel>().text);
		GameRunner.Tap("m_trainButton");
		// The refused tap levels nobody and takes no gold.
		Assert.Equal(0, meta.getLevel());
		Assert.Equal(149, party.getGold());
		MapRunner.LeavePlace();

		party.getWallet().setGold(200);
		MapRunner.EnterPlace(WQSettlementLocation.eWQSettlementLocationTrainingGrounds);
		GameRunner.Tap("m_trainButton");
		Assert.Equal(1, meta.getLevel());
		Assert.Equal(50, party.getGold());
		MapRunner.LeavePlace();

		// the shrine asks 75
		MapRunner.TapWarrior(party.getFullPartyArray().IndexOf((int)WQWarriorType.eWQWarriorDwarfTrollslayer));
		MapRunner.EnterPlace(WQSettlementLocation.eWQSettlementLocationTrollslayerShrine);
		Assert.False(GameObject.Find("m_actionButton").GetComponent<UIButton>().isEnabled);
		MapRunner.LeavePlace();
		// The 50 left after training plus 25 is exactly the shrine's 75, and that is enough.
		party.getWallet().addGold(25);
		MapRunner.EnterPlace(WQSettlementLocation.eWQSettlementLocationTrollslayerShrine);
		Assert.True(GameObject.Find("m_actionButton").GetComponent<UIButton>().isEnabled);
	}
}
