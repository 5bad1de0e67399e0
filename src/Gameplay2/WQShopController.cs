using System;
using ExtensionMethods;

public class WQShopController : UIViewController, WQShopViewDelegate
{
	private WQShopViewController m_shopController;
	private ShopMode m_shopMode;
	
	private ItemInstance m_selectedItem;

	private InventoryFixedSize m_buyBackInventory;

	private ELROREL.UIButton m_buyButton;
	private ELROREL.UIButton m_sellButton;
	private ELROREL.UIButton m_buybackButton;

	private WQItemCard m_itemCard;
	private UIView m_shopView;

	public ELROREL.UIButton m_actionButton;

	private ELROREL.UIButton m_mrdebugButton;
	private ELROREL.UIButton m_restockButton;
	private ELROREL.UIButton m_exportButton;
	private ELROREL.UIButton m_filterLeftButton;
	private ELROREL.UIButton m_filterRightButton;
	private UISegmentedControl m_filterControl;
	private UISegmentedControl m_sortControl;
	private ELROREL.UILabel m_filterValue;

	private int m_filter;
	private int m_filterIndex;
	private int m_sort;

	private bool m_isLootFilter;
	private bool m_isVendorFilter;
	private bool m_isQuestItemFilter;
	private bool m_filtersOn;

	private ELROREL.UILabel m_isLootLabel;
	private ELROREL.UILabel m_isQuestRewardLabel;

	private UISwitch m_filtersOnSwitch;
	private UISwitch m_isLootSwitch;
	private UISwitch m_isQuestRewardSwitch;

	private OverlayComponentState m_characterViewState;

	private bool m_isShowing;

	private ShopMode m_nextShopMode;

	private bool m_canAfford;
	
	public bool canBuyBack;
	
	public WQShopController()
	{
	}

	public WQShopController initShop()
	{
		string nibPath = AssetManager.getFilePath(NSString.stringWithFormat("%s", GetType().Name), "nib");
		base.initWithNibNamebundle(System.IO.Path.GetFileNameWithoutExtension(nibPath), null);
		if (this != null)
		{
			canBuyBack = true;
			m_nextShopMode = ShopMode.eShopModeBuy;
			m_shopMode = ShopMode.eShopModeSell;
			
			m_selectedItem = null;
			m_shopController = null;
			
			m_buyBackInventory = null;
			m_isShowing = false;
		}
		return this;
	}
	
	public virtual void update(float timeStep)
	{
		if (!m_isShowing)
		{
			return;
		}
		OverlayComponentState state = OverlayManager.it().getComponent(OverlayComponentType.eOverlayCharacterView).state;
		if (m_characterViewState == OverlayComponentState.eOverlayComponentShowing && state == OverlayComponentState.eOverlayComponentTransitionToHide)
		{
			refresh();
		}
		if (m_characterViewState == OverlayComponentState.eOverlayComponentTransitionToShow 
		    && state == OverlayComponentState.eOverlayComponentShowing)
		{
			refresh();
		}
		m_characterViewState = state;
	}
	
	public virtual void onShow()
	{
		m_buyBackInventory = new InventoryFixedSize("BuyBack", 24,
		                                             ItemSlotType.eItemSlotAll, WQWarriorType.eWQWarriorNone);
		
		m_isShowing = true;
		onItemSelected(null);


		m_mrdebugButton.alpha = 0f;
		m_exportButton.alpha = 0f;
		m_restockButton.alpha = 0f;
		m_filterControl.alpha = 0f;
		m_filterLeftButton.alpha = 0f;
		m_filterRightButton.alpha = 0f;
		m_filterValue.alpha = 0f;
		m_sortControl.alpha = 0f;
		m_isLootLabel.alpha = 0f;
		m_isLootSwitch.alpha = 0f;
		m_isQuestRewardLabel.alpha = 0f;
		m_isQuestRewardSwitch.alpha = 0f;
		m_filtersOnSwitch.alpha = 0f;
		
		m_isVendorFilter = true;
		m_isQuestItemFilter = true;
		m_isLootFilter = true;
		m_filtersOn = false;
		
	}
	
