/// <summary>
/// Implements a melee attack skill whose confirmed attack can, once per push and on two 1s on a d6,
/// be redirected at a random member of the attacker's group (adjacent friends or the attacker
/// itself). The static registrar ties the skill's name to its factory, its editor schema and its
/// SQL-to-game dictionary converter, and these last two must keep the same parameter order. At run
/// time, onTap selects a target on the first tap and confirms the attack on the second, rolling the
/// special rule before requesting the choreographed action. onPush either resolves a self-hit at
/// once or defers to the base flow, onAnimationEvent applies the hit effect and pops the state, and
/// initialiseCombatResult works out hit, critical and wounds.
/// </summary>
public class UnitSkillAttackSlayerOfKings : IUnitSkillAttack
{
    /// <summary>
    /// Unit forced as the target by the special rule; null when the rule did not fire or has not
    /// yet been checked.
    /// </summary>
    private Unit m_slayerTarget;
    /// <summary>
    /// Effect played on the target on a hit. The converter stores an empty string when the SQL
    /// value is missing, so this is normally non-null.
    /// </summary>
    private string m_hitEffectName;
    /// <summary>
    /// Set by performAttackLogic when another animation event must arrive before the state can be
    /// popped.
    /// </summary>
    private bool m_waitingForAdditionalAnimEvent;
    /// <summary>
    /// Makes the special-rule roll happen only once per push. onPush clears it so the next attack
    /// rolls again.
    /// </summary>
    private bool m_checkedForSpecialRule;

    public UnitSkillAttackSlayerOfKings(NSMutableDictionary dict)
        : base(dict)
    {

        // Copy the attributes
        m_slayerTarget = null;
        // Reads "hiteffect" without a null check; convertSQLDictionaryToGameDictionary always
        // writes this key.
        m_hitEffectName = dict.objectForKey("hiteffect").stringValue();

        m_waitingForAdditionalAnimEvent = false;
        m_checkedForSpecialRule = false;
    }

    /// <summary>
    /// Static field initialiser that registers this skill's name with its factory, its editor
    /// export and its SQL converter.
    /// </summary>
    static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(UnitSkillAttackSlayerOfKings.getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

    /// <summary>
    /// Builds the editor schema. Each required attribute's "pindex" gives its position, and the SQL
    /// converter reads column p(pindex+1), so Animation maps to p1 and Hit effect to p5. Reordering
    /// here without matching the converter mixes up the parameters.
    /// </summary>
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary dict = new NSMutableDictionary();

        dict.setObjectforKey(getNameStatic(), "name");

        // Counts upward as attributes are added; it serves as both the "pindex" value and the
        // dictionary key.
        int pIndex = 0;

        // Required.

        NSMutableDictionary requiredAttributes = new NSMutableDictionary();

        NSMutableDictionary animationAttribute = new NSMutableDictionary();
        animationAttribute.setObjectforKey("Animation", "name");
        animationAttribute.setObjectforKey(@"eg 'attack_sok'", "tooltip");
        animationAttribute.setObjectforKey(NSNumber.numberWithInt(2), "type");
        animationAttribute.setObjectforKey(NSNumber.numberWithInt(pIndex), "pindex");
        animationAttribute.setObjectforKey(@"", "sql");
        requiredAttributes.setObjectforKey(animationAttribute, NSNumber.numberWithInt(pIndex).stringValue());
        ++pIndex;

        NSMutableDictionary damageAttribute = new NSMutableDictionary();
        damageAttribute.setObjectforKey("Damage", "name");
        damageAttribute.setObjectforKey(@"dice maths", "tooltip");
        damageAttribute.setObjectforKey(NSNumber.numberWithInt(2), "type"); // Multi-line string.
        damageAttribute.setObjectforKey(NSNumber.numberWithInt(pIndex), "pindex");
        damageAttribute.setObjectforKey(@"", "sql");
        requiredAttributes.setObjectforKey(damageAttribute, NSNumber.numberWithInt(pIndex).stringValue());
        ++pIndex;

        NSMutableDictionary targetEffectAttribute = new NSMutableDictionary();
        targetEffectAttribute.setObjectforKey("Target effect", "name");
        targetEffectAttribute.setObjectforKey(@"eg 'target'", "tooltip");
        targetEffectAttribute.setObjectforKey(NSNumber.numberWithInt(2), "type");
        targetEffectAttribute.setObjectforKey(NSNumber.numberWithInt(pIndex), "pindex");
        targetEffectAttribute.setObjectforKey(@"", "sql");
        requiredAttributes.setObjectforKey(targetEffectAttribute, NSNumber.numberWithInt(pIndex).stringValue());
        ++pIndex;

        NSMutableDictionary targetBrightEffectAttribute = new NSMutableDictionary();
        targetBrightEffectAttribute.setObjectforKey("Selected target effect", "name");
        targetBrightEffectAttribute.setObjectforKey(@"eg 'targetbright'", "tooltip");
        targetBrightEffectAttribute.setObjectforKey(NSNumber.numberWithInt(2), "type");
        targetBrightEffectAttribute.setObjectforKey(NSNumber.numberWithInt(pIndex), "pindex");
        targetBrightEffectAttribute.setObjectforKey(@"", "sql");
        requiredAttributes.setObjectforKey(targetBrightEffectAttribute, NSNumber.numberWithInt(pIndex).stringValue());
        ++pIndex;

        NSMutableDictionary hitEffectAttribute = new NSMutableDictionary();
        hitEffectAttribute.setObjectforKey("Hit effect", "name");
        hitEffectAttribute.setObjectforKey(@"", "tooltip");
        hitEffectAttribute.setObjectforKey(NSNumber.numberWithInt(2), "type");
        hitEffectAttribute.setObjectforKey(NSNumber.numberWithInt(pIndex), "pindex");
        hitEffectAttribute.setObjectforKey(@"", "sql");
        requiredAttributes.setObjectforKey(hitEffectAttribute, NSNumber.numberWithInt(pIndex).stringValue());
        ++pIndex;

        dict.setObjectforKey(requiredAttributes, "required");

        // Optional

        NSMutableDictionary optionalAttributes = new NSMutableDictionary();

        dict.setObjectforKey(optionalAttributes, "optional");

        return dict;
    }

