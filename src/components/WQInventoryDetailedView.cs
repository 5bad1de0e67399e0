/*
 * Lists the filled slots of a fixed-size inventory as a vertical column of
 * WQItemDetailedController views. setInventory creates one controller per slot, with this view as
 * its delegate. refresh detaches all views and re-adds only the slots holding an item, packed
 * without gaps. A controller's selection comes back through onItemSelected, which marks it
 * selected and forwards the id to inventoryDelegate, which must be set.
 */
using UnityEngine;



public class WQInventoryDetailedView : ELROREL.UIScrollView, WQItemDetailedDelegate
{
	private NSMutableArray<WQItemDetailedController> m_itemViews;
	private InventoryFixedSize m_inventory;
	public WQInventoryDetailedDelegate inventoryDelegate;
	public int topBufferSize;
	public int bottomBufferSize;
	public int verticalSpacingSize;
	
	public virtual void selectItem(int itemID)
	{
		for( int i = 0; i < m_inventory.getTotalSlots(); ++i ) {
			WQItemDetailedController ctrl = m_itemViews.objectAtIndex(i);
			// itemID is a slot index, matching the view tag that refresh assigns.
			if( itemID == i ) {
				ctrl.setIsSelected(true);
			} else {
				ctrl.setIsSelected(false);
			}
		}
	}
	
	public virtual void setInventory(InventoryFixedSize inventory)
	{
		removeAllViewsFromSuperviews();
		m_itemViews.removeAllObjects();
		m_inventory = inventory;

		if(m_inventory == null) {
			return;
		}
		
		for( int i = 0; i < m_inventory.getTotalSlots(); ++i ) {
			WQItemDetailedController item = (new WQItemDetailedController()).initItemDetailed();
			item.delegateVar = this;
			
			m_itemViews.addObject(item);
		}

		refresh();
	}
	
	public virtual InventoryFixedSize getInventory()
	{
		return m_inventory;
	}
	
	public virtual void refresh()
	{
		removeAllViewsFromSuperviews();
		int i = 0; // counter of items added to the view
		int y = topBufferSize;
		for(int j=0; j < m_inventory.getTotalSlots(); j++) {
			ItemSlot slot = m_inventory.getItemSlot(j);
			ItemInstance item = slot.getItem();
			if(item != null) {
				// Controllers are indexed by slot j but positioned by i, the count of items
				// already placed, so empty slots leave no gap. Example: items in slots 0, 2 and 4,
				// with 60-pixel views, spacing 2 and buffers 2, land at y 2, 64 and 126. The
				// content height is 2 + 3*62 + 2 = 190.
				WQItemDetailedController itemController = m_itemViews.objectAtIndex(j);
				itemController.view.tag = j;
				y += setViewPositionindex(itemController.view, i);

				itemController.setForItemInstance(item);
				addSubview(itemController.view);
				i++;
			}
		}
		y += bottomBufferSize;
		contentSize = CGSize.Make(0.0f, y);
	}
	
	private void dealloc()
	{
		m_itemViews.release();
		base.dealloc();
	}
	
	public override object initWithCoder(NSCoder aDecoder)
	{
		base.initWithCoder(aDecoder);
		if ( this != null )
		{
			backgroundColor = UIColor.clearColor;
			m_itemViews = new NSMutableArray<WQItemDetailedController>();
			
			topBufferSize = 2;
			bottomBufferSize = 2;
			verticalSpacingSize = 2;
			
			delegateVar = null;
		}
		return this;
	}
	
	private void removeAllViewsFromSuperviews()
	{
		foreach( WQItemDetailedController ctrl in m_itemViews ) {
			UIView view = ctrl.view;
			// Only attached views are removed, so calling this twice in a row does nothing the
			// second time.
			if(view.superview != null) {
				view.removeFromSuperview();
			}
		}
	}

	int setViewPositionindex(UIView view, int index)
	{
		CGRect viewFrame = view.frame;

		int itemHeight = (int)viewFrame.size.height;
		int x = 0;
		int y = topBufferSize + (itemHeight+verticalSpacingSize)*index;

		view.transform = CGAffineTransform.MakeTranslation(x,y);

		return itemHeight + verticalSpacingSize;
	}

	public void onItemSelected(int itemID)
	{
		selectItem(itemID);
		inventoryDelegate.onItemSelected(itemID);
	}
}
