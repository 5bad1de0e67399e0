/*
 * Base for AI-driven skills: taps are ignored, there are no options, and the skill can always be
 * triggered. Triggering pushes the skill itself onto its owner's state stack.
 */
using Parse;
using UnityEngine;

using UIColor = UnityEngine.Color;
using UIView = UnityEngine.GameObject;
using UIScreen = UnityEngine.Screen;

public abstract class IUnitSkillAI : IUnitSkill
{
    public IUnitSkillAI( NSMutableDictionary dict ) : base ( dict ) 
    {
        m_completedTransfer = false;
    }

    private bool m_completedTransfer;

    public override void Dispose()
    {
        base.Dispose();
    }

    // IUnitState START
    public override bool onTap(Vector4 worldPos)
    {
        return false;
    }

    public override void calculateOptions()
    {
        //nothing to do -- there are no options. 
    }
    
    public override void startDisplayingOptions()
    {
        base.startDisplayingOptions();
    }
    
    public override void stopDisplayingOptions()
    {
        base.stopDisplayingOptions();
    }

    // IUnitState END

    // IUnitSkill START
    public override bool canBeTriggered()
    {
        return true;
    }
    
    public override void performMechanic()
    {
        // The skill runs as a state, so performing it means pushing this same instance onto the
        // owner.
        getOwner().pushState(this);
    }
    // IUnitSkill END

    protected void setCompletedTransfer(bool on)
    {
        m_completedTransfer = on;
    }

    protected bool getCompletedTransfer()
    {
        return m_completedTransfer;
    }

    public override void onPush()
    {
        base.onPush();
        // Cleared after the base push so each run starts with the transfer not completed;
        // subclasses set it through the protected accessors.
        m_completedTransfer = false;
    }
}
