/*
 * Base for unit skills that run as unit states. Each skill is flagged for adding to talents and
 * takes its state name from its talent name. It marks its owner dirty when pushed and is kept
 * rather than destroyed when popped.
 */
using System;
using Parse;
using UnityEngine;

using UIColor = UnityEngine.Color;
using UIView = UnityEngine.GameObject;
using UIScreen = UnityEngine.Screen;

public abstract class IUnitSkill : IUnitState
{
    public IUnitSkill( NSMutableDictionary dict ) : base ( dict ) 
    {
        setAddToTalents( true );
    }

    public override String getNameIUnitState()
    {
        return getNameIUnitTalent();
    }

    public override void onPush()
    {
        base.onPush();
        
        this.getOwner().setDirty();
    }
	public override bool destroyOnPop()
	{
		return false;
	}
    public virtual bool isReady()
    {
        // Ready only when the owner's target facing equals its current facing; while the two
        // differ, the skill is not ready.
        return getOwner().getTargetFacing() == getOwner().getFacing();
    }

    // IUnitState START

    public override void startDisplayingOptions()
    {
        base.startDisplayingOptions();
    }

    public override void stopDisplayingOptions()
    {
        base.stopDisplayingOptions();
    }

    // IUnitState END
}
