/*
 * Lists the items in the party stash in one table section, skipping empty slots, and sells either
 * the selected row or, when nothing is selected, each vendor item in turn. A sold item moves into
 * the buy-back inventory that the base class holds, or is deleted if legendary. The party wallet
 * gets its sell value, and the delegate gets onItemSold. onShow creates the list and onHide
 * releases it, and refreshList does nothing in between. actionLocked turns sale requests away
 * until something clears it again, such as the delegate handling a new selection.
 */
using ExtensionMethods;

public class WQShopSellController : WQShopViewController, UITableViewDataSource, UITableViewDelegate
{
	private UITableView m_shopTable;

	private NSMutableArray<ItemInstance> m_fullInventory;

	private ItemInstance m_itemToSell;

	private int m_headerHeight;
	private int m_bodyHeight;

	public WQShopSellController()
	{
	}
	
	public void tableViewRememberLastSelected(UnityEngine.GameObject go)
	{
		m_shopViewDelegate.rememberLastSelected(go);
	}

	public System.Type getTableCellAttachmentType()
	{
		return typeof(UITableCellAttachment);
	}

	/// <summary>
	/// Counts section 0's rows, which come from m_fullInventory, so this is the number of stash
	/// items listed. The delegate enables its action button only when this is non-zero.
	/// </summary>
	public virtual uint getSellItemCount()
	{
		return (uint)m_shopTable.numberOfRowsInSection(0);
	}

	public override ItemInstance getSelectedItem()
	{
		return m_itemToSell;
	}
	
	private void dealloc()
	{
		m_shopTable.release();
		m_fullInventory.release();
		base.dealloc();
	}
	
	public override WQShopViewController initShopViewWithDelegate(WQShopViewDelegate shopViewDelegate)
	{
		base.initShopViewWithDelegate(shopViewDelegate);
		
		if (this != null)
		{
			m_itemToSell = null;
			m_fullInventory = null;
			
			actionLocked = false;
		}
		
		return this;
	}

	public override void onShow()
	{
		base.onShow();

		m_shopTable.delegateVar = this;
		m_shopTable.dataSource = this;
		
		actionLocked = false;

		// The nibs are loaded only to measure cell heights. If an array holds several views, the
		// last one's height is kept. m_headerHeight is stored, but the header callback returns a
		// fixed 64.
		NSArray headerArray = NSBundle.mainBundle().loadNibNamedowneroptions("WQShopHeaderCell", null, null);
		foreach (UIView view in headerArray)
		{
			WQShopHeaderCell headerCell = (WQShopHeaderCell)view;
			m_headerHeight = (int)headerCell.frame.size.height;
		}
		
		NSArray cellArray = NSBundle.mainBundle().loadNibNamedowneroptions("WQShopCell", null, null);
		foreach (UIView view in cellArray)
		{
			WQShopCell shopCell = (WQShopCell)view;
			m_bodyHeight = (int)shopCell.frame.size.height;
		}
		
		m_fullInventory = new NSMutableArray<ItemInstance>();
		refreshList();
	}
	
	public override void onHide()
	{
		base.onHide();
		m_fullInventory.release();
		m_fullInventory = null;
	}

	private void refreshList()
	{
		// Before onShow or after onHide there is no list, so nothing is rebuilt.
		if (m_fullInventory == null) return;
		
		m_fullInventory.removeAllObjects();
		
		InventoryFixedSize stash = Adventure.it().getParty().getStash();
		// Walks every slot index, empty ones included. Null slots are skipped, so rows follow slot
		// order with the gaps closed.
		for (int i = 0; i < stash.getTotalSlots(); i++)
		{
			ItemInstance item = stash.getItemInSlot(i);
			if (item != null)
			{
				m_fullInventory.addObject(item);
			}
		}
		
		m_shopTable.reloadData();
	}

