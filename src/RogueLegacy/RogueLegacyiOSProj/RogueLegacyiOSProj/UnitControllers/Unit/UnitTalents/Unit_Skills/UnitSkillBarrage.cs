/// <summary>
/// Implements a self-targeted magic skill that fires up to five projectiles at randomly chosen
/// visible enemies. canBeTriggered requires enough power and at least one visible foe, and
/// performMechanic pushes the skill as the owner's state. onPush works out every combat result in
/// advance into a fixed array, then starts the cast animation. The animation event, or onPush
/// itself when there is no animation, calls performAttack, which launches one projectile per stored
/// result, spends the mana cost once, pops the state and reports the mechanic as performed. Enemies
/// whose dice damage comes to zero or whose hit roll fails get no result and no projectile.
/// </summary>
public class UnitSkillBarrage : IUnitSkillWithTarget
{
    /// <summary>
    /// Size of the results array and the upper clamp on the projectile count.
    /// </summary>
    private const int kMaxCombatResults = 5;

    private string m_damage;
    private string m_animation;
    private string m_projectile;
    private int m_noProjectiles;
    /// <summary>
    /// Minimum d6 roll for each projectile to land, read from "hitchance".
    /// </summary>
    private int m_hitRollRequired;
    /// <summary>
    /// One slot per chosen enemy. A null slot means no projectile is fired for that enemy.
    /// </summary>
    private CombatResult[] m_combatResults = new CombatResult[kMaxCombatResults];

    public UnitSkillBarrage(NSMutableDictionary dict)
        : base(dict)
    {

        // Copy the attributes.
        m_damage = (string)dict.objectForKey("damage");
        m_animation = (string)dict.objectForKey("animation");
        m_projectile = (string)dict.objectForKey("projectile");
        m_noProjectiles = dict.objectForKey("noprojectiles").intValue();
        m_hitRollRequired = dict.objectForKey("hitchance").intValue();

        // The skill picks its own victims, so it targets the caster rather than a chosen unit.
        setTargettingType(eTargettingType.eTargettingSelf);

        // Clamped so that results for chosen enemies can never overrun the five-slot array.
        if (m_noProjectiles > kMaxCombatResults)
        {
            m_noProjectiles = kMaxCombatResults;
        }

        for (int i = 0; i < kMaxCombatResults; ++i)
        {
            m_combatResults[i] = null;
        }
    }

    static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(UnitSkillBarrage.getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

    /// <summary>
    /// Builds the editor schema for seven required attributes. Each pindex n is read back from SQL
    /// column p(n+1), so Damage is p1 and Hit chance is p7. Type 0 is used for the two integer
    /// fields and type 2 for the string fields.
    /// </summary>
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary dict = new NSMutableDictionary();

        dict.setObjectforKey(getNameStatic(), "name");

        int pIndex = 0;

        // Required.

        NSMutableDictionary requiredAttributes = new NSMutableDictionary();

        NSMutableDictionary damageAttribute = new NSMutableDictionary();
        damageAttribute.setObjectforKey("Damage", "name");
        damageAttribute.setObjectforKey("Dice maths", "tooltip");
        damageAttribute.setObjectforKey(NSNumber.numberWithInt(2), "type"); // Multi-line string.
        damageAttribute.setObjectforKey(NSNumber.numberWithInt(pIndex), "pindex");
        damageAttribute.setObjectforKey("", "sql");
        requiredAttributes.setObjectforKey(damageAttribute, NSNumber.numberWithInt(pIndex).stringValue());
        ++pIndex;

        NSMutableDictionary animationAttribute = new NSMutableDictionary();
        animationAttribute.setObjectforKey("Animation", "name");
        animationAttribute.setObjectforKey("", "tooltip");
        animationAttribute.setObjectforKey(NSNumber.numberWithInt(2), "type"); // Multi-line string.
        animationAttribute.setObjectforKey(NSNumber.numberWithInt(pIndex), "pindex");
        animationAttribute.setObjectforKey("", "sql");
        requiredAttributes.setObjectforKey(animationAttribute, NSNumber.numberWithInt(pIndex).stringValue());
        ++pIndex;

        NSMutableDictionary projectileAttribute = new NSMutableDictionary();
        projectileAttribute.setObjectforKey("Projectile", "name");
        projectileAttribute.setObjectforKey("", "tooltip");
        projectileAttribute.setObjectforKey(NSNumber.numberWithInt(2), "type"); // Multi-line string.
        projectileAttribute.setObjectforKey(NSNumber.numberWithInt(pIndex), "pindex");
        projectileAttribute.setObjectforKey("", "sql");
        requiredAttributes.setObjectforKey(projectileAttribute, NSNumber.numberWithInt(pIndex).stringValue());
        ++pIndex;

        NSMutableDictionary noProjectilesAttribute = new NSMutableDictionary();
        noProjectilesAttribute.setObjectforKey("No Projectiles", "name");
        noProjectilesAttribute.setObjectforKey("max 5", "tooltip");
        noProjectilesAttribute.setObjectforKey(NSNumber.numberWithInt(0), "type");
        noProjectilesAttribute.setObjectforKey(NSNumber.numberWithInt(pIndex), "pindex");
        noProjectilesAttribute.setObjectforKey("", "sql");
        requiredAttributes.setObjectforKey(noProjectilesAttribute, NSNumber.numberWithInt(pIndex).stringValue());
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

        NSMutableDictionary hitChanceAttribute = new NSMutableDictionary();
        hitChanceAttribute.setObjectforKey("Hit chance", "name");
        hitChanceAttribute.setObjectforKey("Roll this or higher on 1D6", "tooltip");
        hitChanceAttribute.setObjectforKey(NSNumber.numberWithInt(0), "type");
        hitChanceAttribute.setObjectforKey(NSNumber.numberWithInt(pIndex), "pindex");
        hitChanceAttribute.setObjectforKey(@"", "sql");
        requiredAttributes.setObjectforKey(hitChanceAttribute, NSNumber.numberWithInt(pIndex).stringValue());
        ++pIndex;

        dict.setObjectforKey(requiredAttributes, "required");

        // Optional

        NSMutableDictionary optionalAttributes = new NSMutableDictionary();

        dict.setObjectforKey(optionalAttributes, "optional");

        return dict;
    }

