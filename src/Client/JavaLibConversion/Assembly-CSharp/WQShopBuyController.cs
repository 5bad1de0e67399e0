/// <summary>
/// Two table-backed shop panels share one flow: onShow makes the controller the table's delegate
/// and data source, reads row and header heights from the cell nibs, and builds a fresh item list.
/// Selecting a row stores the item in m_itemToBuy and reports it to m_shopViewDelegate. Action 0
/// moves that item into the first free stash slot and takes its price from the party wallet. It
/// then rebuilds the list and calls onItemBought. WQShopBuyController shows one table section per
/// vendor, while WQShopBuybackController shows one flat section from m_buybackInventory. onHide
/// releases the lists, so the table reads as empty until the next onShow.
/// </summary>
public class WQShopBuyController : WQShopViewController, MessageBoxDelegate, UITableViewDataSource, UITableViewDelegate
{
	private UITableView m_shopTable;
	/// <summary>
	/// Section N's header comes from entry N of this list, while section N's rows come from entry N
	/// of m_fullInventory.
	/// </summary>
	private NSMutableArray<Vendor> m_vendors;
	/// <summary>
	/// One list per vendor that has an inventory, holding that vendor's filled slots in slot order;
	/// null before onShow and after onHide, and the table methods rely on that.
	/// </summary>
	private NSMutableArray<NSMutableArray<ItemInstance>> m_fullInventory;
	/// <summary>
	/// The current selection, set by a row tap or by selectItem and consumed by onActionPressed.
	/// </summary>
	private ItemInstance m_itemToBuy;

	/// <summary>
	/// Both heights are measured from the nibs in onShow, not fixed in code.
	/// </summary>
	private int m_headerHeight;
	private int m_bodyHeight;

	public System.Type getTableCellAttachmentType()
	{
		return typeof(UITableCellAttachment);
	}

	public override ItemInstance getSelectedItem()
	{
		return this.m_itemToBuy;
	}

	/// <summary>
	/// Clears the selection first, then matches by reference across sections and rows; an item held
	/// in the second vendor's list at position 2 selects section 1, row 2. If nothing matches, the
	/// selection stays null and the table is left as it was.
	/// </summary>
	public override void selectItem(ItemInstance item)
	{
		this.m_itemToBuy = null;

		if (item == null)
		{
			return;
		}
		int section = 0;
		foreach (NSArray<ItemInstance> vendInv in this.m_fullInventory)
		{
			int row = 0;
			foreach (ItemInstance i in vendInv)
			{
				if (i == item)
				{
					this.m_shopTable.selectRowAtIndexPathanimatedscrollPosition(NSIndexPath.indexPathForIteminSection(row, section), false, UITableViewScrollPosition.None);
					this.m_itemToBuy = item;
					return;
				}
				row++;
			}
			section++;
		}
	}

	/// <summary>
	/// Replaces the live vendor list with a single vendor built from these arguments, with the ints
	/// cast to the filter and sort enums, then rebuilds the rows.
	/// </summary>
	public virtual void setToDebugModewithValuesortfiltersOnlootFilterrewardFiltervendorFilter(int filter, int filterValue, int sort, bool filtersOn, bool lootFilter, bool rewardFilter, bool vendorFilter)
	{
		// The previous list is released before the field is overwritten.
		this.m_vendors.release();
		this.m_vendors = null;
		Vendor vend = new Vendor(true, (VendorFilterType)filter, filterValue, (VendorSortType)sort, filtersOn, lootFilter, rewardFilter, vendorFilter);
		this.m_vendors = new NSMutableArray<Vendor>().initWithObjects(new Vendor[]{vend, null});
		this.refreshShopList();
	}

	private void dealloc()
	{
		this.m_vendors.release();
		base.dealloc();
	}

	/// <summary>
	/// Clearing actionLocked here lets onActionPressed proceed; any set of actionLocked to true
	/// would block purchases.
	/// </summary>
	public override WQShopViewController initShopViewWithDelegate(WQShopViewDelegate shopViewDelegate)
	{
		base.initShopViewWithDelegate(shopViewDelegate);
		if (this != null)
		{
			this.m_itemToBuy = null;
			this.m_vendors = null;
			this.m_fullInventory = null;

			this.actionLocked = false;
		}
		return this;
	}

