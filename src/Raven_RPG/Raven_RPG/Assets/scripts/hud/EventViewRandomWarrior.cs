/// <summary>
/// Picks a warrior at random from the dungeon party or the full party. A setup method stores the
/// party's warrior list, and every update draws a new random entry, stores it in m_currentWarrior
/// and shows that unit in the warrior view. onFinish sends the last drawn warrior to the event
/// delegate, then releases and clears the list, which stops further draws.
/// </summary>
public class EventViewRandomWarrior : EventView
{
    private WQWarriorView m_warriorView;
    private NSMutableArray<int> m_availableWarriors;
    private WQWarriorType m_currentWarrior;
    
    public ELROREL.UILabel m_header;
    public UITextView m_mainBody;
    public ELROREL.UILabel m_actionText;
    public ELROREL.UIButton m_button;
    
    public virtual void onFinish()
    {
        if ((m_eventDelegate == null) || m_eventDelegate.isActionCommitted()) 
        {
            return;
        }
        NSMutableDictionary data = new NSMutableDictionary();
        
        data.setObjectforKey((int) m_currentWarrior, "selected_warrior");

    	m_eventDelegate.onViewEvent(data);
    	
    	// The list is released and set to null here, so the null check in dealloc skips releasing
    	// it a second time.
    	this.m_availableWarriors.release();
    	this.m_availableWarriors = null;
    }

    public virtual void update(float timeDelta)
    {
    	// While a list is set the choice changes every frame, so the warrior sent is whichever was
    	// drawn in the last update before onFinish.
    	if (this.m_availableWarriors != null && this.m_availableWarriors.count() > 0)
    	{
    	    int randomNumber = RandomNumbers.NextNumber();
    		// The modulo maps the random number into the list; with three warriors, a draw of 8
    		// gives index 2.
    		int randomIdx = randomNumber % this.m_availableWarriors.count();
    		m_currentWarrior = (WQWarriorType) this.m_availableWarriors.objectAtIndex(randomIdx);
    		this.m_warriorView.setupForUnit(Adventure.it().getParty().getWarriorUnit(m_currentWarrior));
    	}
    }
    
    public virtual void setupForDungeonParty()
    {
    	Party party = Adventure.it().getParty();
    	
    	// Will get released once the selection is made
    	NSMutableArray<int> partyArray = party.getDungeonPartyArray();
    	
        // The array is held until onFinish or dealloc releases it, as the comment above notes.
        m_availableWarriors = partyArray;
    }
    
    public virtual void setupForFullParty()
    {
    	Party party = Adventure.it().getParty();
    	
    	// Will get released once the selection is made
    	NSMutableArray<int> partyArray = party.getFullPartyArray();
    	
        m_availableWarriors = partyArray;
    }
    
    public override void dealloc()
    {
    	if (m_availableWarriors != null)
    	{
    		m_availableWarriors.release();
    	}
    	
        this.m_warriorView.release();
        
        this.m_mainBody.release();
        this.m_header.release();
        this.m_button.release();
        this.m_actionText.release();
    
    	base.dealloc();
    }
    
    public override object initWithCoder(NSCoder aDecoder)
    {
        base.initWithCoder(aDecoder);
        
        if (this != null)
        {
            this.m_availableWarriors = null;
        }
    	
        return this;
    }
    
    public override void onEventBegin(IEventWithView delegateVar)
    {
        base.onEventBegin(delegateVar);
    }
}
