
/// <summary>
/// Base class for the shop panels. It loads the nib named after the runtime type, keeps the
/// delegate that receives selection and sale events, and stores the buy-back inventory that the
/// owner passes in through setBuybackInventory. Its other hooks are empty defaults for subclasses
/// to override, and getSelectedItem returns null.
/// </summary>
public class WQShopViewController : UIViewController
{
	protected WQShopViewDelegate m_shopViewDelegate;
	protected InventoryFixedSize m_buybackInventory;
	
	public bool actionLocked;

	public WQShopViewController()
	{
	}

	public virtual WQShopViewController initShopViewWithDelegate(WQShopViewDelegate shopViewDelegate)
    {
		// GetType gives the runtime type, so each subclass loads its own nib.
		string nibPath = AssetManager.getFilePath(NSString.stringWithFormat("%s", GetType().Name), "nib");
		base.initWithNibNamebundle(System.IO.Path.GetFileNameWithoutExtension(nibPath), null);
		
		if (this != null)
		{
			m_shopViewDelegate = shopViewDelegate;
			m_buybackInventory = null;
		}
		
		return this;
	}
	
	public virtual void onActionPressed(int actionID)
	{
	}
	
	public virtual void setInventory(InventoryFixedSize inventory)
	{
	}
	
	public virtual void setBuybackInventory(InventoryFixedSize buybackInventory)
	{
		m_buybackInventory = buybackInventory;
	}
	
	public virtual void selectItem(ItemInstance item)
	{
	}
	
	public virtual ItemInstance getSelectedItem()
	{
		return null;
	}

	public virtual void onShow()
	{
	}
	
	public virtual void onHide()
	{
	}
	
	protected void dealloc()
	{
		base.dealloc();
	}
}