	/// <summary>
	/// The table must point at this controller before refreshShopList calls reloadData, or the
	/// reload would query another data source.
	/// </summary>
	public override void onShow()
	{
		base.onShow();
		this.m_shopTable.delegateVar = this;
		this.m_shopTable.dataSource = this;

		this.actionLocked = false;

		NSArray vendorHeaders = NSBundle.mainBundle().loadNibNamedowneroptions("WQShopHeaderCell", null, null);
		// Each top-level view in the nib is treated as a header cell, and the height of the last
		// one is kept.
		foreach (UIView tmp in vendorHeaders)
		{
			WQShopHeaderCell cell = (WQShopHeaderCell)(object)tmp;
			this.m_headerHeight = (int)cell.frame.size.height;
		}

		NSArray cells = NSBundle.mainBundle().loadNibNamedowneroptions("WQShopCell", null, null);
		foreach (UIView tmp in cells)
		{
			WQShopCell cell = (WQShopCell)(object)tmp;
			this.m_bodyHeight = (int)cell.frame.size.height;
		}

		// Vendors come from the current map status on every show, so the shop reflects where the
		// party is now.
		this.m_vendors = Adventure.it().getMapStatus().getCurrentVendors();
		// The list must exist before refreshShopList, which returns early while it is null.
		this.m_fullInventory = new NSMutableArray<NSMutableArray<ItemInstance>>();

		this.refreshShopList();
	}

	/// <summary>
	/// Nulling both lists makes refreshShopList a no-op and numberOfSectionsInTableView return 0
	/// while hidden.
	/// </summary>
	public override void onHide()
	{
		this.m_fullInventory.release();
		this.m_fullInventory = null;
		this.m_vendors.release();
		this.m_vendors = null;
		base.onHide();
		this.m_vendors = null;
	}

	/// <summary>
	/// Rebuilds from scratch and skips empty slots, so row numbers are not slot numbers: slots [A,
	/// empty, B] give rows A and B, with B at row 1. A null vendor or a vendor without an inventory
	/// adds no section at all.
	/// </summary>
	private void refreshShopList()
	{
		if (this.m_fullInventory == null)
		{
			return;
		}
		if (this.m_vendors == null)
		{
			return;
		}

		this.m_fullInventory.removeAllObjects();
		foreach (Vendor vendor in this.m_vendors)
		{
			if (vendor == null)
			{
				continue;
			}

			InventoryFixedSize vendInv = vendor.getInventory();
			if (vendInv == null)
			{
				continue;
			}

			NSMutableArray<ItemInstance> row = new NSMutableArray<ItemInstance>();
			for (int i = 0; i < vendInv.getTotalSlots(); i++)
			{
				ItemInstance item = vendInv.getItemInSlot(i);
				if (item != null)
				{
					row.addObject(item);
				}
			}
			this.m_fullInventory.addObject(row);
		}
		this.m_shopTable.reloadData();
	}

	/// <summary>
	/// The checks run in a fixed order: action id, lock, selection, whether the item still sits in
	/// a slot, price, then stash space. Any failure ends the purchase before gold or items change.
	/// </summary>
	public override void onActionPressed(int actionID)
	{
		if (actionID != 0)
		{   // action is always buy
			return;
		}

		if (this.actionLocked == true)
		{
			return;
		}

		if (this.m_itemToBuy == null)
		{
			return;
		}
		// The vendor slot is the source of the swap below, so an item no longer in a slot cannot
		// be bought.
		ItemSlot vendSlot = this.m_itemToBuy.getOwningItemSlot();
		if (vendSlot == null)
		{
			return;
		}

		int itemPrice = this.m_itemToBuy.getGoldValue();
		// The comparison is strict, so a price equal to the party's gold is affordable: price 120
		// with 120 gold buys, while 121 shows the message box.
		if (itemPrice > Adventure.it().getParty().getWallet().getGold())
		{
			// can't buy
			OverlayMessageBox box = (OverlayMessageBox)(object)OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox);
			box.prepareToDisplayMessagewithTitledelegate(Localisation.GetLocalisedString("CANT_AFFORD_BODY"), Localisation.GetLocalisedString("CANT_AFFORD_TITLE"), this);
			box.displayWithCenterButton(Localisation.GetLocalisedString("LOC_OK"));

			return;
		}

