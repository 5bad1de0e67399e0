/// <summary>
/// Shows a large text message with a header, a scrolling body and one button. The button closes the
/// message by sending a null event to the delegate, with appear and disappear sounds around it. On
/// phone UI the body font is set to 24.
/// </summary>
public class EventViewTextLarge : EventView
{
    public ELROREL.UILabel m_head;
    public UITextView m_body;
    public ELROREL.UIButton m_button;

    public UIView m_bodyDragger;
    public ELROREL.UIScrollView m_bodyScrollView;
    
    public virtual void onButtonPressed()
    {
        if ((m_eventDelegate == null) || m_eventDelegate.isActionCommitted()) 
        {
            return;
        }
        
        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_event_disappear, eAudioChannel.eAudioChannelUI, false);
        
        m_eventDelegate.onViewEvent(null);
    }
    
    public override void dealloc()
    {
        this.m_head.release();
        this.m_body.release();
        this.m_button.release();

        base.dealloc();
    }
    
    public override object initWithCoder(NSCoder aDecoder)
    {
        base.initWithCoder(aDecoder);
        
        if (AssetManager.shouldUsePhoneUI())
        {
            m_body.unityWidget.GetComponent<UILabel>().fontSize = 24; 
        }
        
        this.m_bodyDragger.flagWidgetsDirty();
        
        if (this != null)
        {
        }
    	
        return this;
    }

    public override void awakeFromNib()
    {
        base.awakeFromNib();
    }

    public override void onEventBegin(IEventWithView delegateVar)
    {
        base.onEventBegin(delegateVar);
        
        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_event_appear, eAudioChannel.eAudioChannelUI, false);
    }
    
    public override void escapePressed()
    {
        // The escape key acts as a button press only while the button is visible and clickable, so
        // escape cannot close the message while the button is hidden.
        if (m_button.IsVisibleAndClickable() == true)
        {
            this.onButtonPressed();
        }
    }
}
