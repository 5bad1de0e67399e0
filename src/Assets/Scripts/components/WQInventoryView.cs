/*
 * Shows a fixed-size inventory as a scrolling grid with one WQItemView per slot. setInventory
 * rebuilds the views, places them in rows with setViewPositionindex and sizes the scroll content.
 * refresh then binds each slot's item to the view at the same index. enableInventoryView,
 * matchQuality and matchWarriorType store filters and rerun refreshItemViewStatus, which finds
 * each view's slot through customID2. m_itemViews exists only after initWithCoder, so that must
 * run first.
 */
using UnityEngine;

public class WQInventoryView : ELROREL.UIScrollView
{
	private NSMutableArray<WQItemView> m_itemViews;
	private InventoryFixedSize m_inventory;
	public int leftBufferSize;
	public int rightBufferSize;
	public int topBufferSize;
	public int bottomBufferSize;
	public int horizontalSpacingSize;
	public int verticalSpacingSize;
	
	private bool m_isEnabled;
	private WQItemQuality m_matchQuality;
	private WQWarriorType m_matchWarriorType;
	private WQItemQuality m_backingQuality;
	
	public virtual void setInventory(InventoryFixedSize inventory)
	{
		foreach(WQItemView view in m_itemViews) {
			view.removeFromSuperview();
			view.DestroyUnityObjects();
		}

		m_itemViews.removeAllObjects();
		m_inventory = inventory;
		
		if(m_inventory == null) {
			return;
		}

		CGRect itemFrame = CGRect.Make(0.0f, 0.0f, 40.0f, 40.0f);
		if (DeviceSettings.it().getInterfaceIdiom() == AKUIUserInterfaceIdiom.AKUIUserInterfaceIdiomPad)
		{
			itemFrame = CGRect.Make(0.0f, 0.0f, 80.0f, 80.0f);
		}

		int height = 0;

		for( int i = 0; i < m_inventory.getTotalSlots(); ++i ) {
			WQItemView itemView = (WQItemView)new WQItemView().initWithFrame(itemFrame);
			itemView.customID1 = this.tag;
			// customID2 holds the slot index, which refreshItemViewStatus reads back to look up
			// the item.
			itemView.customID2 = i;
			itemView.isDisabled = false;

			// Every call returns the same total grid height, so the value left after the loop is
			// the content height.
			height = setViewPositionindex(itemView, i);

			itemView.setBackingQuality(m_backingQuality);
			
			addSubview(itemView);
			
			m_itemViews.addObject(itemView);
		}

		contentSize = CGSize.Make(0, height);
		refresh();
	}
	
	public virtual InventoryFixedSize getInventory()
	{
		return m_inventory;
	}
	
	public virtual void refresh()
	{
		// Assumes setInventory ran with a non-null inventory, so view i exists for each slot i.
		for( int i = 0; i < m_inventory.getTotalSlots(); ++i ) {
			ItemSlot slot = m_inventory.getItemSlot(i);
			ItemInstance item = slot.getItem();
			WQItemView itemView = m_itemViews.objectAtIndex(i);
			itemView.setForItemInstance(item);
		}
	}
	
	public virtual void enableInventoryView(bool enable)
	{
		m_isEnabled = enable;
		refreshItemViewStatus();
	}
	
	public virtual void matchQuality(WQItemQuality quality)
	{
		m_matchQuality = quality;
		refreshItemViewStatus();
	}
	
	public virtual void matchWarriorType(WQWarriorType warriorType)
	{
		m_matchWarriorType = warriorType;
		refreshItemViewStatus();
	}
	
	public virtual void setBackingQuality(WQItemQuality quality)
	{
		// Stored as well, so views created by a later setInventory get the same backing.
		m_backingQuality = quality;
		
		foreach(WQItemView itemView in m_itemViews) {
			itemView.setBackingQuality(quality);
		}
	}
	
	public virtual void printStatuses()
	{
		foreach(WQItemView itemView in m_itemViews) {
			
		}
	}
	
	void dealloc()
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
			m_itemViews = new NSMutableArray<WQItemView>();
			
			leftBufferSize = 0;
			rightBufferSize = 0;	
			topBufferSize = 0;
			bottomBufferSize = 0;
			horizontalSpacingSize = 4;
			verticalSpacingSize = 4;

			m_isEnabled = true;
			m_matchQuality = WQItemQuality.eWQItemQualityNone;
			m_matchWarriorType = WQWarriorType.eWQWarriorNone;
			m_backingQuality = WQItemQuality.eWQItemQualityNone;
		}
		return this;
	}

	int setViewPositionindex(UIView view, int index)
	{
		CGRect viewFrame = view.frame;

		int itemWidth = (int)viewFrame.size.width;
		int itemHeight = (int)viewFrame.size.height;

		int numberOfTotalPixels = (int)frame.size.width;
		// rowCount is how many items fit across the width after the buffers. Example: width 200,
		// no buffers, 40-pixel items and spacing 4 give rowCount 200/44 = 4. With 10 slots
		// totalrowCount is 3, and index 5 lands in column 1, row 1 at (44, 44). The returned
		// height is 40*3 + 4*2 = 128. The width must fit at least one item plus its spacing,
		// otherwise index % rowCount divides by zero.
		int rowCount = (int)((numberOfTotalPixels-leftBufferSize-rightBufferSize)/(itemWidth+horizontalSpacingSize));
		int totalrowCount = Mathf.CeilToInt((float)m_inventory.getTotalSlots() / (float)rowCount); 

		int difference = (index % rowCount);
		int extraRow = (index / rowCount);
		
		int x = leftBufferSize + (itemWidth + horizontalSpacingSize) * difference;
		int y = topBufferSize + (itemHeight+verticalSpacingSize)*extraRow;
		view.transform = CGAffineTransform.MakeTranslation(x,y);

		return topBufferSize + bottomBufferSize + (itemHeight * totalrowCount + verticalSpacingSize * (totalrowCount - 1));
	}
	
	private void refreshItemViewStatus()
	{
		// A disabled inventory disables every view. Otherwise empty slots stay enabled and items
		// the matched warrior type can't equip are disabled. A quality mismatch disables a view
		// only when a match quality other than None is set.
		foreach(WQItemView itemView in m_itemViews) {
			if(!m_isEnabled) {
				itemView.isDisabled = true;
			} else {
				int slot = itemView.customID2;
				ItemInstance item = m_inventory.getItemInSlot(slot);
				if(item == null) {
					itemView.isDisabled = false;
				} else if( !item.canWarriorEquip(m_matchWarriorType) ) {
					itemView.isDisabled = true;
				} else if( (item.getItemQuality() != m_matchQuality) && (m_matchQuality != WQItemQuality.eWQItemQualityNone) ) {
					itemView.isDisabled = true;
				} else {
					itemView.isDisabled = false;
				}
			}
		}
	}
}