    /// <summary>
    /// Maps numbered SQL columns p1..p8 to named game keys. The first four are copied only when
    /// present, the hit effect defaults to an empty string, and the three trailing multipliers
    /// default to 1.0.
    /// </summary>
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        NSMutableDictionary dict = new NSMutableDictionary();

        object databaseId = sql.objectForKey("id");
        if (databaseId != null)
        {
            dict.setObjectforKey(databaseId, "id");
        }

        object type = sql.objectForKey(typeIdentifier);
        if (type != null)
        {
            dict.setObjectforKey(type, "type");
        }

        // Starts at 1 because SQL columns are numbered from p1 while editor pindex starts at 0.
        int pIndex = 1;

        NSObject animation = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
        if (animation != null)
        {
            dict.setObjectforKey(animation, "animation");
        }
        ++pIndex;

        NSObject damage = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
        if (damage != null)
        {
            dict.setObjectforKey(damage, "damage");
        }
        ++pIndex;

        NSObject targetEffect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
        if (targetEffect != null)
        {
            dict.setObjectforKey(targetEffect, "targeteffect");
        }
        ++pIndex;

        NSObject targetBrightEffect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
        if (targetBrightEffect != null)
        {
            dict.setObjectforKey(targetBrightEffect, "selectedtargeteffect");
        }
        ++pIndex;

        NSObject hitEffect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
        // A missing value and an empty string are treated the same, so the "hiteffect" key is
        // always present for the constructor to read.
        if (hitEffect == null || (typeof(string).IsInstanceOfType(hitEffect.GetObject()) && hitEffect.GetObject().Equals("")))
        {
            hitEffect = new NSObject("");
        }
        dict.setObjectforKey(hitEffect, "hiteffect");
        ++pIndex;

        // Optional

        NSObject damageDiceMultiplier = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
        // Empty or missing cells become 1.0, which leaves the damage unchanged when multiplied.
        if (damageDiceMultiplier == null || (typeof(string).IsInstanceOfType(damageDiceMultiplier.GetObject()) && damageDiceMultiplier.GetObject().Equals("")))
        {
            damageDiceMultiplier = NSNumber.numberWithFloat(1.0f);
        }
        dict.setObjectforKey(damageDiceMultiplier, "damagedicemultiplier");
        ++pIndex;

