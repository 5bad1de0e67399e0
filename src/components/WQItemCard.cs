/*
 * Wraps a WQItemCardController built in initWithCoder. The controller's view sits inside a
 * container view of the same size, which is added as a subview. The other methods pass item,
 * warrior type and sell-value settings on to the controller. Every method except setShowSellValue
 * and rememberLastSelected assumes initWithCoder has run.
 */
using UnityEngine;


public class WQItemCard : UIView
{
	public WQItemCardController m_itemCardController;
	private UIView m_cardControllerView;	

	public WQItemCard()
	{
	}
	
	public void rememberLastSelected(GameObject go)
	{
		if (m_itemCardController != null)
		{
			// Both draggers must exist; then pressing left from either one leads to go.
			if (m_itemCardController.m_itemDescriptionDragger != null && m_itemCardController.m_rpItemDescriptionDragger != null)
			{
				m_itemCardController.m_itemDescriptionDragger.unityWidget.GetComponent<UIKeyNavigation>().onLeft = go;
				m_itemCardController.m_rpItemDescriptionDragger.unityWidget.GetComponent<UIKeyNavigation>().onLeft = go;
			}
		}
	}

	public virtual ItemInstance getItemInstance()
	{
		return m_itemCardController.item;
	}

	public virtual void setShowSellValue(bool showSellValue)
	{
		if (m_itemCardController != null)
		{
			m_itemCardController.showSellValue = showSellValue;
		}
	}
	
	public virtual void setItemInstance(ItemInstance itemInstance)
	{
		// A null item hides the card through alpha 0 instead of removing it. The panel refresh
		// applies the change when the widget has a panel.
		m_itemCardController.view.alpha = (itemInstance != null) ? 1.0f : 0.0f;
		m_itemCardController.setItem(itemInstance);

		if (m_itemCardController.view.unityWidget.panel != null)
		{
			m_itemCardController.view.unityWidget.panel.Refresh();
		}
	}
	
	public virtual void setWarriorType(WQWarriorType warriorType)
	{
		m_itemCardController.setWarriorType(warriorType);
	}
	
	void dealloc()
	{
		m_itemCardController.release();
		base.dealloc();
	}
	
	public override object initWithCoder(NSCoder aDecoder)
	{
		base.initWithCoder(aDecoder);
		if ( this != null )
		{
			m_itemCardController = new WQItemCardController().initItemCard();
			m_cardControllerView = new UIView().initWithFrame(CGRect.Make(0.0f, 0.0f, m_itemCardController.view.frame.size.width, m_itemCardController.view.frame.size.height));
			addSubview(m_cardControllerView);
			m_cardControllerView.addSubview(m_itemCardController.view);			
		}
		
		return this;
	}	
}
