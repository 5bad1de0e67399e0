/// <summary>
/// Presents a reward either as an item card or as a gold amount, and turns the player's button
/// choice into an "add_to_stash" flag for the event delegate. setItem and setGoldAmount switch
/// which views are visible by changing their alpha. Add to stash sends true and OK sends false at
/// once. Discard first goes through a message box whose delegate is this view, so its false flag is
/// sent only from onMessageBoxButtonSelected after the player confirms.
/// </summary>
public class EventViewReceiveItem : EventView, MessageBoxDelegate
{
	/// <summary>
	/// Button tags that onButtonPressed compares to tell which button sent the event.
	/// </summary>
	private const int kButtonDiscard = 0;
	private const int kButtonAddToStash = 1;
	private const int kButtonOK = 2;
    
    private UIView m_itemView;
    private ELROREL.UIButton m_discardButton;
    private ELROREL.UIButton m_addToStashButton;
    private ELROREL.UIButton m_inventoryButton;
    
    private UIView m_goldView;
    private ELROREL.UILabel m_goldAmountLabel;
    
    private ELROREL.UIButton m_okButton;
    
    public WQItemCard m_itemCard;
    
    public virtual void setItem(int itemID)
    {
        ItemInstance itemInstance = new ItemInstance(itemID);
        
        m_itemCard.setItemInstance(itemInstance);
        
        
        
        // When the card has a controller, pressing down from either description area moves key
        // navigation to the add-to-stash button.
        if (m_itemCard.m_itemCardController != null) {
        
            m_itemCard.m_itemCardController.m_itemDescriptionDragger.unityWidget.GetComponent<UIKeyNavigation>().onDown = m_addToStashButton.unityButton.gameObject;
            m_itemCard.m_itemCardController.m_rpItemDescriptionDragger.unityWidget.GetComponent<UIKeyNavigation>().onDown = m_addToStashButton.unityButton.gameObject;
        }
        
        m_itemView.alpha = 1.0f;
        m_goldView.alpha = 0.0f;
        
        // Reads the is_tutorial_dungeon flag from the dungeon blackboard folder. In a tutorial
        // dungeon the discard and inventory buttons are hidden, leaving add to stash as the
        // visible choice.
        NSMutableDictionary blackboard = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder);
        DictionaryValueItem isTutorialDungeonBoolValue = (DictionaryValueItem) (blackboard.objectForKey("is_tutorial_dungeon"));

        this.m_discardButton.alpha = (isTutorialDungeonBoolValue.boolValue() == true) ? 0.0f : 1.0f;
        this.m_addToStashButton.alpha = 1.0f;
        // OK stays hidden in item mode; only setGoldAmount shows it.
        m_okButton.alpha = 0.0f;
        
        this.m_itemCard.alpha = 1.0f;
        
        this.m_inventoryButton.alpha = (isTutorialDungeonBoolValue.boolValue() == true) ? 0.0f : 1.0f;
    }
    
    public virtual void setGoldAmount(int amount)
    {
        // For amount = 50 the label reads the YOU_HAVE_RECEIVED text, then 50, then the
        // LOC_GOLD_LOWER text.
        m_goldAmountLabel.text = string.Format("{0} {1} {2}", Localisation.GetLocalisedString("YOU_HAVE_RECEIVED"), amount, Localisation.GetLocalisedString("LOC_GOLD_LOWER"));
    
        m_itemView.alpha = 0.0f;
        m_goldView.alpha = 1.0f;
        m_okButton.alpha = 1.0f;
        
        // The card's item is set to null so no item from an earlier setItem call stays on it while
        // the gold view shows.
        m_itemCard.setItemInstance(null);
        this.m_itemCard.alpha = 0.0f;
        
        this.m_inventoryButton.alpha = 0.0f;
    }

    public void onInventoryTapped()
    {
        // Opens the character overlay on top of this event without sending anything to the
        // delegate.
        OverlayCharacterView overlay = (OverlayCharacterView) OverlayManager.it().getComponent(OverlayComponentType.eOverlayCharacterView);
        overlay.startDisplaying();
    }

    public virtual void onButtonPressed(object sender)
    {
        if ((m_eventDelegate == null) || m_eventDelegate.isActionCommitted()) 
        {
            return;
        }
        
        ELROREL.UIButton button = (ELROREL.UIButton) sender;
        
        NSMutableDictionary data = new NSMutableDictionary();
        
        // Add to stash and OK both reach the onViewEvent call at the end. Discard always returns
        // early before it.
        if (button.tag == kButtonAddToStash)
        {
            data.setObjectforKey(true, "add_to_stash");
        }
        else
        if (button.tag == kButtonOK)
        {
            data.setObjectforKey(false,"add_to_stash");
        }
        else
        if (button.tag == kButtonDiscard)
        {
            // Check to see if the player is allowed to discard this item :o)
            
            ItemInstance instance = this.m_itemCard.getItemInstance();
            if (instance != null)
            {
                ItemTemplate mainTemplate = instance.getItemTemplate();
                
                // Items that cannot be trashed get a single-button notice and nothing is sent, so
                // the event stays open for another choice.
                if (mainTemplate.isTrashable() == false)
                {
                    OverlayMessageBox messageBox = (OverlayMessageBox) OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox);
                    
                    messageBox.prepareToDisplayMessagewithTitledelegate(Localisation.GetLocalisedString("YOU_CANNOT_DISCARD"), Localisation.GetLocalisedString("YOU_CANNOT_DISCARD_TITLE"), this);
                	messageBox.displayWithCenterButton(Localisation.GetLocalisedString("LOC_OK"));
                
                	return;		// NOTE NOTE we don't want send anything down yet
                }
            }
            
            // Trashable items, or a card with no item, get a confirm box with Discard as the right
            // button and Cancel as the left.
            OverlayMessageBox messageBox2 = (OverlayMessageBox) OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox);
            
            messageBox2.prepareToDisplayMessagewithTitledelegate(Localisation.GetLocalisedString("ARE_YOU_SURE_DISCARD"), Localisation.GetLocalisedString("ARE_YOU_SURE"), this);
			messageBox2.displayWithRightButtonleftButton(Localisation.GetLocalisedString("LOC_DISCARD"), Localisation.GetLocalisedString("LOC_CANCEL"));
            
            return;		// NOTE NOTE we don't want send anything down yet
        }
        
    	m_eventDelegate.onViewEvent(data);
    }
    
    private void dealloc()
    {
        m_itemView.release();
        m_itemCard.release();
        m_discardButton.release();
        m_addToStashButton.release();
        
        m_goldView.release();
        m_goldAmountLabel.release();
        m_okButton.release();
    
    	base.dealloc();
    }
    
    public override object initWithCoder(NSCoder aDecoder)
    {
        base.initWithCoder(aDecoder);
        
        if (this != null)
        {
        }
    	
        return this;
    }
    
    public void onMessageBoxButtonSelected(eMessageBoxButtonIndex response)
    {
        // Only the right button, Discard, sends add_to_stash false. Any other button, such as
        // Cancel, sends nothing and leaves the event waiting.
        if (response == eMessageBoxButtonIndex.eMBRightButton)
        {
            NSMutableDictionary data = new NSMutableDictionary();
            data.setObjectforKey(false, "add_to_stash");

        	m_eventDelegate.onViewEvent(data);
        }
    }
}
