/*
 * Runs the adventurers' guild screen of a settlement: one warrior picker per view placed in the
 * editor, created on push and torn down on pop. The pickers call back into this class. A party
 * member with a nonzero level is saved as retired and removed from the party. A warrior not yet in
 * the party is built from its database row and added with its starting items and abilities. A
 * locked warrior opens the in-app purchase overlay for its expansion pack. After each change, and
 * when a purchase ends, every picker is refreshed.
 */
using System;
using ExtensionMethods;

// the adventurers' guild: recruit the warriors the party lacks, retire those who have served
public class SettlementAdventurersGuild : SettlementLocationController, PartyWarriorSelectDelegate, OverlayIAPDelegate
{
	/// <summary>
	/// Container views set in the editor; once sorted, their order decides which warrior each view
	/// holds.
	/// </summary>
	private NSArray<UIView> m_selectViews;//IBOutlet

	private NSMutableArray m_partyWarriorSelects;

	public override object initSettlementLocation()
	{
		base.initSettlementLocation();

		m_partyWarriorSelects = new NSMutableArray();

		// Warriors are sorted to view tags which were set in the editor
		m_selectViews.Sort(UIView.compareTag);

		return this;
	}

	public override WQSettlementLocation getSettlementLocationID()
	{
		return WQSettlementLocation.eWQSettlementLocationAdventurersGuild;
	}

	public override void onPush()
	{
		base.onPush();

		// Warrior types start at 1 and skip 0, the None type, so after sorting the view with the
		// lowest tag gets type 1, the next type 2, and the number of views bounds which warriors
		// are offered.
		int i = 1;
		foreach (UIView view in m_selectViews)
		{
			PartyWarriorSelect warriorSelect = (PartyWarriorSelect)new PartyWarriorSelect().initWithWarrior((WQWarriorType)i);
			warriorSelect.delegateVar = this;
			warriorSelect.setMode(PartyWarriorSelectMode.eAdventurersGuildMode);
			view.addSubview(warriorSelect.view);
			// The pickers are kept so that onPop can remove them and refresh can reach them.
			m_partyWarriorSelects.addObject(warriorSelect);
			i++;
		}
	}

	public override void onPop()
	{
		base.onPop();

		// Each picker's view leaves its container and the picker is released before the list is
		// emptied, so the next push starts with no pickers.
		foreach (PartyWarriorSelect warriorSelect in m_partyWarriorSelects)
		{
			warriorSelect.view.removeFromSuperview();
			warriorSelect.release();
		}
		m_partyWarriorSelects.removeAllObjects();
	}

	private void refresh()
	{
		foreach (PartyWarriorSelect warriorSelect in m_partyWarriorSelects)
		{
			warriorSelect.refresh();
		}
	}

	// a warrior of the party: one who has gained a level may retire
	public void onSelected(WQWarriorType warriorType)
	{
		Party party = Adventure.it().getParty();
		Unit warriorUnit = party.getWarriorUnitFromAdventure(warriorType);
		// With no unit, or a unit at level 0, the press is ignored and nothing is saved.
		if (warriorUnit == null || warriorUnit.getLevel() == 0)
		{
			return;
		}

		// The unit is saved as retired while it is still in the party, and only then removed.
		GlobalMembersWarriorHelper.SaveRetiredWarrior(warriorUnit);
		party.killWarrior(warriorType);

		refresh();
		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_option, eAudioChannel.eAudioChannelUI);
	}

	public void onSelectedButNotInParty(WQWarriorType warriorType)
	{
		// A warrior who is already in the party is not recruited again.
		if (Adventure.it().getParty().getWarriorUnitFromAdventure(warriorType) != null)
		{
			return;
		}

		NSMutableDictionary dictionary = new NSMutableDictionary();
		// The HeroTypes row is found by the warrior type's integer value, which is formatted with
		// %i, and the first value of the result is used as csID.
		SQLResult result = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT csID FROM HeroTypes WHERE id=%i", warriorType)));
		GlobalMembersWarriorHelper.CreateWarriorUnitDictionary(dictionary, null, warriorType, result.intForColumnIndex(0));
		Unit warriorUnit = new Unit(dictionary);
		// The dictionary is released once the unit has been built from it.
		dictionary.release();
		// The unit joins the party before it gets its starting items and abilities.
		Adventure.it().getParty().addWarriorUnit(warriorType, warriorUnit);
		GlobalMembersWarriorHelper.GiveUnitStartingItemsAndAbilities(warriorUnit);

		refresh();
		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_option, eAudioChannel.eAudioChannelUI);
	}

	public void onSelectedButNotUnlocked(WQWarriorType warriorType)
	{
		WQExpansionPack pack;
		// Each lockable warrior maps to one expansion pack; any other type returns without opening
		// the overlay or playing a sound.
		switch (warriorType)
		{
		case WQWarriorType.eWQWarriorDwarfTrollslayer:
			pack = WQExpansionPack.eWQExpansionPackFirst;
			break;
		case WQWarriorType.eWQWarriorWarriorPriest:
			pack = WQExpansionPack.eWQExpansionPackWarriorPriest;
			break;
		case WQWarriorType.eWQWarriorArchMage:
			pack = WQExpansionPack.eWQExpansionPackArchMage;
			break;
		case WQWarriorType.eWQWarriorBrightWizard:
			pack = WQExpansionPack.eWQExpansionPackBrightWizard;
			break;
		case WQWarriorType.eWQWarriorShadowWarrior:
			pack = WQExpansionPack.eWQExpansionPackShadowWarrior;
			break;
		case WQWarriorType.eWQWarriorOgreIrongut:
			pack = WQExpansionPack.eWQExpansionPackOgreIrongut;
			break;
		case WQWarriorType.eWQWarriorWitchHunter:
			pack = WQExpansionPack.eWQExpansionPackWitchHunter;
			break;
		default:
			return;
		}

		OverlayIAP iap = (OverlayIAP)OverlayManager.it().getComponent(OverlayComponentType.eOverlayIAP);
		// This class becomes the overlay's delegate, so onIAPFinished refreshes the pickers when
		// the purchase screen is done.
		iap.iapDelegate = this;
		iap.showScreenOnSelectedItem(pack);
		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_option, eAudioChannel.eAudioChannelUI);
	}

	public void onIAPFinished()
	{
		refresh();
	}
}