    /// <summary>
    /// Copies SQL columns p1..p7 to named keys in the same order as the editor schema. Missing
    /// values are simply left out, with no defaults.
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

        int pIndex = 1;

        NSObject damage = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
        if (damage != null)
        {
            dict.setObjectforKey(damage, "damage");
        }
        ++pIndex;

        NSObject animation = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
        if (animation != null)
        {
            dict.setObjectforKey(animation, "animation");
        }
        ++pIndex;

        NSObject projectile = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
        if (projectile != null)
        {
            dict.setObjectforKey(projectile, "projectile");
        }
        ++pIndex;

        NSObject noProjectiles = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
        if (noProjectiles != null)
        {
            dict.setObjectforKey(noProjectiles, "noprojectiles");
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

        NSObject hitChance = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
        if (hitChance != null)
        {
            dict.setObjectforKey(hitChance, "hitchance");
        }
        ++pIndex;

        return dict;
    }

    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitSkillBarrage(dict);
    }

    public static string getNameStatic() { return "barrage"; }

    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }

    /// <summary>
    /// Its own name answers true. Any other name is checked through
    /// IUnitTalentRespondsToIUnitTalent.
    /// </summary>
    public override bool respondsToIUnitTalent(string typeName)
    {
        if (!typeName.Equals(getNameStatic()))
        {
            return IUnitTalentRespondsToIUnitTalent(typeName);
        }

        return true;
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    // override IUnitSkillWithTarget
    public override void onAnimationEvent(AnimationEvent eventVar)
    {
        performAttack();
    }

    /* virtual */
    public override bool canBeTriggered()
    {

        // can only trigger if has enough power and at least one visible foe
        if (!(base.canBeTriggered()) ||
            !(GlobalMembersDungeonHelper.unitHasPower(getOwner(), GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID()))))
        {
            return false;
        }

        UnitList list = new UnitList();
        // The same visible-enemy query used in calculateCombatResults, so the skill can fire only
        // when that list will not be empty.
        getOwner().getListOfVisibleEnemies(list, true);

        return !(list.empty());
    }

    /* virtual */
    public override void performMechanic()
    {
        base.performMechanic();

        // push our state
        getOwner().pushState(this);
    }

    /* virtual */
    public override void startDisplayingOptions()
    {
        // Caches the cast animation ahead of time while options are shown, so onPush can play it.
        // An empty name skips this.
        if (m_animation != null && m_animation.Length > 0)
        {
            getOwner().cacheAnimation(m_animation);
        }

        base.startDisplayingOptions();
    }

    /* virtual */
    public override void onPush()
    {
        base.onPush();

        // Only non-human owners float the skill name, so players can see what the enemy cast.
        if (getOwner().getPlayerType() != PlayerTypes.Human)
        {
            CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1, UIColor.redColor, 1, getDisplayName());
        }

        // Results are worked out before the animation starts, so the enemies and damage are fixed
        // at the moment of casting.
        calculateCombatResults();

        // start playing animation
        if (m_animation != null && m_animation.Length > 0)
        {
            getOwner().requestAnimation(m_animation, false, 1f);
        }
        else // skip straight to hitting the projectile
        {
            performAttack();
        }
    }

    /* virtual */
    protected override bool isValidTarget(Unit target)
    {
        //  this skill has a hitchance!
        return true;
    }

    /// <summary>
    /// Fills m_combatResults for up to m_noProjectiles enemies. With 3 visible enemies and 5
    /// projectiles, all 3 are candidates. With 8 enemies and 5 projectiles, 5 distinct random
    /// indices are drawn.
    /// </summary>
    private void calculateCombatResults()
    {
        // clear out existing combat results
        // we have them there in case the action is cancelled
        int i = 0;
        // Old results are cleared first so slots left over from an earlier cast cannot fire again.
        for (; i < kMaxCombatResults; ++i)
        {
            m_combatResults[i] = null;
        }

        // get all of the visible enemies
        UnitList visibleEnemies = new UnitList();
        getOwner().getListOfVisibleEnemies(visibleEnemies, true);

        UnitList validEnemies = new UnitList();

        // if we have no more enemies than projectiles, we're giving them all a chance to be hit
        if (visibleEnemies.size() <= m_noProjectiles)
        {
            foreach (Unit n in visibleEnemies)
            {
                validEnemies.Add(n);
            }
        }
        else
        {
            // randomly choose valid enemies


            int[] lprimesArray = new int[m_noProjectiles];
            // Fills lprimesArray with indices into visibleEnemies. An entry of -1 marks an empty
            // slot and is skipped below.
            GlobalMembersMathsFunctions.GetRandomFromSet(lprimesArray, visibleEnemies.size(), m_noProjectiles, false);

            i = 0;
            for (; i < m_noProjectiles; ++i)
            {
                int index = lprimesArray[i];

                if (index == -1)
                {
                    continue;
                }

                validEnemies.Add(visibleEnemies[index]);
            }
        }

        // calculate combat results
        i = 0;
        foreach (Unit f in validEnemies)
        {
            // Damage is rolled from the dice expression for this owner and the result decides
            // whether the enemy is hit.
            int lDamage = DiceMaths.it().getResultFromStringForUnit(getOwner(), m_damage, DiceRollMode.eDiceRollResult);

            // Needs positive damage and a d6 at or above the hit chance. With hitchance 4, rolls
            // of 4, 5 or 6 hit, a 50% chance.
            if (lDamage > 0 && Dungeon.it().rollD6() >= m_hitRollRequired)
            {
                m_combatResults[i] = CombatManager.it().registerMagicAttack(this, f.getGetHitTalent(), lDamage);
            }

            // Advances even on a miss, so slot i always matches the i-th chosen enemy and misses
            // leave gaps of null.
            ++i;
        }
    }

    /// <summary>
    /// Launches one projectile per non-null result, carrying that result to the target's position,
    /// from the owner's projectile node flattened to z 0.
    /// </summary>
    private void performAttack()
    {
        // give out the combat results at random
        for (int i = 0; i < kMaxCombatResults; ++i)
        {
            CombatResult res = m_combatResults[i];
            if (res == null)
            {
                continue;
            }

            ProjectileData d = new ProjectileData(res.getTarget().getOwner().getPosition(), res);

            UnityEngine.Vector4 pos = getOwner().getProjectileNodePosition();
            pos.z = 0.0f;

            ProjectileManager.it().triggerProjectile(m_projectile, pos, d);
        }
        // Power is spent once per cast, however many projectiles hit. Owners without a power store
        // spend nothing.
        UnitTalentPowerStore powerStore = getOwner().getPowerStore();
        if (powerStore != null)
        {
            powerStore.spendPower(GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID()));
        }

        // Pops the skill state before reporting the mechanic as performed.
        getOwner().popState((IUnitState)this);

        // update the actions
        onMechanicPerformed();
    }
}
