/// <summary>
/// Fills a panel announcing that a unit receives a talent. Two setup methods write the localized
/// recipient and duration lines, attach one shared ability view controller to the talent area, and
/// then point that controller at the talent. The controller is created once in initWithCoder.
/// Pressing OK forwards a null event to the event delegate unless there is no delegate or its
/// action is already committed.
/// </summary>
public class EventViewApplyTalent : EventView
{
    private void update(float timeDelta) { }
    
    private UIView m_talentView;
    private ELROREL.UILabel m_unitName;
    private ELROREL.UILabel m_effectDuration;
    private AbilityViewController m_abilityController;
        
    /// <summary>
    /// Builds the duration line as a localized prefix, the count, then a localized suffix. For
    /// dungeons = 3 it reads the EFFECT_LASTS text, then 3, then the LOC_DUNGEON_S text. This
    /// overload finds the talent by ID; the one below takes an IUnitTalent.
    /// </summary>
    public virtual void setupForTalentIDnumDungeonseffectedName(int talentID, int dungeons, string name)
    {
        m_unitName.text = string.Format("{0} {1}", name, Localisation.GetLocalisedString("LOC_RECEIVES"));
        m_effectDuration.text = string.Format("{0} {1} {2}", Localisation.GetLocalisedString("EFFECT_LASTS"), dungeons, Localisation.GetLocalisedString("LOC_DUNGEON_S"));
        
        // The same controller view is reused across calls, so it is detached from any earlier
        // parent before being added to m_talentView.
        if (m_abilityController.view.superview != null)
        {
            m_abilityController.view.removeFromSuperview();
        }
        
    	m_talentView.addSubview(m_abilityController.view);
    	
        m_abilityController.setForTalentID(talentID);
    }
    
    public virtual void setupForTalentnumDungeonseffectedName(IUnitTalent talent, int dungeons, string name)
    {
        m_unitName.text = string.Format("{0} {1}", name, Localisation.GetLocalisedString("LOC_RECEIVES"));
        m_effectDuration.text = string.Format("{0} {1} {2}", Localisation.GetLocalisedString("EFFECT_LASTS"), dungeons, Localisation.GetLocalisedString("LOC_DUNGEON_S"));
        
        if (m_abilityController.view.superview != null)
        {
            m_abilityController.view.removeFromSuperview();
        }
        
    	m_talentView.addSubview(m_abilityController.view);
    	
        m_abilityController.setForTalent(talent);
    }
    
    public virtual void onOKPressed()
    {
        if ((m_eventDelegate == null) || m_eventDelegate.isActionCommitted()) 
        {
            return;
        }
        
        m_eventDelegate.onViewEvent(null);
    }
    
    public override void dealloc()
    {
        this.m_talentView.release();
        this.m_unitName.release();
        this.m_effectDuration.release();
        
    	base.dealloc();
    }
    
    public override object initWithCoder(NSCoder aDecoder)
    {
        base.initWithCoder(aDecoder);
        
        if (this != null)
        {
            this.m_abilityController = (AbilityViewController) ((AbilityViewController) new AbilityViewController()).initController();
        }
    	
        return this;
    }

    public override void onEventBegin(IEventWithView delegateVar)
    {
        base.onEventBegin(delegateVar);
    }
}