	public virtual void onHide()
	{
		if (m_buyBackInventory != null)
		{
			m_buyBackInventory.Dispose();
		}
		m_buyBackInventory = null;
		m_isShowing = false;
	}
	
	public virtual void refresh()
	{
		m_buybackButton.enabled = canBuyBack && m_buyBackInventory.getUsedSlots() > 0;
		m_itemCard.setItemInstance(m_selectedItem);
		
		clearActionButtons();
		validateShopMode();

		if (m_shopMode == ShopMode.eShopModeBuy)
		{
			refreshBuy();
		}
		else if (m_shopMode == ShopMode.eShopModeSell)
		{
			refreshSell();
		}
		else if (m_shopMode == ShopMode.eShopModeBuyBack)
		{
			refreshBuyback();
		}
		
		if (m_shopController != null)
		{
			m_shopController.selectItem(m_selectedItem);
			if(m_shopController.getSelectedItem() == null)
			{
				onItemSelected(null);
			}
		}
	}
	
	public virtual void onShopModePressed(object sender)
	{
		ELROREL.UIButton button = (ELROREL.UIButton)sender;
		m_nextShopMode = (ShopMode)button.tag;
		m_selectedItem = null;

		refresh();
		
		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_option, eAudioChannel.eAudioChannelUI);
	}
	
	public virtual void onActionButtonPressed(object sender)
	{
		ELROREL.UIButton button = (ELROREL.UIButton)sender;
		
		if (m_shopMode == ShopMode.eShopModeBuy || m_shopMode == ShopMode.eShopModeBuyBack)
		{
			if (m_selectedItem == null)
			{
				return;
			}
			
			if (m_canAfford)
			{
				m_shopController.onActionPressed(button.tag);
				m_selectedItem = null;
			}
			else 
			{
				bool validSKU = UnityEngine.PlayerPrefs.GetInt ("ConsEn", 0) == 8444;
				#if UNITY_IOS || UNITY_ANDROID
				validSKU = true;
				#endif
				
				if (validSKU == true)
				{
					OverlayBuyGold buyGold = (OverlayBuyGold)OverlayManager.it().getComponent(OverlayComponentType.eOverlayBuyGold);
					buyGold.showScreen();
				}
			}
			
			AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_gold, eAudioChannel.eAudioChannelUI);
		}
		else 
		{
			m_shopController.onActionPressed(button.tag);
			m_selectedItem = null;
			m_actionButton.enabled = ((WQShopSellController)m_shopController).getSellItemCount() != 0;
		}
	}
	
	public virtual void onNewStockPressed(object sender)
	{
		m_selectedItem = null;
		Adventure.it().getMapStatus().regenerateVendors();
		refresh();
	}
	
	public virtual void onDebugStockPressed(object sender)
	{
		m_selectedItem = null;
		if (m_shopMode == ShopMode.eShopModeBuy)
		{
			WQShopBuyController shopController = (WQShopBuyController)m_shopController;
			shopController.setToDebugModewithValuesortfiltersOnlootFilterrewardFiltervendorFilter(m_filter, m_filterIndex, m_sort,
				                                                                                     m_filtersOn, m_isLootFilter, 
			                                                                    					m_isQuestItemFilter, m_isVendorFilter);
		}
	}
	
	public virtual void onFilterChanged(object sender)
	{
		UISegmentedControl control = (UISegmentedControl)sender;
		m_filter = control.selectedSegmentIndex;
		m_filterIndex = 1;
		setFilterIndexName();
		onDebugStockPressed(null);
	}

	public virtual void onFilterValueChanged(object sender)
	{
		ELROREL.UIButton button = (ELROREL.UIButton)sender;
		if (button.tag == 0)
		{
			if (m_filterIndex < 1)
			{
				m_filterIndex = 1;
			}
			else 
			{
				m_filterIndex--;
			}
		}
		if (button.tag == 1)
		{
			m_filterIndex++;
			if (m_filter == 1 && m_filterIndex >= 12)
			{
				m_filterIndex = 11;
			}
		}
		
		setFilterIndexName();
		onDebugStockPressed(null);
	}

	public virtual void onSortChanged(object sender)
	{
		UISegmentedControl control = (UISegmentedControl)sender;
		m_sort = control.selectedSegmentIndex;
		onDebugStockPressed(null);
	}
	
	public virtual void onExportPressed(object sender)
	{
		// Use the Database singleton to run an SQLite query on the Items table, storing the results in a SQLResult structure
		SQLResult result = new SQLResult(Database.it().queryDatabase("SELECT * FROM Items"));

		string output = string.Empty;
		output += "ID\tName\tBuy Value\tSell Value\tItem Type\tQuality\tIs Lootable\tIs Consumable\tIs Unique\tIs Quest Item\tMesh Name\tCan use\tVendors\tDesc\tRP Desc\n";
		
		for (int i = 0; i < result.getRowCount(); i++)
		{
			int id = result.intForColumn(i, "id");
			output += NSString.stringWithFormat("%i\t", result.intForColumn(i, "id"));
			output += NSString.stringWithFormat("%\t", Localisation.GetLocalisedString(result.stringForColumn(i, "display_name")));
			output += NSString.stringWithFormat("%i\t", result.intForColumn(i, "gold"));
			output += NSString.stringWithFormat("%i\t", result.intForColumn(i, "gold_sell_value"));
			
			// Resolve equip type, which is stored in the data as an integer referring to the ItemEquippableTypes table
			int equipID = result.intForColumn(i, "equip_type_id");
			SQLResult itemType = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT name FROM ItemEquippableTypes WHERE id=%i", equipID)));
			output += NSString.stringWithFormat("%\t", Localisation.GetLocalisedString(itemType.stringForColumn(0, "name")));
			
			// Resolve the item quality, which is stored in the data as an integer referring to the ItemQuality table
			int itemQuality = result.intForColumn(i, "item_quality_id");
			SQLResult itemQualityName = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT name FROM ItemQuality WHERE id=%i", itemQuality)));
			output += NSString.stringWithFormat("%\t", itemQualityName.stringForColumn(0, "name"));
			
			output += NSString.stringWithFormat("%i\t", result.intForColumn(i, "is_loot"));
			output += NSString.stringWithFormat("%i\t", result.intForColumn(i, "is_consumed"));
			output += NSString.stringWithFormat("%i\t", result.intForColumn(i, "is_unique"));
			output += NSString.stringWithFormat("%i\t", result.intForColumn(i, "is_quest_reward"));
			output += NSString.stringWithFormat("%\t", result.stringForColumn(i, "mesh_name"));

			SQLResult usableResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT name FROM HeroTypes INNER JOIN linkItemCanEquip ON HeroTypes.id=linkItemCanEquip.hero_type_id AND linkItemCanEquip.item_id=%i", result.intForColumn(i, "id"))));

			string equippableTo = string.Empty;
			for (int j = 0; j < usableResult.getRowCount(); j++)
			{	
				if (j == usableResult.getRowCount() - 1)
				{
					equippableTo += NSString.stringWithFormat("%", usableResult.stringForColumn(j, "name"));
				}
				else
				{
					equippableTo += NSString.stringWithFormat("%,", usableResult.stringForColumn(j, "name"));
				}
			}
			output += NSString.stringWithFormat("%\t", equippableTo);
			
			SQLResult vendorResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT name FROM Vendors INNER JOIN linkItemVendor ON Vendors.id=linkItemVendor.vendor_id AND linkItemVendor.item_id=%i", result.intForColumn(i, "id"))));
			
			string vendors = string.Empty;
			for (int j = 0; j < vendorResult.getRowCount(); j++)
			{	
				if (j == vendorResult.getRowCount() - 1)
				{
					vendors += NSString.stringWithFormat("%", vendorResult.stringForColumn(j, "name"));
				}
				else
				{
					vendors += NSString.stringWithFormat("%,", vendorResult.stringForColumn(j, "name"));
				}
			}
			output += NSString.stringWithFormat("%\t", vendors);
			
			// Calculate the static gameplay description. This is precalculated by InventoryItem, so I'm using it here.
			ItemInstance item = new ItemInstance(id, -1);
			string description = item.generateGameplayDescription();
			description = description.Replace("\n", "  ");
			output += NSString.stringWithFormat("%\t", description);
			
			string rpDesc = Localisation.GetLocalisedString(item.getRoleplayDescription());
			rpDesc = rpDesc.Replace("\t", "  ");
			rpDesc = rpDesc.Replace("\n", "  ");
			output += NSString.stringWithFormat("%\n", rpDesc);
		}
		
		string path = AssetManager.it().getSavePath("Items", "csv");
		
		System.IO.File.WriteAllText(path, output);
		
		
		SQLResult abilityResult = new SQLResult(Database.it().queryDatabase("SELECT A.display_name, A.type_description, T.description, lT.character_id FROM Abilities A JOIN Talents T ON A.talent_id=T.id JOIN linkAbilitiesTrainer lT ON A.id=lT.ability_id"));
		string abilityOutput = string.Empty;
		abilityOutput += "Name\tType\tCharacter\tDescription\n";

		for (int i =0; i<abilityResult.getRowCount(); i++ )
		{
			
			abilityOutput += NSString.stringWithFormat("%\t", Localisation.GetLocalisedString(abilityResult.stringForColumnIndex(i, 0)));
			abilityOutput += NSString.stringWithFormat("%\t", Localisation.GetLocalisedString(abilityResult.stringForColumnIndex(i, 1)));
			abilityOutput += NSString.stringWithFormat("%i\t", abilityResult.intForColumnIndex(i, 3));
			abilityOutput += NSString.stringWithFormat("%\t", Localisation.GetLocalisedString(abilityResult.stringForColumnIndex(i, 2)));
			abilityOutput += "\n";
		}
		string abilityPath = AssetManager.it().getSavePath("Abilities", "csv");
		System.IO.File.WriteAllText(abilityPath, abilityOutput);
		
		SQLResult enemyAbilityResult = new SQLResult(Database.it().queryDatabase("SELECT A.display_name, A.type_description, T.description, lT.character_id FROM Abilities A JOIN Talents T ON A.talent_id=T.id JOIN linkAbilitiesTrainer lT ON A.id=lT.ability_id"));
		string enemyAbilityOutput = string.Empty;
		enemyAbilityOutput += "Name\tType\tCharacter\tDescription\n";

		for (int i =0; i<enemyAbilityResult.getRowCount(); i++ )
		{
			enemyAbilityOutput += NSString.stringWithFormat("%\t", Localisation.GetLocalisedString(enemyAbilityResult.stringForColumnIndex(i, 0)));
			enemyAbilityOutput += NSString.stringWithFormat("%\t", Localisation.GetLocalisedString(enemyAbilityResult.stringForColumnIndex(i, 1)));
			enemyAbilityOutput += NSString.stringWithFormat("%i\t", enemyAbilityResult.intForColumnIndex(i, 3));
			enemyAbilityOutput += NSString.stringWithFormat("%\t", Localisation.GetLocalisedString(enemyAbilityResult.stringForColumnIndex(i, 2)));
			enemyAbilityOutput += "\n";
		}
		string EnemyAbilityPath = AssetManager.it().getSavePath("EnemyAbilities", "csv");
		System.IO.File.WriteAllText(EnemyAbilityPath, enemyAbilityOutput);
	
		SQLResult monsterAbilityResult = new SQLResult(Database.it().queryDatabase("SELECT CS.display_name, T.display_name, T.description FROM linkCharacterTalent lCT JOIN CharacterSheets CS ON lCT.character_id=CS.id JOIN Talents T ON T.id=lCT.talent_id WHERE T.display_name<>''"));
		string monsterAbilityOutput = string.Empty;
		monsterAbilityOutput += "Monster Name\tAbilitiy Name\tDescription\n";

		for (int i =0; i<monsterAbilityResult.getRowCount(); i++ )
		{
			monsterAbilityOutput += NSString.stringWithFormat("%\t", Localisation.GetLocalisedString(monsterAbilityResult.stringForColumnIndex(i, 0)));
			monsterAbilityOutput += NSString.stringWithFormat("%\t", Localisation.GetLocalisedString(monsterAbilityResult.stringForColumnIndex(i, 1)));
			monsterAbilityOutput += NSString.stringWithFormat("%", Localisation.GetLocalisedString(monsterAbilityResult.stringForColumnIndex(i, 2)));
			monsterAbilityOutput += "\n";
		}
		string monsterAbilityPath = AssetManager.it().getSavePath("EnemyAbilities", "csv");
		System.IO.File.WriteAllText(monsterAbilityPath, monsterAbilityOutput);	
	}
	
	public virtual void onSwitchPressed(object sender)
	{
		UISwitch s = (UISwitch)sender;
		
		if (s.tag == 0)
		{
			m_isLootFilter = s.on;
		}
		else if (s.tag == 1)
		{
			m_isQuestItemFilter = s.on;
		}
		else if (s.tag == 2)
		{
			m_isVendorFilter = s.on;
		}
		else if (s.tag == -1)
		{
			m_filtersOn = s.on;
		}

		onDebugStockPressed(null);
	}
	
	
	/// <summary>
	/// This function is called when an item is selected by someone else,
	/// so that the shop can select the same thing and update internal state accordingly.
	/// </summary>
	/// <param name="item"></param>
	public virtual void selectItem(ItemInstance item)
	{
	}
	
	// Memory cleanup, called when this is destroyed
	private void dealloc()
	{
		m_mrdebugButton.release();
		m_restockButton.release();
		m_exportButton.release();
		m_filterControl.release();
		m_filterValue.release();
		m_filterLeftButton.release();
		m_filterRightButton.release();
		m_sortControl.release();
		
		m_isLootLabel.release();
		m_isLootSwitch.release();
		m_isQuestRewardLabel.release();
		m_isQuestRewardSwitch.release();
		
		m_filtersOnSwitch.release();
		
		m_buybackButton.release();
		m_buyButton.release();
		m_sellButton.release();
		m_itemCard.release();
		m_shopView.release();
		m_actionButton.release();
		if (m_buyBackInventory != null)
		{
			m_buyBackInventory.Dispose();
		}
		
		base.dealloc();
	}
	
	private void validateShopMode()
	{
		if (m_shopController != null)
		{
			m_shopController.onHide();
			m_shopController.view.removeFromSuperview();
			m_shopController.release();
			m_shopController = null;
		}
		switch (m_nextShopMode)
		{
		case ShopMode.eShopModeBuy:
			m_shopController = new WQShopBuyController().initShopViewWithDelegate(this);
			break;
		case ShopMode.eShopModeSell:
			m_shopController = new WQShopSellController().initShopViewWithDelegate(this);
			break;
		case ShopMode.eShopModeBuyBack:
			m_shopController = new WQShopBuybackController().initShopViewWithDelegate(this);
			break;
		default:
			break;
		}

		m_shopView.addSubview(m_shopController.view);
		m_shopController.setBuybackInventory(m_buyBackInventory);
		m_shopController.onShow();
		
		m_shopMode = m_nextShopMode;
		
		m_buyButton.selected = m_shopMode == ShopMode.eShopModeBuy;
		m_sellButton.selected = m_shopMode == ShopMode.eShopModeSell;
		m_buybackButton.selected = m_shopMode == ShopMode.eShopModeBuyBack;
	}
	
	private void refreshBuy()
	{
		m_actionButton.setTitleforState(Localisation.GetLocalisedString("LOC_BUY"), UIControlState.Normal);
		m_actionButton.setTitleforState(Localisation.GetLocalisedString("LOC_BUY"), UIControlState.Highlighted);
		m_actionButton.userInteractionEnabled = true;
		m_actionButton.enabled = !(m_selectedItem == null);
		m_itemCard.setShowSellValue(false);
		
		if (m_shopController != null)
		{
			m_shopController.actionLocked = false;
		}
	}
	
	private void refreshSell()
	{
		if (m_selectedItem != null)
		{
			m_actionButton.setTitleforState(Localisation.GetLocalisedString("LOC_SELL"), UIControlState.Normal);
			m_actionButton.setTitleforState(Localisation.GetLocalisedString("LOC_SELL"), UIControlState.Highlighted);
		}
		else 
		{
			m_actionButton.setTitleforState(Localisation.GetLocalisedString("LOC_SELL_JUNK"), UIControlState.Normal);
			m_actionButton.setTitleforState(Localisation.GetLocalisedString("LOC_SELL_JUNK"), UIControlState.Highlighted);
		}
		m_actionButton.userInteractionEnabled = true;
		m_actionButton.enabled = m_selectedItem != null || ((WQShopSellController)m_shopController).getSellItemCount() != 0;
		m_itemCard.setShowSellValue(true);
		
		if (m_shopController != null)
		{
			m_shopController.actionLocked = false;
		}
	}
	
	private void refreshBuyback()
	{
		m_actionButton.setTitleforState(Localisation.GetLocalisedString("BUY_BACK"), UIControlState.Normal);
		m_actionButton.setTitleforState(Localisation.GetLocalisedString("BUY_BACK"), UIControlState.Highlighted);
		m_actionButton.userInteractionEnabled = true;
		m_actionButton.enabled = !(m_selectedItem == null);
		m_itemCard.setShowSellValue(true);
		
		if (m_shopController != null)
		{
			m_shopController.actionLocked = false;
		}
	}
	
	private void clearActionButtons()
	{
		m_actionButton.setTitleforState(string.Empty, UIControlState.Normal);
		m_actionButton.setTitleforState(string.Empty, UIControlState.Highlighted);
		
		m_actionButton.userInteractionEnabled = false;
		m_actionButton.enabled = false;
	}

	private void setFilterIndexName()
	{
		if (m_filter == 1)
		{
			m_filterValue.text = GlobalMembersMetaGameEnums.s_warriorTypeNames[m_filterIndex];
		}
		if (m_filter == 2)
		{
			m_filterValue.text = Localisation.GetLocalisedString(Database.it().getItem(WQCachedTables.eWQTableEquipType, m_filterIndex).stringValue());
		}
	}

	public void onItemSelected(ItemInstance instance)
	{
		m_selectedItem = instance;
		if (m_shopMode == ShopMode.eShopModeSell)
		{
			m_actionButton.enabled = m_shopController == null ? false : ((WQShopSellController)m_shopController).getSellItemCount() != 0;
		}
		else 
		{
			m_actionButton.enabled = !(m_selectedItem == null);
		}
		m_itemCard.setItemInstance(instance);
		m_itemCard.alpha = 1f;
		if (instance == null)
		{
			m_itemCard.alpha = 0f;
			return;
		}
		if (instance != null)
		{
			switch (m_shopMode)
			{
			case ShopMode.eShopModeBuy:
				m_canAfford = Wallet.canAfford(instance.getGoldValue());
				break;
			case ShopMode.eShopModeBuyBack:
				m_canAfford = Wallet.canAfford(instance.getGoldSellValue());
				break;
			case ShopMode.eShopModeSell:
				refreshSell();
				break;
			default:
				break;
			}
		}
		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_select, eAudioChannel.eAudioChannelUI);
		
		if (m_shopController != null)
		{
			m_shopController.actionLocked = false;
		}
	}

	public void onItemSold(ItemInstance instance)
	{
		AchievementManager.it().eventTriggered(eAchievementEvent.eItemSold, instance);
		
		m_selectedItem = null;
		m_itemCard.setItemInstance(null);
		
		m_buybackButton.enabled = canBuyBack && m_buyBackInventory.getUsedSlots() > 0;
		
		if (m_shopMode == ShopMode.eShopModeSell)
		{
			refreshSell();
		}
	}
	
	public void onItemBought()
	{
		m_selectedItem = null;
		m_itemCard.setItemInstance(null);
	}
	
	private ItemInstance getSelectedItem()
	{
		return null;
	}
	
	public void rememberLastSelected(UnityEngine.GameObject go)
	{
		m_buyButton.unityButton.GetComponent<UIKeyNavigation>().onDown = go;
		m_sellButton.unityButton.GetComponent<UIKeyNavigation>().onDown = go;
		m_buybackButton.unityButton.GetComponent<UIKeyNavigation>().onDown = go;
		
		m_actionButton.unityButton.GetComponent<UIKeyNavigation>().onLeft = go;
		
		m_itemCard.rememberLastSelected(go);
	}
}
