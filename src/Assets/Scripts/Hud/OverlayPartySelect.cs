/*
 * Builds the party selection overlay. On show it creates one PartyWarriorSelect per editor-placed
 * slot, assigning warrior types 1, 2, 3 and so on in tag order, and puts the tiles in a horizontal
 * scroller. Each tile reports taps back through the delegate methods here, which recruit warriors
 * into the adventure party, send locked ones to the IAP overlay, or simply refresh. refresh
 * redraws every tile and enables the ready button only when the dungeon party has at least one
 * member. hide tears the tiles down so the next show builds fresh ones.
 */
using System;
using ExtensionMethods;

using Object = UnityEngine.Object;

public class OverlayPartySelect : OverlayComponent, OverlayIAPDelegate, PartyWarriorSelectDelegate
{
	/// <summary>
	/// Slot views from the layout; sorting them by tag in init lets the show loop's counter map
	/// each slot to a fixed warrior type.
	/// </summary>
	private NSArray<UIView> m_selectViews;
	private ELROREL.UIButton m_readyButton;
	private ELROREL.UIScrollView m_scroller;
	private UIView m_viewToScroll;
	/// <summary>
	/// Tiles created by show and released and emptied by hide; refresh walks this list to redraw
	/// each tile.
	/// </summary>
	private NSMutableArray m_partyWarriorSelects;

	public OverlayPartySelect()
	{
	}