		InventoryFixedSize stash = Adventure.it().getParty().getStash();
		// Free space is tested first so the player gets a message; the null check on the next slot
		// is a second guard.
		if (stash.getFreeSlots() < 1)
		{
			// full stash
			OverlayMessageBox box = (OverlayMessageBox)(object)OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox);
			box.prepareToDisplayMessagewithTitledelegate(Localisation.GetLocalisedString("CANT_BUY_FULL_STASH_BODY"), Localisation.GetLocalisedString("CANT_BUY_FULL_STASH_TITLE"), this);
			box.displayWithCenterButton(Localisation.GetLocalisedString("LOC_OK"));

			return;
		}
		ItemSlot stashSlot = stash.getNextFreeSlot();
		if (stashSlot == null)
		{
			return;
		}

		// bam
		ItemSlot.swapItems(vendSlot, stashSlot);
		// Gold is deducted only after the item has moved into the stash.
		Adventure.it().getParty().getWallet().subtractGold(itemPrice);

		// refresh our own data soruce
		this.refreshShopList();

		// notify any parent view
		this.m_shopViewDelegate.onItemBought();

		// The gold sound plays only on a completed purchase.
		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_gold, eAudioChannel.eAudioChannelUI, false);

		// m_itemToBuy still refers to the bought item here, since nothing clears it after the
		// swap.
		int itemTemplateID = this.m_itemToBuy.getItemTemplateID();
		NSDictionary gap = NSDictionary.dictionaryWithObjectsAndKeys(new object[]{itemTemplateID, "item ID", null});
	}

	// MessageBoxDelegate
	public void onMessageBoxButtonSelected(eMessageBoxButtonIndex response)
	{

	}

	// UITableViewDataSource
	public int numberOfSectionsInTableView(UITableView tableView)
	{
		// Returning 0 keeps the table empty before onShow and after onHide.
		if (this.m_fullInventory == null)
		{
			return 0;
		}

		return this.m_fullInventory.count();
	}
	public int tableViewnumberOfRowsInSection(UITableView tableView, int section)
	{
		// The section index is used directly into m_fullInventory, so it must be within that
		// list's count.
		NSMutableArray<ItemInstance> inv = this.m_fullInventory.objectAtIndex(section);
		return inv.count();
	}
	public UITableViewCell tableViewcellForRowAtIndexPath(UITableView tableView, NSIndexPath indexPath)
	{
		int section = indexPath.section;
		int row = indexPath.row;

		NSMutableArray<ItemInstance> inv = this.m_fullInventory.objectAtIndex(section);
		ItemInstance item = inv.objectAtIndex(row);

		// create a table cell
		WQShopCell cell = (WQShopCell)(object)tableView.dequeueReusableCellWithIdentifier("WQShopCell");
		// On a dequeue miss the nib is loaded and its last top-level view becomes the cell.
		if (cell == null)
		{
			NSArray cells = NSBundle.mainBundle().loadNibNamedowneroptions("WQShopCell", null, null);
			foreach (UIView tmp in cells)
			{
				cell = (WQShopCell)(object)tmp;
			}
		}

		cell.setupForItemInstance(item);

		// Right navigation from every row goes to the action button of the WQShopController two
		// superviews up; the cast relies on that view nesting.
		cell.unityWidget.GetComponent<UIKeyNavigation>().onRight = ((WQShopController)(object)this.view.superview.superview.controller).m_actionButton.unityButton.gameObject;

		cell.setBackgroundColor(UIColor.clearColor);

		return cell;
	}

	public UIView tableViewviewForHeaderInSection(UITableView tableView, int section)
	{
		// The header's vendor is chosen by section index from m_vendors, not from m_fullInventory.
		Vendor vend = this.m_vendors.objectAtIndex(section);

		WQShopHeaderCell cell = (WQShopHeaderCell)(object)tableView.dequeueReusableCellWithIdentifier("WQShopHeaderCell");
		if (cell == null)
		{   // first creation, or cache
			NSArray cells = NSBundle.mainBundle().loadNibNamedowneroptions("WQShopHeaderCell", null, null);
			foreach (UIView tmp in cells)
			{
				cell = (WQShopHeaderCell)(object)tmp;
			}
		}
		cell.setupForVendor(vend);
		cell.setBackgroundColor(UIColor.clearColor);

		return cell;
	}

	// UITableViewDelegate
	public float tableViewheightForRowAtIndexPath(UITableView tableView, NSIndexPath indexPath)
	{
		return this.m_bodyHeight;
	}
	public float tableViewheightForHeaderInSection(UITableView tableView, int section)
	{
		return this.m_headerHeight;
	}

	/// <summary>
	/// The selection is stored without checking actionLocked; only onActionPressed checks that
	/// lock.
	/// </summary>
	public void tableViewdidSelectRowAtIndexPath(UITableView tableView, NSIndexPath indexPath)
	{
		int section = indexPath.section;
		int row = indexPath.row;

		NSMutableArray<ItemInstance> inv = this.m_fullInventory.objectAtIndex(section);
		ItemInstance item = inv.objectAtIndex(row);
		this.m_itemToBuy = item;
		this.m_shopViewDelegate.onItemSelected(item);
		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_confirm, eAudioChannel.eAudioChannelUI, false);
	}

	public void tableViewRememberLastSelected(UnityEngine.GameObject go)
	{
		this.m_shopViewDelegate.rememberLastSelected(go);
	}
}


