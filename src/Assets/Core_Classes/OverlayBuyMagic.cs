/*
 * Runs the screen for buying and spending magic points. show() makes this overlay the store
 * delegate and asks the store for product data. onProductDataReceived then fills m_products with
 * exactly three products in slot order and shows their prices. onTransactionPressed uses a
 * button's tag to pick a product from that array for purchase. onUsePressed spends one point on
 * one of three abilities. While m_displaying is true, gameUpdate keeps asking for the component to
 * be shown and refreshes the point count and the loot-bonus state each frame.
 */
using System;
using System.Collections.Generic;
using ELROREL;
using ExtensionMethods;

public class OverlayBuyMagic : OverlayComponent, MessageBoxDelegate, StoreDelegate
{
	private UIView m_connectingView;
	
	private ELROREL.UILabel m_appStoreConnectionLabel;
	
	private ELROREL.UILabel m_doubleLootActive;
	
	private ELROREL.UILabel m_magicAmount;
	
	private ELROREL.UILabel m_buttonLabel1;
	
	private ELROREL.UILabel m_buttonLabel2;
	
	private ELROREL.UILabel m_buttonLabel3;
	
	private ELROREL.UILabel m_useLabel1;
	
	private ELROREL.UILabel m_useLabel2;
	
	private ELROREL.UILabel m_useLabel3;
	
	private ELROREL.UIButton m_use1;
	
	private ELROREL.UIButton m_use2;
	
	private ELROREL.UIButton m_use3;
	
	private UIImageView m_useIcon3;
	
	private ELROREL.UILabel m_priceLabel1;
	
	private ELROREL.UILabel m_priceLabel2;
	
	private ELROREL.UILabel m_priceLabel3;

	/// <summary>
	/// Holds the three purchasable products, with slot i matching the buy button whose tag is i. It
	/// is only filled when all three arrive.
	/// </summary>
	private NSMutableArray<SKProduct> m_products;
	
	/// <summary>
	/// Event-chain ID waiting to be fired once the fade-out ends; 0 means none.
	/// </summary>
	private int m_abilityToUse;
	
	/// <summary>
	/// While true, gameUpdate asks the overlay manager to show this component every frame; clearing
	/// it stops those requests.
	/// </summary>
	private bool m_displaying;

	public OverlayBuyMagic()
	{
	}

	public virtual void showScreen()
	{
		m_displaying = true;
	}

	public virtual void hideScreen()
	{
		m_displaying = false;
	}

	public virtual void onCancelPressed(object sender)
	{
		hideScreen();
	}