        NSObject goldMultiplier = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
        if (goldMultiplier == null || (typeof(string).IsInstanceOfType(goldMultiplier.GetObject()) && goldMultiplier.GetObject().Equals("")))
        {
            goldMultiplier = NSNumber.numberWithFloat(1.0f);
        }
        dict.setObjectforKey(goldMultiplier, "goldmultiplier");
        ++pIndex;

        NSObject strengthMultiplier = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
        if (strengthMultiplier == null || (typeof(string).IsInstanceOfType(strengthMultiplier.GetObject()) && strengthMultiplier.GetObject().Equals("")))
        {
            strengthMultiplier = NSNumber.numberWithFloat(1.0f);
        }
        // Stored under "strength", the key whose value scales the owner's strength in wounds.
        dict.setObjectforKey(strengthMultiplier, "strength");
        ++pIndex;

        return dict;
    }

    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitSkillAttackSlayerOfKings(dict);
    }

    public static string getNameStatic() { return "attack_slayer_of_kings"; }

    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }

    /// <summary>
    /// Answers true for its own name and otherwise defers to the base class chain.
    /// </summary>
    public override bool respondsToIUnitTalent(string typeName)
    {
        if (!typeName.Equals(getNameStatic()))
        {
            return base.respondsToIUnitTalent(typeName);
        }

        return true;
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    public override void startDisplayingOptions()
    {
        // With no attacks left, no target options are shown, so the skill cannot be started.
        if (getOwner().getAttacksRemaining() <= 0)
        {
            return;
        }

        base.startDisplayingOptions();
    }

    public override bool onTap(UnityEngine.Vector4 worldPos)
    {
        // While this skill is the owner's active state, an attack is already in progress and taps
        // are ignored.
        if (getOwner().isTopState((IUnitState)this))
        {
            return false;
        }

        // A tap on empty ground, a tile with no unit or an invalid unit clears the selection and
        // is not consumed.
        DungeonTile lTile = Dungeon.it().getTileFromWorldPosition(worldPos);
        if (lTile == null)
        {
            setTarget(null);
            return false;
        }

        Unit lUnit = lTile.getUnit();
        if (lUnit == null)
        {
            setTarget(null);
            return false;
        }

        // The forced slayer target is accepted even when it is not in the viable target list, such
        // as an ally or the attacker itself.
        if (lUnit != m_slayerTarget && !getViableTargetList().Contains(lUnit))
        {
            setTarget(null);
            return false;
        }

        // The first tap on a unit selects it and the second tap on the same selected unit attacks.
        // Once a slayer target exists, selection always snaps back to it.
        if (getTarget() != lUnit)
        {
            // Either swap the slayer target with this unit, or just tap the normal target.
            if (m_slayerTarget != null)
            {
                setTarget(m_slayerTarget); // Display healthbars etc
            }
            else
            {
                setTarget(lUnit);
            }
            highlightTarget();

            // Turns the owner toward the selected unit only if it is not already facing that way.
            // Selecting itself needs no turn.
            if (lUnit != getOwner())
            {
                float facing = GlobalMembersDungeonHelper.getFacing(getOwner(), lUnit);

                if (!getOwner().isFacing(facing))
                {
                    CAUnitFacing lFacingActions = new CAUnitFacing(getOwner(), facing);
                    Choreographer.it().requestChoreographedAction(lFacingActions);
                }
            }
        }
        else // Perform attack.
        {
            // Check for slayer's ability to murder its enemies or its allies, 
            // but only once!
            if (!m_checkedForSpecialRule)
            {
                // No current slayer target
                m_slayerTarget = null;
                // The rule fires only on a 1 followed by a reroll of 1. That is 1 in 36, about
                // 2.8%.
                int diceResult = Dungeon.it().rollD6();
                if (diceResult == 1)
                {
                    diceResult = Dungeon.it().rollD6();
                }

                // Pick a random unit
                if (diceResult == 1)
                {
                    UnitList lList = new UnitList();
                    getOwner().getListOfAdjacentFriends(lList);
                    // The owner is always in the list, so count is at least 1 and the modulo below
                    // cannot divide by zero.
                    lList.Add(getOwner()); // Add yourself!

                    int count = lList.size();
                    if (count == 0) { count = 1; }
                    // Picks an index by remainder. Example: with two adjacent friends plus self,
                    // count is 3, and a rand() of 7 gives 7 % 3 = 1, the second unit in the list.
                    int currentCount = (int)((long)((ulong)Dungeon.it().rand()) % count);

                    // Walks the list, counting currentCount down to zero to reach the chosen
                    // entry, because UnitList is iterated here rather than indexed.
                    foreach (Unit n in lList)
                    {
                        if (currentCount == 0)
                        {
                            m_slayerTarget = n;
                            break;
                        }
                        --currentCount;
                    }

                    // Change facing, if necessary
                    if (m_slayerTarget != getOwner())
                    {
                        // The turn is requested without checking current facing, unlike the
                        // selection path above.
                        float facing = GlobalMembersDungeonHelper.getFacing(getOwner(), m_slayerTarget);

                        CAUnitFacing lFacingActions = new CAUnitFacing(getOwner(), facing);
                        Choreographer.it().requestChoreographedAction(lFacingActions);
                    }

                    // Set combat target to this person
                    setTarget(m_slayerTarget);

                    if (getItemInstance() != null)
                    {
                        // Floats the item's display name above the owner to show that the special
                        // rule redirected the attack.
                        CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 0, UIColor.whiteColor, 1, getItemInstance().getDisplayName());
                    }
                }

                m_checkedForSpecialRule = true;
            }

            // getTarget() may now be the slayer target instead of the unit that was tapped, so
            // facing and the action position follow the redirected target.
            float lFacing = GlobalMembersDungeonHelper.getFacing(getOwner(), getTarget());

            CAUnitAction lAction = new CAUnitAction((IUnitSkill)this, getTarget().getPosition(), lFacing);
            Choreographer.it().requestChoreographedAction(lAction);
        }

        return true;
    }

    /// <summary>
    /// Spends one attack per resolved combat unless it is a bonus attack. The zero check keeps the
    /// count from going negative.
    /// </summary>
    public override void applyCombatResult(CombatResult combat)
    {
        // don't use an attack up if your currently in a bonus attack
        if (!isBonusAttack())
        {
            // remove an attack up
            if (getOwner().getAttacksRemaining() != 0)
            {
                getOwner().setAttacksRemaining(getOwner().getAttacksRemaining() - 1);
            }
        }

        base.applyCombatResult(combat);
    }

    /// <summary>
    /// Resetting the rule flag and the slayer target here lets the next attack roll the special
    /// rule again.
    /// </summary>
    public override void onPush()
    {
        m_checkedForSpecialRule = false;
        m_slayerTarget = null;

        // A self-hit has no separate target animation to wait for, so the attack resolves at once
        // and the state pops immediately.
        if (getTarget() == getOwner())
        {
            triggerAttack();

            // Reads the hit result that triggerAttack left in m_combatResult.
            bool hit = (m_combatResult).getHit();

            // Override waiting for anim event.
            bool waitingForAdditionalAnimEvent = false;
            // A throwaway flag is passed, so a request to wait for another animation event is
            // ignored on this path.
            performAttackLogic(ref waitingForAdditionalAnimEvent);

            if (hit)
            {
                // Play get hit animation.
                getOwner().requestAnimation("gethit", false, 1f);
            }

            m_waitingForAdditionalAnimEvent = false;
            // Pops at once, so no onAnimationEvent is needed to finish the self-attack.
            getOwner().popState((IUnitState)this);
        }
        else
        {
            base.onPush();
        }
    }

    /* virtual */
    public override void onAnimationEvent(AnimationEvent eventVar)
    {
        // Whether this event belongs to the attack phase is taken from m_combatResult before
        // performAttackLogic runs. Hit and target are captured at the same point.
        bool attacking = (m_combatResult != null);

        bool hit = attacking && (m_combatResult).getHit();
        Unit target = getTarget();

        performAttackLogic(ref m_waitingForAdditionalAnimEvent);

        // On the attack phase only the hit effect plays. The state is popped on a later event,
        // when no combat result remains.
        if (attacking)
        {
            if (hit)
            {
                if (m_hitEffectName != null)
                {
                    EffectManager.it().triggerTemporaryEffect(m_hitEffectName, target);
                }
            }
        }
        else
        {
            // If performAttackLogic asked to wait, this event only clears the flag, and the next
            // event pops the state and reports the mechanic as done.
            if (!m_waitingForAdditionalAnimEvent)
            {
                getOwner().popState((IUnitState)this);

                onMechanicPerformed();
            }
            else
            {
                m_waitingForAdditionalAnimEvent = false;
            }
        }
    }

    /* virtual */
    public override int getHitRollRequired(Unit target)
    {
        // Weapon skill is compared by default. The "switch_to_hit_property" bonus talent can
        // replace it with another property whose enum value is stored as the talent's numeric
        // value.
        eCharacterProperty lchProp = eCharacterProperty.eWeaponSkill;

        UnitTalentWithValue t = (UnitTalentWithValue)getBonusTalent("switch_to_hit_property");
        if (t != null)
        {
            lchProp = (eCharacterProperty)((int)(double)t.getValue());
        }

        int attackerVal = getOwner().getProperty(lchProp);
        int targetVal = target.getProperty(lchProp);

        // Hit modifiers lower the required roll. Example: a base requirement of 4 with an attacker
        // modifier of 1 and a target modifier of 0 gives 3.
        return CombatResult.getHitRollRequired(attackerVal, targetVal)
            - getOwner().getPropertyModifier(eCharacterProperty.eHitModifier)
            - target.getAttackerPropertyModifier(eCharacterProperty.eHitModifier);
    }

    public override void initialiseCombatResult(CombatResult res, UnitTalentGetHit target)
    {
        res.m_goldMultiplier = getGoldFromKillsMultiplier();

        // add in the gold finder bonus
        UnitTalentGoldFinder t = (UnitTalentGoldFinder)getOwner().getTalent(UnitTalentGoldFinder.getNameStatic());
        // The gold finder rolls its own mechanic every time a combat is set up and scales the gold
        // multiplier by what it gives back.
        if (t != null)
        {
            t.rollForMechanic();
            res.m_goldMultiplier *= t.getGoldMultiplier();
        }

        res.m_hitRollRequired = getHitRollRequired(target.getOwner());
        res.m_hitRoll = Dungeon.it().rollD6();
        res.m_critical = false;
        res.m_heartseekerTriggered = false;

        // "guaranteed hit"
        if (isGuaranteedHit() || target.getOwner().getStatusEffectWithID(663) != null)
        {
            res.m_hit = true;
        }
        else
        {
            // roll a 1
            if (res.m_hitRoll == 1)
            {
                res.m_hit = false;
            }
            else if (res.m_hitRoll == 6) // rolled a 6
            {
                res.m_critical = true;
                res.m_hit = true;
            }
            else
            {
                res.m_hit = res.m_hitRoll >= res.m_hitRollRequired;
            }
        }

        // On a miss no damage, kill or dodge is worked out.
        if (!res.m_hit) { return; }


        Unit lTarget = target.getOwner();

        // calculate damage
        int lDamage = DiceMaths.it().getResultFromString(getBaseDamage(), DiceRollMode.eDiceRollResult) + getBonusDamage();

        // A critical applies every crit-damage bonus the owner has plus any attached as a bonus
        // talent to this skill, each changing lDamage in turn.
        if (res.m_critical)
        {
            UnitTalentList talents = new UnitTalentList();
            getOwner().getTalentList(UnitTalentBonusCritDamage.getNameStatic(), talents);
            IUnitTalent t2 = getBonusTalent(UnitTalentBonusCritDamage.getNameStatic());
            if (t2 != null)
            {
                talents.Add(t2);
            }

            foreach (UnitTalentBonusCritDamage damageBonus in talents)
            {
                damageBonus.applyBonus(ref lDamage);
            }
        }

        // A target with "nullify_attacker_strength" takes only dice and bonus damage, with no
        // strength added.
        int strength = (lTarget.getTalent("nullify_attacker_strength") != null) ?
            (0) :
            (getOwner().getProperty(eCharacterProperty.eStrength) * getStrengthMultiplier());
        res.m_wounds = lDamage + strength;

        // Example: a target with 5 wounds left, taking 3 damage plus 2 strength, gets 5 and is
        // killed. If the target is the owner's own get-hit talent, wounds are capped at 4, so a
        // self-hit can never kill.
        if (res.m_wounds < 0) { res.m_wounds = 0; }
        else if (res.m_wounds >= target.getWounds())
        {
            if (target == getOwner().getGetHitTalent())
            {
                res.m_wounds = target.getWounds() - 1;
            }
            else
            {
                res.m_targetKilled = true;
            }
        }

        // Dodge and critical death are rolled only for hits, after wounds and the kill flag are
        // set.
        res.rollForDodge();
        res.checkForCriticalDeath();
    }
}