/// <summary>
/// The buyback list uses one section, takes its items from the inherited m_buybackInventory, and
/// marks its cells as selling so that the shown price matches the sell value charged in
/// onActionPressed.
/// </summary>
public class WQShopBuybackController : WQShopViewController, MessageBoxDelegate, UITableViewDataSource, UITableViewDelegate
{
	private UITableView m_shopTable;
	private NSMutableArray<ItemInstance> m_fullInventory;
	private ItemInstance m_itemToBuy;

	private int m_headerHeight;
	private int m_bodyHeight;

	// UITableViewDelegate
	public void tableViewRememberLastSelected(UnityEngine.GameObject go)
	{
		this.m_shopViewDelegate.rememberLastSelected(go);
	}

	public System.Type getTableCellAttachmentType()
	{
		return typeof(UITableCellAttachment);
	}

	/// <summary>
	/// Has a single section, so a match at position 3 selects row 3 of section 0.
	/// </summary>
	public override void selectItem(ItemInstance item)
	{
		this.m_itemToBuy = null;

		if (item == null)
		{
			return;
		}
		int row = 0;
		foreach (ItemInstance i in this.m_fullInventory)
		{
			if (i == item)
			{
				this.m_shopTable.selectRowAtIndexPathanimatedscrollPosition(NSIndexPath.indexPathForIteminSection(row, 0), false, UITableViewScrollPosition.None);
				this.m_itemToBuy = item;
				break;
			}
			row++;
		}
	}

	public override ItemInstance getSelectedItem()
	{
		return this.m_itemToBuy;
	}

	private void dealloc()
	{
		this.m_shopTable.release();
		this.m_fullInventory.release();

		base.dealloc();
	}

	public override WQShopViewController initShopViewWithDelegate(WQShopViewDelegate shopViewDelegate)
	{
		base.initShopViewWithDelegate(shopViewDelegate);
		if (this != null)
		{
			this.m_fullInventory = null;
		}
		return this;
	}

	public override void onShow()
	{
		base.onShow();
		this.m_shopTable.delegateVar = this;
		this.m_shopTable.dataSource = this;

		NSArray vendorHeaders = NSBundle.mainBundle().loadNibNamedowneroptions("WQShopHeaderCell", null, null);
		foreach (UIView tmp in vendorHeaders)
		{
			WQShopHeaderCell cell = (WQShopHeaderCell)(object)tmp;
			this.m_headerHeight = (int)cell.frame.size.height;
		}

		NSArray cells = NSBundle.mainBundle().loadNibNamedowneroptions("WQShopCell", null, null);
		foreach (UIView tmp in cells)
		{
			WQShopCell cell = (WQShopCell)(object)tmp;
			this.m_bodyHeight = (int)cell.frame.size.height;
		}

		this.m_fullInventory = new NSMutableArray<ItemInstance>();
		this.refreshList();
	}

	/// <summary>
	/// Here the base class is hidden before the list is released.
	/// </summary>
	public override void onHide()
	{
		base.onHide();
		this.m_fullInventory.release();
		this.m_fullInventory = null;
	}