	/// <summary>
	/// The button's tag is used straight as an index into m_products, so tags must be 0 to 2. With
	/// fewer than three products only the "store unavailable" alert appears.
	/// </summary>
	public virtual void onTransactionPressed(object sender)
	{
		if (m_products.count() < 3)
		{
			UIAlertView alert = new UIAlertView().initWithTitlemessagedelegatecancelButtonTitleotherButtonTitles(Localisation.GetLocalisedString("TITLE_STORE"), Localisation.GetLocalisedString("APP_STORE_UNAVAILABLE"), this, "OK", null);

			alert.show();
		}
		else
		{
			ELROREL.UIButton button = (ELROREL.UIButton)sender;
			
			Store.defaultStore().requestPurchase(m_products.objectAtIndex(button.tag));
		}
	}
	/// <summary>
	/// The point check runs before the tag switch, so a player with no points gets the same message
	/// whichever ability they pick.
	/// </summary>
	public virtual void onUsePressed(object sender)
	{
		if (!Wallet.canAffordMagic(1))
		{
			spawnMessageBoxwithTitle(Localisation.GetLocalisedString("NOT_ENOUGH_MAGIC_POINTS"), Localisation.GetLocalisedString("SCHOOLS_OF_MAGIC"));

			return;
		}
		
		ELROREL.UIButton button = (ELROREL.UIButton)sender;
		
		switch (button.tag)
		{
		// Mass resurrection is refused in casual difficulty and when no party member needs it.
		// Otherwise it charges one point and defers event chain 3000 until the overlay has faded
		// out.
		case 0:
			bool isCasual = Adventure.it().getDifficulty() == eDifficulty.eDifficultyCasual;
			
			if (isCasual)
			{
				spawnMessageBoxwithTitle(Localisation.GetLocalisedString("MASS_RESURRECT_ERROR"), Localisation.GetLocalisedString("SCHOOLS_OF_MAGIC"));
				
				break;
			}
			
			bool everyoneAlive = getIsEveryoneAlive();
			
			if (everyoneAlive)
			{
				spawnMessageBoxwithTitle(Localisation.GetLocalisedString("MASS_RESURRECT_ERROR_2"), Localisation.GetLocalisedString("SCHOOLS_OF_MAGIC"));
				
				break;
			}

			AudioManager.it().playSFX("Spell_New_Resurrect", eAudioChannel.eAudioChannelCombat);
			
			Adventure.it().getParty().getWallet().subtractMagic(1);
			
			// Storing the ID rather than firing it now lets onAnimationOutFinished start the chain
			// after the overlay has gone.
			m_abilityToUse = 3000;
			
			m_displaying = false;

			break;
		// Allowed only during combat. Like case 0, it defers its chain (3002) until after the
		// fade-out.
		case 1:
			bool inCombat = CombatManager.it().getInCombat();
			
			if (!inCombat)
			{
				spawnMessageBoxwithTitle(Localisation.GetLocalisedString("SMART_BOMB_ERROR"), Localisation.GetLocalisedString("SCHOOLS_OF_MAGIC"));
				
				break;
			}

			AudioManager.it().playSFX("Spell_CircleOfConfession", eAudioChannel.eAudioChannelCombat);
			
			Adventure.it().getParty().getWallet().subtractMagic(1);
			
			m_abilityToUse = 3002;
			
			m_displaying = false;

			break;
		// Refused while the dungeon's loot_multiplier is above 1. Unlike the other cases, it
		// starts chain 3003 at once and leaves the overlay on screen.
		case 2:
			bool lootDoubled = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder).objectForKey("loot_multiplier").intValue() > 1;

			if (lootDoubled)
			{
				spawnMessageBoxwithTitle(Localisation.GetLocalisedString("DOUBLE_LOOT_ERROR"), Localisation.GetLocalisedString("SCHOOLS_OF_MAGIC"));
				
				break;
			}

			AudioManager.it().playSFX("Spell_Heal_Shot", eAudioChannel.eAudioChannelCombat);
			
			Adventure.it().getParty().getWallet().subtractMagic(1);
			
			EventManager.it().requestEventChain(3003);
			
			break;
		}
	}

	private void dealloc()
	{
		m_products.release();
		m_connectingView.release();
		m_magicAmount.release();
		m_doubleLootActive.release();
		m_buttonLabel1.release();
		m_buttonLabel2.release();
		m_buttonLabel3.release();
		m_use1.release();
		m_use2.release();
		m_use3.release();
		m_useLabel1.release();
		m_useLabel2.release();
		m_useLabel3.release();
		m_useIcon3.release();
		m_priceLabel1.release();
		m_priceLabel2.release();
		m_priceLabel3.release();
		m_appStoreConnectionLabel.release();
		base.dealloc();
	}

	/// <summary>
	/// Centres the overlay in the core view: the offset on each axis is half the size difference.
	/// For example, a 1024-wide core and an 800-wide view give an x offset of (1024 − 800) / 2 =
	/// 112.
	/// </summary>
	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
	{
		base.initWithViewofType(view, theType);

		name = "Buy Magic";
		
		showAnimation = OverlayAnimation.eOverlayAnimationFade;
		
		hideAnimation = OverlayAnimation.eOverlayAnimationFade;
		
		showAnimationDuration = 0.3f;
		
		hideAnimationDuration = 0.3f;

		OverlayBuyMagic overlay = this;
		
		CGRect coreBounds = m_coreView.bounds;
		
		float coreWidth = coreBounds.size.width;
		
		CGRect viewBounds = this.view.bounds;

		float offsetX = (coreWidth - viewBounds.size.width) / 2f;
		
		CGRect coreBoundsVertical = m_coreView.bounds;

		float coreHeight = coreBoundsVertical.size.height;
		
		CGRect viewBoundsVertical = this.view.bounds;
		
		overlay.targetTransform = new UnityEngine.Vector2(offsetX, (coreHeight - viewBoundsVertical.size.height) / 2f);

		// m_products must exist before any store callback or button press, since both read it.
		m_products = new NSMutableArray<SKProduct>();

		return this;
	}

	/// <summary>
	/// Making this overlay the store delegate before requesting a refresh means the product
	/// callbacks come back here. The connecting label stays until data arrives or the request
	/// fails.
	/// </summary>
	public override void show()
	{
		base.show();
		
		Store.defaultStore().setDelegate(this);
		
		Store.defaultStore().requestRefresh();

		m_appStoreConnectionLabel.text = Localisation.GetLocalisedString("LOC_CONNECTING");
		
		m_buttonLabel1.setText(NSString.stringWithFormat("%i", GlobalMembersStore.s_magicAmounts[0]));
		
		m_buttonLabel2.setText(NSString.stringWithFormat("%i", GlobalMembersStore.s_magicAmounts[1]));
		
		m_buttonLabel3.setText(NSString.stringWithFormat("%i", GlobalMembersStore.s_magicAmounts[2]));

		m_useLabel1.setText(NSString.stringWithFormat("%: 1", Localisation.GetLocalisedString("LOC_COST")));
		
		m_useLabel2.setText(NSString.stringWithFormat("%: 1", Localisation.GetLocalisedString("LOC_COST")));
		
		m_useLabel3.setText(NSString.stringWithFormat("%: 1", Localisation.GetLocalisedString("LOC_COST")));
		
		m_doubleLootActive.text = Localisation.GetLocalisedString("LOC_ACTIVE").ToUpper();

		// A blackboard key records that the first-time explanation has been shown. It is set
		// before the message is spawned, so the message appears only on the first show while the
		// key is missing.
		DictionaryValueItem tutorialShown = GlobalMembersBlackboard.getBlackboard().objectForKey("magic_points_tutorial_shown");
		
		if (tutorialShown == null)
		{
			GlobalMembersBlackboard.getBlackboard().setObjectforKey(true, "magic_points_tutorial_shown");
			
			spawnMessageBoxwithTitle(Localisation.GetLocalisedString("MAGIC_POINTS_FIRST_TIME"), Localisation.GetLocalisedString("SCHOOLS_OF_MAGIC"));
		}
	}

	/// <summary>
	/// Clearing the delegate stops store callbacks from updating labels after the overlay is gone.
	/// </summary>
	public override void hide()
	{
		base.hide();
		
		Store.defaultStore().setDelegate(null);
	}

	/// <summary>
	/// Fires the deferred ability once, then resets the field, so a later fade-out does not repeat
	/// it.
	/// </summary>
	public override void onAnimationOutFinished()
	{
		base.onAnimationOutFinished();
		
		if (m_abilityToUse > 0)
		{
			EventManager.it().requestEventChain(m_abilityToUse);
		}
		
		m_abilityToUse = 0;
	}

	/// <summary>
	/// Returns true when no party member is both dead and unplaced. A dead unit that is still
	/// placed is not counted. For example, four units with one dead and unplaced give deadCount 1,
	/// so the result is false and resurrection may go ahead. A missing player group also returns
	/// true, which blocks resurrection.
	/// </summary>
	private bool getIsEveryoneAlive()
	{
		int deadCount = 0;
		
		UnitGroup playerGroup = Dungeon.it().getPlayerUnitGroup();

		if (playerGroup == null)
		{
			return true;
		}
		
		int unitCount = playerGroup.getUnitCount();
		
		for (int i = 0; i < unitCount; i++)
		{
			Unit unit = playerGroup.getUnit(i);

			if (!unit.isAlive() && !unit.isPlaced())
			{
				deadCount++;
			}
		}

		return deadCount == 0;
	}

	public override void gameUpdate(float timeStep)
	{
		if (!m_displaying)
		{
			return;
		}
		
		// Asked for on every frame while displaying, so the component stays up until m_displaying
		// is cleared.
		OverlayManager.it().showComponent(OverlayComponentType.eOverlayBuyMagic);

		if (Adventure.isActive())
		{
			m_magicAmount.text = Adventure.it().getParty().getWallet().getMagic().stringValue();

			// A multiplier above 1 (for example 2) shows the "active" label, dims the third use
			// button, its label and its icon to half alpha, and disables that button. A multiplier
			// of 1 restores full alpha and enables the button.
			bool lootDoubled = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder).objectForKey("loot_multiplier").intValue() > 1;

			m_doubleLootActive.alpha = lootDoubled ? 1f : 0f;
			
			m_use3.alpha = lootDoubled ? 0.5f : 1f;

			m_useLabel3.alpha = lootDoubled ? 0.5f : 1f;
			
			m_use3.enabled = !lootDoubled;
			
			m_useIcon3.alpha = lootDoubled ? 0.5f : 1f;
		}
		else
		{
			// Outside an adventure there is no party wallet to read, so the amount label is
			// blanked.
			m_magicAmount.text = string.Empty;
		}
	}

	/// <summary>
	/// Routes every notice on this screen through the shared message box, with this overlay as its
	/// delegate and a single OK button.
	/// </summary>
	private void spawnMessageBoxwithTitle(string message, string title)
	{
		OverlayMessageBox messageBox = (OverlayMessageBox)OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox);

		messageBox.prepareToDisplayMessagewithTitledelegate(message, title, this);

		messageBox.displayWithCenterButton("OK");
	}

	/// <summary>
	/// Returns the price string as is; the locale argument is not used.
	/// </summary>
	private string convertToCurrencywithLocale(string price, string locale)
	{
		return price;
	}

	public void onProductDataReceived()
	{
		// Clears the array first so repeated refreshes don't add products twice.
		m_products.removeAllObjects();

		NSMutableArray productArray = Store.defaultStore().productArray();
		
		List<SKProduct> sortedProducts = new List<SKProduct>();

		foreach (SKProduct product in productArray)
		{
			sortedProducts.Add(product);
		}

		// Sorting by identifier makes the three wanted products come up in slot order. Each insert
		// at 0, 1 and 2 then lands at the current end of the array.
		sortedProducts.Sort(delegate(SKProduct first, SKProduct second)
		{
			return first.productIdentifier.CompareTo(second.productIdentifier);
		});

		foreach (SKProduct product in sortedProducts)
		{
			if (product.productIdentifier.Equals("uk.co.evmemex.wq.magica"))
			{
				m_products.insertObjectatIndex(product, 0);
			}

			if (product.productIdentifier.Equals("uk.co.evmemex.wq.magicb"))
			{
				m_products.insertObjectatIndex(product, 1);
			}

			if (product.productIdentifier.Equals("uk.co.evmemex.wq.magicc"))
			{
				m_products.insertObjectatIndex(product, 2);
			}
		}
		
		// Prices are shown only when all three slots are filled. The 0.5 s fade then hides the
		// connecting view. Any other count falls through to the unavailable alert and the failure
		// label.
		if (m_products.count() == 3)
		{
			SKProduct presProd1 = m_products.objectAtIndex(0);
			
			SKProduct presProd2 = m_products.objectAtIndex(1);
			
			SKProduct presProd3 = m_products.objectAtIndex(2);

			m_priceLabel1.setText(convertToCurrencywithLocale(presProd1.price, presProd1.priceLocale));
			
			m_priceLabel2.setText(convertToCurrencywithLocale(presProd2.price, presProd2.priceLocale));
			
			m_priceLabel3.setText(convertToCurrencywithLocale(presProd3.price, presProd3.priceLocale));

			UIView.animateWithDurationanimations(0.5f, delegate
			{
				m_connectingView.alpha = 0f;
			});
			
			return;
		}

		UIAlertView alert = new UIAlertView().initWithTitlemessagedelegatecancelButtonTitleotherButtonTitles(Localisation.GetLocalisedString("TITLE_STORE"), Localisation.GetLocalisedString("APP_STORE_UNAVAILABLE"), this, "OK", null);

		alert.show();

		onProductDataFailed();
	}

	public void onProductDataFailed()
	{
		m_appStoreConnectionLabel.text = Localisation.GetLocalisedString("LOC_FAILED_TO_CONNECT");
	}

	public void onTransactionFinished()
	{
	}

	public void onMessageBoxButtonSelected(eMessageBoxButtonIndex response)
	{
	}
}
