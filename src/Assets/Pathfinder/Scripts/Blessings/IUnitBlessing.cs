/*
 * Runs a blessing as a unit state: when the owner's animation raises an event, a D6 roll and then
 * a d100 roll decide how many living, placed units of the owner's group receive it, up to four.
 * Targets are drawn at random from the valid units, with no unit drawn twice, and each one gets
 * combat text. The effect is then applied through performBlessing per unit or through
 * performMultiBlessing for the whole list. Every outcome, including a failed roll, spends one
 * blessing from the power store fetched in addToUnit, and the next animation event after that pops
 * the state.
 */
using System.Collections.Generic;

public class IUnitBlessing : IUnitSkillWithTarget
{
    UnitTalentBlessingStore m_store;
    string m_animation;
    string m_appliedEffectName;
    string m_appliedSoundName;

    bool m_triggered;
    bool m_isMultiBlessing;

    /// <summary>
    /// Row is the target slot 0 to 3; column 0 holds the weak threshold and column 1 the strong
    /// one, filled from the keys weak0..weak3 and strong0..strong3.
    /// </summary>
    int[,] m_requiredRolls = new int[4, 2]; //[strength weak/strong]

    public IUnitBlessing(NSMutableDictionary dictionary):
        base(dictionary)
    {
        // Stays null until addToUnit runs, so canBeTriggered and onAnimationEvent need addToUnit
        // to have been called first.
        m_store = null;
        m_animation = (string)dictionary.objectForKey("animation");
        m_appliedEffectName = (string)dictionary.objectForKey("appliedeffect");
        m_appliedSoundName = (string)dictionary.objectForKey("appliedsound");
        m_triggered = false;
        m_isMultiBlessing = false;
        setTargettingType(eTargettingType.eTargettingSelf);
        setMagicType(WQMagicType.eWQMagicTypeBlessed);
        for(int i = 0; i < 4; ++i)
        {
            m_requiredRolls[i, 0] = dictionary.objectForKey(NSString.stringWithFormat("weak%i", i)).intValue();
            m_requiredRolls[i,1] = dictionary.objectForKey(NSString.stringWithFormat("strong%i", i)).intValue();
        }
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    //IUnitSkillWithTarget
    public override void startDisplayingOptions()
    {
        base.startDisplayingOptions();

        getOwner().cacheAnimation(m_animation);
    }

    public override void onAnimationEvent(AnimationEvent eventVar)
    {
        //already handled an event
        if (m_triggered)
        {
            getOwner().popState(this);
            return;
        }

        //should choose blessed targets here
        int roll = Dungeon.it().rollD6();
        // A 1 on the D6 fails the blessing outright, yet it still costs one blessing.
        if (roll == 1)
        {
            CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1.0f, UIColor.whiteColor, 1.0f, Localisation.GetLocalisedString("LOC_IGNORED"));
            m_triggered = true;
            m_store.setBlessingsRemaining(m_store.getBlessingsRemaining() - 1);
            return;
        }

        UnitList targets = new UnitList();

        UnitGroup group = getOwner().getOwner();
        UnitList validUnits = new UnitList();
        int validTargets = 0;
        for (int unitCount = group.getUnitCount(), index = 0; index < unitCount; ++index)
        {
            Unit unit = group.getUnit(index);

            if (!isValidTarget(unit))
            {
                continue;
            }

            validUnits.Add(unit);
            ++validTargets;
        }

        // One d100 roll is shared by all four slots. Slot n is filled only while the roll is at or
        // below its threshold for the store's strength, so with thresholds 100, 60, 30, 0 a roll
        // of 45 blesses two units and stops at slot 2.
        int blessingRoll = Dungeon.it().rollDice(1, 100);
        for (int index = 0; (validTargets != 0) && (index < 4); --validTargets, ++index)
        {
            if (blessingRoll > m_requiredRolls[index, (int)m_store.getBlessingStrength()])
            {
                break;
            }

            uint r = (uint)Dungeon.it().rand();

            // validTargets is decremented each time a unit is removed from the list, so it equals
            // the list size here and r % validTargets stays in range; for example, with three
            // units left and r = 7 the draw picks index 1.
            long targetPos = r % validTargets;
            Unit target = validUnits.at((int)targetPos);
            CombatTextManager.it().triggerCombatTextUp(target.getPosition(), 1.0f, UIColor.whiteColor, 1.0f, getDisplayName());
            targets.Add(target);
            validUnits.Remove(target);
        }

        if (targets.empty())
        {
            CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1.0f, UIColor.whiteColor, 1.0f, Localisation.GetLocalisedString("LOC_IGNORED"));
            m_triggered = true;
            m_store.setBlessingsRemaining(m_store.getBlessingsRemaining() - 1);
            return;
        }

        AudioManager.it().playSFXAtPosition(m_appliedSoundName, eAudioChannel.eAudioChannelCombat, getOwner().getPosition(), false);

        if (m_isMultiBlessing)
        {
            performMultiBlessing(targets);
        }
        else
        {
            foreach (Unit it in targets)
            {
                performBlessing(it);
            }
        }

        m_triggered = true;
        m_store.setBlessingsRemaining(m_store.getBlessingsRemaining() - 1);
    }

    //IUnitState
    public override bool canBeTriggered()
    {
        // With no blessings left the state cannot trigger, whatever the base checks would say.
        if (m_store.getBlessingsRemaining() == 0)
        {
            return false;
        }
        return base.canBeTriggered();
    }

    public override void addToUnit(Unit unit)
    {
        base.addToUnit(unit);
        // The cast assumes the unit's power store is a UnitTalentBlessingStore and throws
        // otherwise.
        m_store = (UnitTalentBlessingStore)unit.getPowerStore();
    }

    public override void onPush()
    {
        base.onPush();

        //request the animation
        getOwner().requestAnimation(m_animation, false, 1.0f);

        m_triggered = false;
    }

    //IUnitBlessing
    protected UnitTalentBlessingStore getStore()
    {
        return m_store;
    }
    protected void setIsMultiBlessing(bool on)
    {
        m_isMultiBlessing = on;
    }

    //IUnitSkillWithTarget
    protected override bool isValidTarget(Unit target)
    {
        return target.isAlive() && target.isPlaced();
    }

    //IUnitBlessings
    protected virtual void performBlessing(Unit target)
    {
        EffectManager.it().triggerTemporaryEffect(m_appliedEffectName, target);
    }
    protected virtual void performMultiBlessing(UnitList targets)
    {
        // The owner is filtered out, so in multi mode the caster never receives the applied
        // effect, even when it was drawn as a target.
        UnitList applyTargets = new UnitList();
        foreach (Unit it in targets)
        {
            if (it != getOwner())
            {
                applyTargets.Add(it);
            }
        }

        foreach (Unit it in applyTargets)
        {
            EffectManager.it().triggerTemporaryEffect(m_appliedEffectName, it);
        }
    }
}