	/// <summary>
	/// Empty buyback slots are skipped, so row indexes are compacted just as in the buy list.
	/// </summary>
	private void refreshList()
	{
		if (this.m_fullInventory == null)
		{
			return;
		}

		this.m_fullInventory.removeAllObjects();
		for (int i = 0; i < this.m_buybackInventory.getTotalSlots(); i++)
		{
			ItemInstance item = this.m_buybackInventory.getItemInSlot(i);
			if (item == null)
			{
				continue;
			}
			this.m_fullInventory.addObject(item);
		}
		this.m_shopTable.reloadData();
	}

	public override void onActionPressed(int actionID)
	{
		if (actionID != 0)
		{   // action is always buy
			return;
		}

		if (this.m_itemToBuy == null)
		{
			return;
		}
		ItemSlot buySlot = this.m_itemToBuy.getOwningItemSlot();
		if (buySlot == null)
		{
			return;
		}

		// The charge is the sell value, the same figure the cells display because isToSell is set.
		int itemPrice = this.m_itemToBuy.getGoldSellValue();
		// When the party cannot afford the item, this path returns without showing a message.
		if (itemPrice > Adventure.it().getParty().getWallet().getGold())
		{
			return;
		}

		InventoryFixedSize stash = Adventure.it().getParty().getStash();
		if (stash.getFreeSlots() < 1)
		{
			// full stash
			OverlayMessageBox box = (OverlayMessageBox)(object)OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox);
			box.prepareToDisplayMessagewithTitledelegate(Localisation.GetLocalisedString("CANT_BUY_FULL_STASH_BODY"), Localisation.GetLocalisedString("CANT_BUY_FULL_STASH_TITLE"), this);
			box.displayWithCenterButton(Localisation.GetLocalisedString("LOC_OK"));

			return;
		}
		ItemSlot stashSlot = stash.getNextFreeSlot();
		if (stashSlot == null)
		{
			return;
		}

		// bam
		ItemSlot.swapItems(buySlot, stashSlot);
		Adventure.it().getParty().getWallet().subtractGold(itemPrice);

		// refresh our own data soruce
		this.refreshList();

		// notify any parent view
		this.m_shopViewDelegate.onItemBought();
	}

	// MessageBoxDelegate
	public void onMessageBoxButtonSelected(eMessageBoxButtonIndex response)
	{

	}

	// UITableViewDataSource
	public int numberOfSectionsInTableView(UITableView tableView)
	{
		// Always one section, even when the list is empty or null.
		return 1;
	}
	public int tableViewnumberOfRowsInSection(UITableView tableView, int section)
	{
		return this.m_fullInventory.count();
	}
	public UITableViewCell tableViewcellForRowAtIndexPath(UITableView tableView, NSIndexPath indexPath)
	{
		int row = indexPath.row;
		ItemInstance item = (ItemInstance)this.m_fullInventory.objectAtIndex(row);

		// create a table cell
		WQShopCell cell = (WQShopCell)(object)tableView.dequeueReusableCellWithIdentifier("WQShopCell");
		if (cell == null)
		{
			NSArray cells = NSBundle.mainBundle().loadNibNamedowneroptions("WQShopCell", null, null);
			foreach (UIView tmp in cells)
			{
				cell = (WQShopCell)(object)tmp;
			}
		}

		// Must be set before setupForItemInstance, which reads it to pick the gold value.
		cell.isToSell = true;

		cell.setupForItemInstance(item);

		cell.unityWidget.GetComponent<UIKeyNavigation>().onRight = ((WQShopController)(object)this.view.superview.superview.controller).m_actionButton.unityButton.gameObject;

		cell.setBackgroundColor(UIColor.clearColor);

		return cell;
	}

	// UITableViewDelegate
	public float tableViewheightForRowAtIndexPath(UITableView tableView, NSIndexPath indexPath)
	{
		return this.m_bodyHeight;
	}
	public void tableViewdidSelectRowAtIndexPath(UITableView tableView, NSIndexPath indexPath)
	{
		int row = indexPath.row;
		ItemInstance item = (ItemInstance)this.m_fullInventory.objectAtIndex(row);
		this.m_itemToBuy = item;
		this.m_shopViewDelegate.onItemSelected(item);
		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_confirm, eAudioChannel.eAudioChannelUI, false);
	}
	public float tableViewheightForHeaderInSection(UITableView tableView, int section)
	{
		// Reserves a fixed 64-point header area, while the header view below is null.
		return 64;
	}
	public UIView tableViewviewForHeaderInSection(UITableView tableView, int section)
	{
		return null;
	}
}
