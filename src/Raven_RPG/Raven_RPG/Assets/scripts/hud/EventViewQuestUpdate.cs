/// <summary>
/// Shows a quest update that dismisses itself. onEventBegin arms a three-second timer, and update
/// counts it down by each frame's delta, telling the delegate once it runs out.
/// </summary>
public class EventViewQuestUpdate : EventView
{
    private float m_timer;
    private bool m_alertedDelegate;
    
    public ELROREL.UILabel m_questStatus;
    public ELROREL.UILabel m_questName;
    
    public virtual void update(float timeDelta)
    {
        m_timer -= timeDelta;

        // m_alertedDelegate makes the notification fire just once, although update keeps running
        // while the timer stays negative.
        if ((m_timer < 0.0f) && (!m_alertedDelegate) && (m_eventDelegate != null))
        {
            m_eventDelegate.onViewEvent(null);
            m_alertedDelegate = true;
        }
    }
    
    public override void dealloc()
    {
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
        this.m_timer = 3.0f;
        
        base.onEventBegin(delegateVar);
        
        this.m_alertedDelegate = false;
    }
}
