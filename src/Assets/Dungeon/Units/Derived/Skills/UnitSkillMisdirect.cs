/*
 * Makes an enemy unit switch its own target to another of its enemies. It prefers units adjacent
 * to it and, for units with a ranged attack, falls back to the ones it can see. Static members
 * register the skill, describe four required editor parameters and map SQL columns p1 to p4 onto
 * constructor keys. m_performedAction drives a two-step run: the first animation event plays the
 * effect and retargets, and the next one pops the state. The flag is cleared only when the dungeon
 * leaves the player-turn state, so the skill can be triggered at most once per player turn.
 */
using ExtensionMethods;

public class UnitSkillMisdirect : IUnitSkillWithTarget
{
    public UnitSkillMisdirect(NSMutableDictionary dict) : base(dict)
    {
        m_animation = (string)dict.objectForKey("animation");
        m_visualEffect = (string)dict.objectForKey("visual_effect");

        m_performedAction = false;

        setTargettingType(eTargettingType.eTargettingLos);

        // An empty visual effect is stored as null, which onAnimationEvent treats as no effect to
        // play.
        if(m_visualEffect.Length == 0)
        {
            m_visualEffect = null;
        }
    }



    private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary dict = new NSMutableDictionary();
        dict.setObjectforKey(getNameStatic(), "name");

        int index = 0;

        // All four parameters are required, with pindex 0 to 3 in the order target effect,
        // selected target effect, animation, visual effect. The optional group stays empty.
        NSMutableDictionary required = new NSMutableDictionary();

        NSMutableDictionary ptargeteffect = new NSMutableDictionary();
        ptargeteffect.setObjectforKey("Target effect", "name");
        ptargeteffect.setObjectforKey("eg 'target'", "tooltip");
        ptargeteffect.setObjectforKey( NSNumber.numberWithInt(2), "type");
        ptargeteffect.setObjectforKey( NSNumber.numberWithInt(index), "pindex");
        ptargeteffect.setObjectforKey( string.Empty, "sql");
        required.setObjectforKey(ptargeteffect, NSNumber.numberWithInt(index).stringValue());
        ++index;

        NSMutableDictionary pselectedtargeteffect = new NSMutableDictionary();
        pselectedtargeteffect.setObjectforKey("Selected target effect", "name");
        pselectedtargeteffect.setObjectforKey("eg 'targetbright'", "tooltip");
        pselectedtargeteffect.setObjectforKey( NSNumber.numberWithInt(2), "type");
        pselectedtargeteffect.setObjectforKey( NSNumber.numberWithInt(index), "pindex");
        pselectedtargeteffect.setObjectforKey( string.Empty, "sql");
        required.setObjectforKey(pselectedtargeteffect, NSNumber.numberWithInt(index).stringValue());
        ++index;

        NSMutableDictionary panimation = new NSMutableDictionary();
        panimation.setObjectforKey("Animation", "name");
        panimation.setObjectforKey(string.Empty, "tooltip");
        panimation.setObjectforKey(NSNumber.numberWithInt(2), "type");
        panimation.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
        panimation.setObjectforKey(string.Empty, "sql");
        required.setObjectforKey(panimation, NSNumber.numberWithInt(index).stringValue());
        ++index;

        NSMutableDictionary pvisualeffect = new NSMutableDictionary();
        pvisualeffect.setObjectforKey("Visual Effect", "name");
        pvisualeffect.setObjectforKey(string.Empty, "tooltip");
        pvisualeffect.setObjectforKey(NSNumber.numberWithInt(2), "type");
        pvisualeffect.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
        pvisualeffect.setObjectforKey(string.Empty, "sql");
        required.setObjectforKey(pvisualeffect, NSNumber.numberWithInt(index).stringValue());
        ++index;

        dict.setObjectforKey(required, "required");

        NSMutableDictionary optional = new NSMutableDictionary();

        dict.setObjectforKey(optional, "optional");

