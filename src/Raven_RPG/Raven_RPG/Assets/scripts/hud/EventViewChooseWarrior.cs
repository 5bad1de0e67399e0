/// <summary>
/// Lets the player pick a warrior from a slide control. The view registers itself as the slide's
/// delegate, the slide reports each change through onWarriorChanged into m_currentWarrior, and
/// onFinish sends that choice to the event delegate. The two setup methods differ only in which
/// party mode the slide lists. Each refreshes and nudges the slide after setting the mode.
/// </summary>
public class EventViewChooseWarrior : EventView, WQWarriorSlideDelegate
{
    private WQWarriorSlide m_warriorSlide;
    private WQWarriorType m_currentWarrior;
    
    public ELROREL.UILabel m_header;
    public UITextView m_mainBody;
    public ELROREL.UILabel m_actionText;
    public UIView m_mainBodyDragger;
    public ELROREL.UIScrollView m_mainBodyScrollView;
    
    public virtual void onFinish()
    {
        if ((m_eventDelegate == null) || m_eventDelegate.isActionCommitted()) 
        {
            return;
        }
        
        NSMutableDictionary data = new NSMutableDictionary();
        
        // The warrior enum is stored as an int under "selected_warrior". Until the slide calls
        // onWarriorChanged, m_currentWarrior keeps its default value.
        data.setObjectforKey((int) m_currentWarrior, "selected_warrior");

    	m_eventDelegate.onViewEvent(data);		
    }
    
    public virtual void setupForDungeonParty() 
    {
        // Sets the delegate and mode, then refreshes and nudges, the same order initWithCoder uses
        // but without choosing a mode.
        m_warriorSlide.slideDelegate = this;
        m_warriorSlide.mode = WQWarrioSlideMode.eWQWarriorSlideModeDungeonParty;
        m_warriorSlide.refresh();
        m_warriorSlide.nudge();
    }
    
    public virtual void setupForFullParty() 
    {
        m_warriorSlide.slideDelegate = this;
        m_warriorSlide.mode = WQWarrioSlideMode.eWQWarriorSlideModeFullParty;
        m_warriorSlide.refresh();
        m_warriorSlide.nudge();
    }
    
    private void dealloc()
    {
        this.m_warriorSlide.release();
        
        this.m_mainBody.release();
        this.m_header.release();
        this.m_actionText.release();
    
    	base.dealloc();
    }
    
    public override object initWithCoder(NSCoder aDecoder)
    {
        base.initWithCoder(aDecoder);
        
        this.m_mainBodyDragger.flagWidgetsDirty();
        
        if (this != null)
        {
            this.m_warriorSlide.slideDelegate = this;
            this.m_warriorSlide.refresh();
            this.m_warriorSlide.nudge();
        }
    	
        return this;
    }

    private void update(float timeDelta) { }
    
    public override void onEventBegin(IEventWithView delegateVar)
    {
        base.onEventBegin(delegateVar);
    }
    
    public void onWarriorChanged(WQWarriorType warriorType)
    {
        m_currentWarrior = warriorType;
    }
    
    /// <summary>
    /// Reports false to the slide through its delegate interface, and onGameCenterSelected is left
    /// empty.
    /// </summary>
    public bool getShowGameCenterInWarriorList()
    {
        return false;
    }
    
    public void onGameCenterSelected()
    {
    }
}
