/// <summary>
/// Shows a text event with a header, a scrolling body and a row of action buttons. Whichever button
/// is pressed, its tag is sent to the event delegate under "button_tag". An appear sound plays when
/// the event begins, and a disappear sound plays when an action is accepted. Both button
/// collections are sorted by tag when outlets are set up.
/// </summary>
public class EventViewStandardTextDecision : EventView
{
    public UITextView m_body;
    public UIView m_bodyDragger;
    public ELROREL.UIScrollView m_bodyScrollView;

    public ELROREL.UILabel m_header;

    public ELROREL.UILabel m_action;
    public NSArray<ELROREL.UIButton> m_buttons;
    public NSArray<ELROREL.UIButton> m_buttonsTwo;
    public int m_numButtons;

    public override void setupOutletCollection()
    {
        m_buttons.Sort(UIView.compareTag);
        m_buttonsTwo.Sort(UIView.compareTag);
    }
    
    public virtual void onActionPressed(object sender) 
    {
        if ((m_eventDelegate == null) || m_eventDelegate.isActionCommitted()) 
        {
            return;
        }
        
        // The disappear sound plays only after the committed check passes, so repeated presses
        // stay silent.
        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_event_disappear, eAudioChannel.eAudioChannelUI, false);
        
        ELROREL.UIButton button = (ELROREL.UIButton) sender;
        
        NSMutableDictionary data = new NSMutableDictionary();
        
        data.setObjectforKey(NSNumber.numberWithInt(button.tag), "button_tag");
        
        m_eventDelegate.onViewEvent(data);
    }
    
    public override void dealloc()
    {
        this.m_body.release();
        this.m_header.release();
        
        this.m_action.release();
        this.m_buttons.release();
        this.m_buttonsTwo.release();
        
    	base.dealloc();
    }
    
    public override object initWithCoder(NSCoder aDecoder)
    {
        base.initWithCoder(aDecoder);

        // On phone UI the body text is set to size 24 before the dragger widgets are flagged
        // dirty.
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
}
