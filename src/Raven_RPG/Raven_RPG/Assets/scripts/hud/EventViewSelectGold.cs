/*
 * Lets the player enter a gold amount on four digit reels, with index 0 as the units digit.
 * setGold splits a number across the reels, and setNumReels disables the high reels that are not
 * needed. The plus and minus buttons wrap a single reel's digit, and onOKPressed reads the reels
 * back into a number sent under "gold". The three outlet collections are sorted by tag so that
 * index i in each refers to the same reel.
 */
using ExtensionMethods;
public class EventViewSelectGold : EventView
{
    public ELROREL.UILabel m_caption;
    public ELROREL.UILabel m_playerGold;
    
    public NSArray<ELROREL.UIButton> m_plusButtons;
    public NSArray<ELROREL.UILabel> m_reelLabels;
    public NSArray<ELROREL.UIButton> m_minusButtons;
    
    public override void setupOutletCollection()
    {
        m_plusButtons.Sort(UIView.compareTag);
        m_reelLabels.Sort(UIView.compareTag);
        m_minusButtons.Sort(UIView.compareTag);
    }
    
    /// <summary>
    /// Writes the lowest digit first: 1234 gives reel 0 '4', reel 1 '3', reel 2 '2' and reel 3 '1'.
    /// Digits above the fourth are dropped, so 12345 shows as 2345.
    /// </summary>
    public virtual void setGold(int gold)
    {
        for (int i = 0; i < 4; ++i)
        {
            ELROREL.UILabel reelLabel = m_reelLabels.objectAtIndex(i);
            int digitValue = gold % 10;
            reelLabel.text = digitValue.stringValue();
            
            gold /= 10;
        }
    }
    
    /// <summary>
    /// Reels below numReels are enabled, and those from numReels up to 3 are forced to 0 and greyed
    /// out. So numReels = 2 limits entry to 0 to 99. Both loops assume at most four reels.
    /// </summary>
    public virtual void setNumReels(int numReels)
    {
        for (int i = 0; i < numReels; ++i)
        {
            ELROREL.UILabel reelLabel = m_reelLabels.objectAtIndex(i);
            reelLabel.backgroundColor = UIColor.blackColor;
            
            ELROREL.UIButton plusButton = m_plusButtons.objectAtIndex(i);
            plusButton.enabled = true;
            plusButton.alpha = 1.0f;
            
            ELROREL.UIButton minusButton = m_minusButtons.objectAtIndex(i);
            minusButton.enabled = true;
            minusButton.alpha = 1.0f;
        }
        
        // Deactivate the un-required reels here
        for (int i = numReels; i < 4; ++i)
        {
            ELROREL.UILabel reelLabel = m_reelLabels.objectAtIndex(i);
            reelLabel.text = "0";
            reelLabel.backgroundColor = UIColor.redColor;
            
            ELROREL.UIButton plusButton = m_plusButtons.objectAtIndex(i);
            plusButton.enabled = false;
            plusButton.alpha = 0.5f;
            
            ELROREL.UIButton minusButton = m_minusButtons.objectAtIndex(i);
            minusButton.enabled = false;
            minusButton.alpha = 0.5f;
        }
    }
    
    public virtual void onReelUp(ELROREL.UIButton button)
    {
        // A button's tag is its reel index, so plus and minus buttons must be tagged 0 to 3 to
        // match the sorted labels.
        var reelLabel = m_reelLabels.objectAtIndex(button.tag);
        
        var number = reelLabel.text.intValue();
        
        ++number;
        
        // Wraps 9 to 0 without carrying into the next reel; onReelDown wraps 0 to 9 the same way.
        if (number > 9)
        {
        	number = 0;
        }
        
        reelLabel.text = number.stringValue();
    }   

    public virtual void onReelDown(ELROREL.UIButton button)
    {
        var reelLabel = m_reelLabels.objectAtIndex(button.tag);
        
        var number = reelLabel.text.intValue();
        
        number--;
        
        if (number < 0)
        {
        	number = 9;
        }
        
        reelLabel.text = number.stringValue();

    }   

    public virtual void onOKPressed()
    {
        if ((m_eventDelegate == null) || m_eventDelegate.isActionCommitted()) 
        {
            return;
        }

        int gold = 0;
        
        int column = 1;
        // column runs 1, 10, 100, 1000, so reels reading 4, 3, 2, 1 rebuild 1234, the inverse of
        // setGold.
        for (int i = 0; i < 4; ++i)
        {
            ELROREL.UILabel reelLabel = m_reelLabels.objectAtIndex(i);
            
            gold += ((int)reelLabel.text.intValue()) * column;
            
            column *= 10;
        }

        var data = new NSMutableDictionary();
        
        data.setObjectforKey(gold, "gold");

        m_eventDelegate.onViewEvent(data);
    }
    
    public override void dealloc()
    {
        m_playerGold.release();
        m_caption.release();
        
        m_plusButtons.release();
        m_reelLabels.release();
        m_minusButtons.release();
        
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
    
    public override void onEventBegin(IEventWithView delegateVar)
    {
        base.onEventBegin(delegateVar);
        
        // Shows the party's current gold beside the reels when the event starts.
        m_playerGold.text = Adventure.it().getParty().getWallet().getGold().stringValue();
    }
}
