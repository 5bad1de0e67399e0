/*
 * Shows a single item as a centred, fading card overlay. displayWithItemInstance builds an
 * ItemInstance for the given ID, attaches the card controller's view and turns dungeon focus off.
 * While displaying, each gameUpdate either asks OverlayManager to show the overlay again or, on
 * Escape or joystick button 1, turns focus back on and stops. Once the fade-out finishes, the card
 * is emptied and the instance disposed.
 */
using UnityEngine;


public class OverlayItemCard : OverlayComponent
{
	UIView  m_itemCardView;
	WQItemCardController 	m_cardController;
	ItemInstance 			m_itemInstance;
	private bool 			m_display;

	public OverlayItemCard()
	{
	}

	/// <summary>
	/// Any instance left from an earlier display is disposed before the new one is created, so
	/// repeated calls hold at most one ItemInstance.
	/// </summary>
	public virtual void displayWithItemInstance(int itemID)
	{
		if(m_itemInstance != null)
		{
			m_itemInstance.Dispose();
		}
		
		m_itemInstance = null;
		m_itemInstance = new ItemInstance(itemID, -1);
		
		if(m_itemInstance != null)
		{
			m_itemCardView.addSubview(m_cardController.view);
			
			m_cardController.setItem(m_itemInstance);
		}
		
		DungeonFocus.Enable(false);

		m_display = true;
	}
	
	public virtual void onFinishPressed()
	{
		DungeonFocus.Enable(true);
		
		m_display = false;
	}
	
	public override void dealloc()
	{
		if(m_cardController != null)
		{
			if(m_cardController.view.superview != null)
				m_cardController.view.removeFromSuperview();
			
			m_cardController.release();
			
			m_cardController = null;
		}
		
		m_itemCardView.release();
		
		base.dealloc();
	}

	override public OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
	{
		base.initWithViewofType(view, theType);
		
		name = "Item Card";
		
		showAnimation = OverlayAnimation.eOverlayAnimationFade;
		hideAnimation = OverlayAnimation.eOverlayAnimationFade;
		
		showAnimationDuration = 0.35f;
		hideAnimationDuration = 0.35f;
		
		// Centres the card: a core width of 1024 and a card width of 600 give x = (1024 - 600) *
		// 0.5 = 212, and y is worked out the same way from the heights.
		targetTransform = new Vector2((m_coreView.bounds.size.width - this.view.bounds.size.width)*0.5f, (m_coreView.bounds.size.height - this.view.bounds.size.height)*0.5f);

		m_cardController = null;
		
		m_itemInstance = null;

		m_display = false;

		m_cardController = new WQItemCardController().initItemCard();

		return this;
	}

	override public void onAnimationOutFinished()
	{
		base.onAnimationOutFinished();
		
		// The card is cleared of its item before the instance it showed is disposed below.
		m_cardController.setItem(null);
		
		if(m_cardController.view.superview != null)
			m_cardController.view.removeFromSuperview();
		
		if(m_itemInstance != null)
		{
			if(m_itemInstance != null)
			{
				m_itemInstance.Dispose();
			}
			
			m_itemInstance = null;
		}
	}

	override public void gameUpdate(float timeStep)
	{
		if(!m_display)
		{
			return;
		}

		if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton1))
		{
			onFinishPressed();
		}
		else
		{
			// While displaying and no exit key is pressed, the overlay is requested again on every
			// frame.
			OverlayManager.it().showComponent(OverlayComponentType.eOverlayItemCard);
		}
	}

	public bool isDisplaying()
	{
		return m_display;
	}
}