	public virtual void onReadyPressed()
	{
		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_option, eAudioChannel.eAudioChannelUI);
		// Hands off to the meta game action system; what follows party selection is decided there.
		MetaGameActionManager.it().onAction(new MetaGameActionBasic("party_selected"));
	}

	public virtual void onMoreWarriorsPressed()
	{
		OverlayIAP iap = (OverlayIAP)OverlayManager.it().getComponent(OverlayComponentType.eOverlayIAP);
		// Setting the delegate before showing lets onIAPFinished refresh the tiles when the
		// purchase screen finishes, so newly bought warriors show as unlocked.
		iap.iapDelegate = this;
		iap.showScreen();

		NSMutableDictionary dict = NSMutableDictionary.dictionaryWithObjectsAndKeys("Party Select", "Origin", null);
	}

	private void dealloc() //override
	{
		base.dealloc();
	}

	//@Override
	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
	{
		base.initWithViewofType(view, theType);

		this.name = "Party Select";
		this.showAnimation = OverlayAnimation.eOverlayAnimationFade;
		this.hideAnimation = OverlayAnimation.eOverlayAnimationFade;
		this.showAnimationDuration = 1;
		this.hideAnimationDuration = 1;

		m_partyWarriorSelects = new NSMutableArray();

		// Warriors are sorted to view tags which were set in the editor
		m_selectViews.Sort(UIView.compareTag);

		// Set the width of the clip region
		CGRect fullFrame = UIViewController.getFullscreenAspectCorrectFrame();
		// Keeps the panel's existing clip x, y and height and only widens it to the full
		// aspect-corrected screen width.
		m_scroller.unityPanel.SetRect(m_scroller.unityPanel.baseClipRegion.x, m_scroller.unityPanel.baseClipRegion.y, fullFrame.size.width, m_scroller.unityPanel.baseClipRegion.w);

		return this;
	}

	//@Override
	public override void show()
	{
		base.show();

		// Warrior types start at 1, so the first sorted slot gets type 1 and the second gets type
		// 2; the slot count must not exceed the warrior types defined.
		int i = 1;
		foreach (UIView view in m_selectViews)
		{
			var warriorSelect = ((PartyWarriorSelect)new PartyWarriorSelect().initWithWarrior((WQWarriorType)i));
			// The drag component forwards drags on the tile button to the scroller, so swiping
			// over a tile still scrolls the list.
			UIDragScrollView scrollView = warriorSelect.m_button.unityButton.gameObject.AddComponent<UIDragScrollView>();
			scrollView.scrollView = m_scroller.unityPanel.GetComponent<UIScrollView>();
			warriorSelect.delegateVar = this;
			view.addSubview(warriorSelect.view);
			m_partyWarriorSelects.addObject(warriorSelect);
			i++;
		}
		// Content size comes from the scrolled view's frame, and the offset resets to the left
		// edge on each show.
		m_scroller.addSubview(m_viewToScroll);
		m_scroller.contentSize = m_viewToScroll.frame.size;
		m_scroller.contentOffset = new UnityEngine.Vector2(0, 0);

		this.refresh();
	}

	//@Override
	public override void hide()
	{
		base.hide();

		// The scrolled view is detached and every tile released before the list is cleared, so the
		// next show starts from an empty list rather than adding to the old tiles.
		m_viewToScroll.removeFromSuperview();
		foreach (PartyWarriorSelect warriorSelect in m_partyWarriorSelects)
		{
			if (warriorSelect != null)
			{
				warriorSelect.view.removeFromSuperview();

				// NSMutableArray owns its members. release() once each will be ok here
				warriorSelect.release();
			}
		}

		m_partyWarriorSelects.removeAllObjects();
	}

	//@Override
	public override void gameUpdate(float timeStep)
	{
	}

	public void onIAPFinished()
	{
		refresh();
	}

	// private
	private void refresh()
	{
		foreach (PartyWarriorSelect warriorSelect in m_partyWarriorSelects)
		{
			if (warriorSelect != null)
			{
				warriorSelect.refresh();
			}
		}

		// A dungeon party count of 0 disables the ready button and dims it to half alpha; any
		// count above 0 restores full alpha.
		int count = Adventure.it().getParty().getDungeonPartyCount();
		m_readyButton.enabled = count > 0;
		m_readyButton.alpha = ((count > 0) ? 1.0f : 0.5f);
	}

	public void onSelected(WQWarriorType warriorType)
	{
		refresh();
		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_map_select_location, eAudioChannel.eAudioChannelUI);
	}

	public void onSelectedButNotInParty(WQWarriorType warriorType)
	{
		// A warrior already in the adventure is left alone; this path only recruits new ones.
		Unit warriorUnit = Adventure.it().getParty().getWarriorUnitFromAdventure(warriorType);
		if (warriorUnit != null)
		{
			// already exists in the party!
			return;
		}

		// Each purchasable warrior is gated by its expansion pack, repeating the tile's unlock
		// rule so an unbought warrior is not recruited here.
		if (warriorType == WQWarriorType.eWQWarriorDwarfTrollslayer && !Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackFirst))
		{
			// locked dwarf trollslayer
			return;
		}

		if (warriorType == WQWarriorType.eWQWarriorWarriorPriest && !Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackWarriorPriest))
		{
			// locked warrior priest
			return;
		}

		if (warriorType == WQWarriorType.eWQWarriorArchMage && !Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackArchMage))
		{
			// locked arch mage
			return;
		}

		if (warriorType == WQWarriorType.eWQWarriorBrightWizard && !Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackBrightWizard))
		{
			// locked bright wizard
			return;
		}

		if (warriorType == WQWarriorType.eWQWarriorShadowWarrior && !Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackShadowWarrior))
		{
			// locked shadow warrior
			return;
		}

		if (warriorType == WQWarriorType.eWQWarriorOgreIrongut && !Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackOgreIrongut))
		{
			// locked ogre
			return;
		}

		if (warriorType == WQWarriorType.eWQWarriorWitchHunter && !Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackWitchHunter))
		{
			// locked witch hunter
			return;
		}

		NSMutableDictionary dictionary = new NSMutableDictionary();
		// Looks up the hero type's csID and builds a unit dictionary from it and the warrior type.
		// The unit is created from that dictionary, which is released straight away. The unit is
		// added to the party and then given its starting items and abilities.
		SQLResult result = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT csID FROM HeroTypes WHERE id=%i", warriorType)));
		GlobalMembersWarriorHelper.CreateWarriorUnitDictionary(dictionary, null, warriorType, result.intForColumnIndex(0));
		warriorUnit = new Unit(dictionary);
		dictionary.release();
		Adventure.it().getParty().addWarriorUnit(warriorType, warriorUnit);
		GlobalMembersWarriorHelper.GiveUnitStartingItemsAndAbilities(warriorUnit);

		refresh();
		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_option, eAudioChannel.eAudioChannelUI);
	}

	public void onSelectedButNotUnlocked(WQWarriorType warriorType)
	{
		OverlayIAP iap = (OverlayIAP)OverlayManager.it().getComponent(OverlayComponentType.eOverlayIAP);
		iap.iapDelegate = this;

		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_option, eAudioChannel.eAudioChannelUI);

		// Maps the warrior to the expansion pack that unlocks it, so the IAP screen opens on that
		// item; any other warrior returns after only the sound has played.
		if (warriorType == WQWarriorType.eWQWarriorArchMage)
		{
			iap.showScreenOnSelectedItem(WQExpansionPack.eWQExpansionPackArchMage);
		}
		else if (warriorType == WQWarriorType.eWQWarriorDwarfTrollslayer)
		{
			iap.showScreenOnSelectedItem(WQExpansionPack.eWQExpansionPackFirst);
		}
		else if (warriorType == WQWarriorType.eWQWarriorWarriorPriest)
		{
			iap.showScreenOnSelectedItem(WQExpansionPack.eWQExpansionPackWarriorPriest);
		}
		else if (warriorType == WQWarriorType.eWQWarriorBrightWizard)
		{
			iap.showScreenOnSelectedItem(WQExpansionPack.eWQExpansionPackBrightWizard);
		}
		else if (warriorType == WQWarriorType.eWQWarriorShadowWarrior)
		{
			iap.showScreenOnSelectedItem(WQExpansionPack.eWQExpansionPackShadowWarrior);
		}
		else if (warriorType == WQWarriorType.eWQWarriorOgreIrongut)
		{
			iap.showScreenOnSelectedItem(WQExpansionPack.eWQExpansionPackOgreIrongut);
		}
		else if (warriorType == WQWarriorType.eWQWarriorWitchHunter)
		{
			iap.showScreenOnSelectedItem(WQExpansionPack.eWQExpansionPackWitchHunter);
		}
		else
		{
			return;
		}

		NSMutableDictionary dict = NSMutableDictionary.dictionaryWithObjectsAndKeys("Party Select", "Origin", null);
	}
}