        return dict;
    }



    // map SQL dictionary to dict for constructor
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        NSMutableDictionary dict = new NSMutableDictionary();
        object id = sql.objectForKey("id");
        if(id != null)
        {
            dict.setObjectforKey(id, "id");
        }
        object type = sql.objectForKey(typeIdentifier);
        if(type != null)
        {
            dict.setObjectforKey(type, "type");
        }
        // The positional columns follow the editor order. p1 fills targeteffect and p2 fills
        // selectedtargeteffect, whatever the local variable names say, then p3 fills animation and
        // p4 fills visual_effect.
        int index = 1;
        NSObject animation = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(animation != null)
        {
            dict.setObjectforKey(animation, "targeteffect");
        }
        ++index;
        NSObject visualeffect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(visualeffect != null)
        {
            dict.setObjectforKey(visualeffect, "selectedtargeteffect");
        }
        ++index;
        NSObject animation2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(animation2 != null)
        {
            dict.setObjectforKey(animation2, "animation");
        }
        ++index;
        NSObject visualeffect2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(visualeffect2 != null)
        {
            dict.setObjectforKey(visualeffect2, "visual_effect");
        }
        ++index;
        return dict;
    }




    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitSkillMisdirect(dict);
    }
    public static string getNameStatic()
    {
        return "misdirect";
    }


    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }

    public override bool respondsToIUnitTalent(string typeName)
    {
        if(!typeName.Equals(getNameStatic()))
        {
            return IUnitTalentRespondsToIUnitTalent(typeName);
        }
        return true;
    }


    public override void Dispose()
    {
        base.Dispose();
    }


    public override float getPercentageChanceToHitTarget()
    {
        return 100.0f;
    }

    public override void onAnimationEvent(AnimationEvent eventVar)
    {
        // if we've performed the action, finish the skill
        if(m_performedAction)
        {
            // The flag stays true after this, which keeps canBeTriggered false until
            // onDungeonStateChangedFrom clears it.
            getOwner().popState(this);
            onMechanicPerformed();
            return;
        }



        // otherwise, perform action then hand over execution to the next state
        Unit target = getTarget();
        // The effect plays on the chosen enemy before its own target is changed.
        if(m_visualEffect != null)
        {
            EffectManager.it().triggerTemporaryEffect(m_visualEffect, target);
        }

        // choose new target from surroundings
        // prefer adjoining enemies to better place the priest
        bool isArcher = (target.getRangedAttackSkill() != null);

        // melee adjacent priority
        UnitList list = new UnitList();
        // More than one adjacent enemy leaves at least one candidate besides the current target.
        // The first such unit in list order becomes the new target.
        target.getListOfAdjacentEnemies(list);
        if(list.size() > 1)
        {
            foreach(Unit possible in list)
            {
                if((object)target.getTarget() == (object)possible)
                {
                    continue;
                }
                target.setTarget(possible);
                break;
            }

        }
        // ranged ones
        else
        {
            // Only a unit with a ranged attack skill is retargeted by sight, and only when it has
            // at most one adjacent enemy and sees more than one enemy. A melee unit in that case
            // keeps its target.
            if(isArcher)
            {
                UnitList ranged = new UnitList();
                target.getListOfVisibleEnemies(ranged, false);
                if(ranged.size() > 1)
                {
                    foreach(Unit possible in ranged)
                    {
                        if((object)target.getTarget() == (object)possible)
                        {
                            continue;
                        }
                        target.setTarget(possible);
                        break;
                    }

                }

            }

        }


        // Set even when no retarget happened, so the next animation event finishes the skill
        // either way.
        m_performedAction = true;
    }
    /// <summary>
    /// Leaving the player-turn state makes the skill usable again; leaving any other state leaves
    /// the flag as it is.
    /// </summary>
    public override void onDungeonStateChangedFrom(string stateName)
    {
        if(stateName != DungeonStatePlayerTurn.getNameStatic())
        {
            return;
        }

        m_performedAction = false;
    }

    public override bool canBeTriggered()
    {
        // Blocks another use while the flag is set, on top of the base checks.
        return !m_performedAction && base.canBeTriggered();
    }

    public override void startDisplayingOptions()
    {
        // The animation is cached here, ahead of the request made in onPush.
        getOwner().cacheAnimation(m_animation);

        base.startDisplayingOptions();
    }

    public override void onPush()
    {
        base.onPush();

        getOwner().requestAnimation(m_animation, false, 1.0f);
    }


    /// <summary>
    /// Accepts an enemy of the owner that either has more than one adjacent enemy, or has a ranged
    /// attack skill, no adjacent enemies and more than one visible enemy. Example: an archer with
    /// one adjacent enemy and three visible ones is rejected.
    /// </summary>
    protected override bool isValidTarget(Unit target)
    {
        if(!GlobalMembersBoardColourAsset.areEnemies(getOwner().getPlayerType(), target.getPlayerType()))
        {
            return false;
        }
        // check for some valid new targets
        bool isArcher = (target.getRangedAttackSkill() != null);

        // melee adjacent priority
        UnitList list = new UnitList();
        target.getListOfAdjacentEnemies(list);
        if(list.size() > 1)
        {
            return true;
        }
        else
        {
            if(isArcher)
            {
                UnitList ranged = new UnitList();
                target.getListOfVisibleEnemies(ranged, false);
                if(list.empty() && ranged.size() > 1)
                {
                    return true;
                }
            }
        }
        return false;
    }

    private string m_animation;
    private string m_visualEffect;

    /// <summary>
    /// True from the first animation event until the dungeon next leaves the player-turn state.
    /// </summary>
    private bool m_performedAction;
}
