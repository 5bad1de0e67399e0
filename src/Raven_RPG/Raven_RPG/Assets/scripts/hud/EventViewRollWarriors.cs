/// <summary>
/// Shows one animated roll view per warrior in tag-ordered sockets and waits for every animation
/// before moving on. Each createWarriorRoll call adds a view, counts it in m_viewCount and hides
/// the OK button. update drives every view, and each onAnimationFinished callback lowers the count.
/// When the count reaches zero, the view either notifies the event delegate directly or shows OK so
/// the player can continue.
/// </summary>
public class EventViewRollWarriors : EventView, WarriorEventRollViewDelegate
{
    private NSArray<UIView> m_viewSockets;
    private ELROREL.UIButton m_okButton;
    private NSMutableArray m_viewItems;
    private int m_viewCount;
    private bool m_returnOnAnimationFinished;
    
    public override void setupOutletCollection()
    {
        // Sorting by tag makes the index passed to createWarriorRoll pick sockets in tag order,
        // whatever order the collection was loaded in.
        m_viewSockets.Sort(UIView.compareTag);
    }

    public virtual int createWarriorRollunitrollConditionIDreturnWhenAnimationFinished(int index, Unit unit, int rollID, bool returnOnAnimationFinished)
    {
        WarriorEventRollView warriorView = (WarriorEventRollView) new WarriorEventRollView().initWithNibNamebundle(null, null);
        warriorView.delegateVar = this;

        UIView viewSocket = m_viewSockets.objectAtIndex(index);
        viewSocket.addSubview(warriorView.view);
        
        m_viewItems.addObject(warriorView);
        
        // Each call overwrites this flag, so only the last call's value counts. It is read when
        // the final animation finishes.
        m_returnOnAnimationFinished = returnOnAnimationFinished;
        
        ++m_viewCount;
        
        m_okButton.alpha = 0.0f;
    	m_okButton.enabled = false;
        
        // Returns whatever the roll view's setup reports for this unit and roll ID.
        return warriorView.setWithUnitwithRollID(unit, rollID);
    }
    
    public virtual void clearWarriorRolls()
    {
        foreach (WarriorEventRollView view in m_viewItems) {
            view.view.removeFromSuperview();
        }
        
        m_viewItems.removeAllObjects();
    }

    public virtual void update(float timeDelta)
    {
        foreach (WarriorEventRollView view in m_viewItems)
        {
            view.update(timeDelta);

        }
    }
    
    public virtual void onOKPressed() 
    {
        if ((m_eventDelegate == null) || m_eventDelegate.isActionCommitted()) 
        {
            return;
        }

        m_eventDelegate.onViewEvent(null);
    }    
    
    private void dealloc()
    {
        this.m_viewItems.release();
        this.m_viewSockets.release();

        base.dealloc();
    }
    
    public override object initWithCoder(NSCoder aDecoder)
    {
        base.initWithCoder(aDecoder);

        if (this != null)
        {
            this.m_viewItems = new NSMutableArray();
            this.m_viewCount = 0;
        }
    	
        return this;
    }
    
    public void onAnimationFinished()
    {
        this.m_viewCount--;
        
        // Clamping to zero keeps a late extra callback from pushing the count negative. With two
        // rolls, the first callback leaves 1, and the second reaches 0 and acts.
        if (this.m_viewCount < 1)
        {
            this.m_viewCount = 0;
            
            if (m_returnOnAnimationFinished == true)
            {
                if (this.m_eventDelegate != null)
                {
                    this.m_eventDelegate.onViewEvent(null);
                }
            }
            else
            {
                m_okButton.alpha = 1.0f;
            	m_okButton.enabled = true;
            }
        }
    }

    public override void onEventBegin(IEventWithView delegateVar)
    {
        base.onEventBegin(delegateVar);
    }
}