	private void sellAllJunk()
	{
		actionLocked = true;
		
		// Becomes true once at least one item has been sold. Only then is the list rebuilt with
		// the lock left on; otherwise the lock is released again.
		bool canEverythingFit = false;
		
		foreach (ItemInstance item in m_fullInventory)
		{
			if (item == null) continue;
			if (item.getItemTemplate().isVendorItem() == false)
			{
				continue;
			}
			
			ItemSlot beingSoldSlot = item.getOwningItemSlot();
			if (beingSoldSlot == null)
			{
				continue;
			}
			
			// A full buy-back inventory ends the loop, and items sold before that point stay sold.
			ItemSlot buyBackSlot = m_buybackInventory.getNextFreeSlot();
			if (buyBackSlot == null)
			{
				break;
			}
			
			ItemSlot.swapItems(beingSoldSlot, buyBackSlot);
			
			int goldValue = item.getGoldSellValue();
			Adventure.it().getParty().getWallet().addGold(goldValue);
			m_shopViewDelegate.onItemSold(item);
			
			canEverythingFit = true;
		}
		
		if (canEverythingFit)
		{
			refreshList();
			AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_gold, eAudioChannel.eAudioChannelUI);
		}
		else
		{
			actionLocked = false;
		}
	}
		
	public override void onActionPressed(int actionID)
	{
		// Only action id 0 is handled, and any other tag is ignored.
		if (actionID != 0)
		{
			return;
		}
		if (actionLocked)
		{
			return;
		}
		
		// With no selected row, the press sells all junk instead.
		if (m_itemToSell == null)
		{
			sellAllJunk();
			return;
		}

		ItemSlot beingSoldSlot = m_itemToSell.getOwningItemSlot();
		if (beingSoldSlot == null)
		{
			return;	
		}

		// The value is read before the slot changes, because a legendary item is deleted below.
		int goldValue = m_itemToSell.getGoldSellValue();
		
		// The sale needs a free buy-back slot even for a legendary item, which is deleted rather
		// than stored there.
		ItemSlot buyBackSlot = m_buybackInventory.getNextFreeSlot();
		if (buyBackSlot == null)
		{
			return;
		}
		
		// The lock is set only after every check passes, so a refused sale leaves the action
		// available.
		actionLocked = true;

		if (m_itemToSell.getItemTemplate().isLegendary())
		{
			beingSoldSlot.clearSlotAndDeleteItem();
		}
		else
		{
			ItemSlot.swapItems(beingSoldSlot, buyBackSlot);
		}
		
		Adventure.it().getParty().getWallet().addGold(goldValue);
		
		m_shopViewDelegate.onItemSold(m_itemToSell);

		m_itemToSell = null;

		refreshList();
		
		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_gold, eAudioChannel.eAudioChannelUI);
	}

	public int numberOfSectionsInTableView(UITableView tableView)
	{
		return 1;
	}
	
	public int tableViewnumberOfRowsInSection(UITableView tableView, int section)
	{
		return (int)m_fullInventory.count();
	}
	
	public UITableViewCell tableViewcellForRowAtIndexPath(UITableView tableView, NSIndexPath indexPath)
	{
		int row = indexPath.row;
		ItemInstance itemInstance = m_fullInventory.objectAtIndex(row);
		
		WQShopCell cell = (WQShopCell)tableView.dequeueReusableCellWithIdentifier("WQShopCell");
		
		if (cell == null)
		{
			NSArray arr = NSBundle.mainBundle().loadNibNamedowneroptions("WQShopCell", null, null);
			foreach (UIView view in arr)
			{
				cell = (WQShopCell)view;
			}
		}
		cell.isToSell = true;
		cell.setupForItemInstance(itemInstance);
		// Wires keyboard navigation to the right from each row to the owning shop's action button.
		// That owner is found two superviews up, and the cast throws if it is not a
		// WQShopController.
		cell.unityWidget.GetComponent<UIKeyNavigation>().onRight = ((WQShopController)view.superview.superview.controller).m_actionButton.unityButton.gameObject;
		cell.setBackgroundColor(UIColor.clearColor);
		return cell;
	}

	public float tableViewheightForRowAtIndexPath(UITableView tableView, NSIndexPath indexPath)
	{
		return m_bodyHeight;
	}
	
	public void tableViewdidSelectRowAtIndexPath(UITableView tableView, NSIndexPath indexPath)
	{
		int row = indexPath.row;
		// Ignores a row index past the end of the list, such as one left over after the list
		// shrank.
		if (row >= m_fullInventory.count()) return;

		ItemInstance itemInstance = (ItemInstance)m_fullInventory.objectAtIndex(row).pointerValue();
		
		m_itemToSell = itemInstance;
		
		m_shopViewDelegate.onItemSelected(itemInstance);
		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_confirm, eAudioChannel.eAudioChannelUI);
	}

	/// <summary>
	/// Clears the selection first, so a null item or one no longer listed leaves nothing selected.
	/// A match is found by reference and highlighted without animation or scrolling.
	/// </summary>
	public override void selectItem(ItemInstance item)
	{
		m_itemToSell = null;
		
		if (item == null)
		{
			return;
		}
		int row = 0;
		foreach (ItemInstance anItem in m_fullInventory)
		{
			if (anItem == item)
			{
				m_shopTable.selectRowAtIndexPathanimatedscrollPosition(
					NSIndexPath.indexPathForIteminSection(row, 0), false, UITableViewScrollPosition.None);
				m_itemToSell = item;
				return;
			}
			row++;
		}
	}
	
	public float tableViewheightForHeaderInSection(UITableView tableView, int section)
	{
		return 64f;
	}
	
	/// <summary>
	/// No header view is supplied, even though each section reserves 64 points of header height.
	/// </summary>
	public UIView tableViewviewForHeaderInSection(UITableView tableView, int section)
	{
		return null;
	}
}
