/*
 * Fires one projectile from the caster at every visible enemy, each with its own optional D6 hit
 * roll and its own damage roll. Static members register the skill under its name, describe its six
 * editor parameters and map SQL columns p1 to p6 onto the keys the constructor reads. At runtime,
 * canBeTriggered checks power and visible enemies. performMechanic picks a random standing enemy
 * as the nominal target, then pushes this state, and onPush starts the animation. The first
 * animation event fires every projectile, spends mana and clears the target, so a later event
 * finds no target and pops the state.
 */
using ExtensionMethods;

public class UnitSkillMassProjectiles : IUnitSkillWithTarget
{
    public UnitSkillMassProjectiles(NSMutableDictionary dict) : base(dict)
    {
        // The dictionary is expected in the shape convertSQLDictionaryToGameDictionary builds,
        // where hitchance is always present and defaults to 0. A value of 0 means no hit roll is
        // made.
        m_damage = (string)dict.objectForKey("damage");
        m_animation = (string)dict.objectForKey("animation");
        m_projectile = (string)dict.objectForKey("projectile");
        m_hitRollRequired = dict.objectForKey("hitchance").intValue();

        setTargettingType(eTargettingType.eTargettingAll);
    }



    /// <summary>
    /// Built during static initialisation, handing the skill's name, factory and both converters to
    /// IUnitTalentRegistrar; the field is not read anywhere here.
    /// </summary>
    private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary dict = new NSMutableDictionary();
        dict.setObjectforKey(getNameStatic(), "name");

        // One counter numbers the parameters across both groups, so the required ones get pindex 0
        // to 2 and the optional ones continue at 3 to 5. Each entry is also keyed by its pindex as
        // a string.
        int index = 0;

        NSMutableDictionary required = new NSMutableDictionary();

        NSMutableDictionary pdamage = new NSMutableDictionary();
        pdamage.setObjectforKey("Damage", "name");
        pdamage.setObjectforKey("Dice maths on caster", "tooltip");
        pdamage.setObjectforKey(NSNumber.numberWithInt(2), "type");
        pdamage.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
        pdamage.setObjectforKey(string.Empty, "sql");
        required.setObjectforKey(pdamage, NSNumber.numberWithInt(index).stringValue());
        ++index;

        NSMutableDictionary panimation = new NSMutableDictionary();
        panimation.setObjectforKey("Animation", "name");
        panimation.setObjectforKey(string.Empty, "tooltip");
        panimation.setObjectforKey(NSNumber.numberWithInt(2), "type");
        panimation.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
        panimation.setObjectforKey(string.Empty, "sql");
        required.setObjectforKey(panimation, NSNumber.numberWithInt(index).stringValue());
        ++index;

        NSMutableDictionary pprojectile = new NSMutableDictionary();
        pprojectile.setObjectforKey("Projectile", "name");
        pprojectile.setObjectforKey(string.Empty, "tooltip");
        pprojectile.setObjectforKey(NSNumber.numberWithInt(2), "type");
        pprojectile.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
        pprojectile.setObjectforKey(string.Empty, "sql");
        required.setObjectforKey(pprojectile, NSNumber.numberWithInt(index).stringValue());
        ++index;

        dict.setObjectforKey(required, "required");

        NSMutableDictionary optional = new NSMutableDictionary();
        NSMutableDictionary ptargeteffect = new NSMutableDictionary();
        ptargeteffect.setObjectforKey("Target effect", "name");
        ptargeteffect.setObjectforKey("eg 'target'", "tooltip");
        ptargeteffect.setObjectforKey( NSNumber.numberWithInt(2), "type");
        ptargeteffect.setObjectforKey( NSNumber.numberWithInt(index), "pindex");
        ptargeteffect.setObjectforKey( string.Empty, "sql");
        optional.setObjectforKey(ptargeteffect, NSNumber.numberWithInt(index).stringValue());
        ++index;

        NSMutableDictionary pselectedtargeteffect = new NSMutableDictionary();
        pselectedtargeteffect.setObjectforKey("Selected target effect", "name");
        pselectedtargeteffect.setObjectforKey("eg 'targetbright'", "tooltip");
        pselectedtargeteffect.setObjectforKey( NSNumber.numberWithInt(2), "type");
        pselectedtargeteffect.setObjectforKey( NSNumber.numberWithInt(index), "pindex");
        pselectedtargeteffect.setObjectforKey( string.Empty, "sql");
        optional.setObjectforKey(pselectedtargeteffect, NSNumber.numberWithInt(index).stringValue());
        ++index;

        NSMutableDictionary phitchance = new NSMutableDictionary();
        phitchance.setObjectforKey("Hit chance", "name");
        phitchance.setObjectforKey("Roll this or higher on 1D6", "tooltip");
        // Hit chance is the only parameter exported with type 0; every other one uses type 2.
        phitchance.setObjectforKey( NSNumber.numberWithInt(0), "type");
        phitchance.setObjectforKey( NSNumber.numberWithInt(index), "pindex");
        phitchance.setObjectforKey( string.Empty, "sql");
        optional.setObjectforKey(phitchance, NSNumber.numberWithInt(index).stringValue());
        ++index;

        dict.setObjectforKey(optional, "optional");

        return dict;
    }



    // map SQL dictionary to dict for constructor
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        // Copies id and the type column when present, then reads the positional columns p1 to p6
        // in the editor's parameter order: damage, animation, projectile, target effect, selected
        // target effect, hit chance.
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
        int index = 1;
        NSObject damage = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(damage != null)
        {
            dict.setObjectforKey(damage, "damage");
        }
        ++index;
        NSObject animation = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(animation != null)
        {
            dict.setObjectforKey(animation, "animation");
        }
        ++index;
        NSObject projectile = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(projectile != null)
        {
            dict.setObjectforKey(projectile, "projectile");
        }
        ++index;
        NSObject targeteffect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(targeteffect != null)
        {
            dict.setObjectforKey(targeteffect, "targeteffect");
        }
        ++index;
        NSObject selectedtargeteffect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(selectedtargeteffect != null)
        {
            dict.setObjectforKey(selectedtargeteffect, "selectedtargeteffect");
        }
        ++index;
        NSObject hitchance = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        // A missing or empty-string hit chance becomes the number 0, so the constructor's intValue
        // call always has a number, and 0 turns off the hit roll.
        if(hitchance == null || (typeof(string).IsInstanceOfType(hitchance.GetObject()) && hitchance.GetObject().Equals(string.Empty)))
        {
            hitchance = NSNumber.numberWithFloat(0.0f);
        }
        dict.setObjectforKey(hitchance, "hitchance");
        ++index;
        return dict;
    }




    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitSkillMassProjectiles(dict);
    }
    public static string getNameStatic()
    {
        return "mass_projectiles";
    }


    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }

    /// <summary>
    /// True for this skill's own name; any other name is left to IUnitTalentRespondsToIUnitTalent.
    /// </summary>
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


    /// <summary>
    /// Reported as certain; the real per-target chance is the D6 roll made in onAnimationEvent.
    /// </summary>
    public override float getPercentageChanceToHitTarget()
    {
        return 100.0f;
    }

    public override void onAnimationEvent(AnimationEvent eventVar)
    {
        // A target is only set between performMechanic and the first animation event. It decides
        // facing only, since projectiles go to every visible enemy.
        if(getTarget() != null)
        {
            UnitList visibleUnits = new UnitList();
            getOwner().getListOfVisibleEnemies(visibleUnits, true);
            // Every projectile starts from the owner's projectile node with z flattened to 0.
            UnityEngine.Vector4 endpos = getOwner().getProjectileNodePosition();
            endpos.z = 0.0f;

            foreach(Unit splashTarget in visibleUnits)
            {

                bool hit = true;
                // With m_hitRollRequired at 4, rolls of 4, 5 or 6 hit and 1 to 3 miss; at 0 no die
                // is rolled and every enemy is hit.
                if(m_hitRollRequired != 0)
                {
                    int hitRoll = Dungeon.it().rollD6();
                    if(hitRoll < m_hitRollRequired)
                    {
                        hit = false;
                    }
                }
                CombatResult result = null;
                UnitTalentGetHit getHit = splashTarget.getGetHitTalent();
                if(hit)
                {
                    // The dice string is evaluated once per target, so each enemy takes an
                    // independently rolled amount against the caster.
                    int damage = DiceMaths.it().getResultFromStringForUnit(getOwner(), m_damage, DiceRollMode.eDiceRollResult);
                    result = CombatManager.it().registerMagicAttack(this, getHit, damage);
                }
                else
                {
                    result = CombatManager.it().registerMagicMiss(this, getHit, Localisation.GetLocalisedString("LOC_MISS"), UIColor.whiteColor);
                }
                // The hit or miss result is registered with the combat manager here and handed to
                // the projectile aimed at the enemy's position.
                ProjectileData projData = new ProjectileData(splashTarget.getPosition(), result);
                ProjectileManager.it().triggerProjectile(m_projectile, endpos, projData);
            }

            // Clearing the target sends the next animation event into the else branch, which pops
            // this state and reports the mechanic as performed. Mana is spent only in this firing
            // pass.
            setTarget(null);

            UnitTalentPowerStore powerStore = getOwner().getPowerStore();
            if(powerStore != null)
            {
                powerStore.spendPower(GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID()));
            }
        }
        else
        {
            getOwner().popState(this);
            onMechanicPerformed();
        }
    }

    public override bool canBeTriggered()
    {
        bool canBeTriggered = base.canBeTriggered();
        // Requires the base conditions, enough power for the talent's mana cost and at least one
        // visible enemy.
        if(! canBeTriggered || ! GlobalMembersDungeonHelper.unitHasPower(getOwner(), GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID())))
        {
            return false;
        }
        UnitList targettableUnits = new UnitList();
        getOwner().getListOfVisibleEnemies(targettableUnits, true);
        return (!targettableUnits.empty());
    }

    public override void performMechanic()
    {
        UnitList targettableUnits = new UnitList();
        getOwner().getListOfVisibleEnemies(targettableUnits, true);
        int size = targettableUnits.size();
        if(size == 0)
        {
            return;
        }
        // don't target dead ones
        int target = (int)((uint)Dungeon.it().rand() % size);
        // target is a random index from 0 to size minus 1; the uint cast keeps it non-negative.
        // Every unit counts it down, standing or not, and the first standing unit reached with
        // target at 0 or less is chosen. Example: size 3, index 2, list [A standing, B down, C
        // standing]. A brings it to 1, B to 0, and C is chosen.
        Unit selected = null;
        foreach(Unit potential in targettableUnits)
        {
            if(! potential.isStanding())
            {
                target--;
            }
            else
            {
                selected = potential;
                if(target <= 0)
                {
                    setTarget(selected);
                    break;
                }
                else
                {
                    target--;
                }
            }
        }

        // If the walk ends without a pick, the last standing unit seen is used. With no standing
        // units nothing is targeted and the state is not pushed.
        if(getTarget() == null && selected != null)
        {
            setTarget(selected);
        }

        if(getTarget() != null)
        {
            // The owner turns to face the chosen enemy before this state is pushed onto it.
            getOwner().setTargetFacing(GlobalMembersDungeonHelper.getFacing(getOwner(), getTarget()));

            getOwner().pushState(this);
        }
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

        // Only owners that are not player one show the skill's display name as red floating text
        // when the cast starts.
        if(getOwner().getPlayerType() != ePlayerType.ePlayer1)
        {
            CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1, UIColor.redColor, 1, getDisplayName());
        }
    }




    /// <summary>
    /// Any enemy of the owner counts, regardless of distance or whether it is standing.
    /// </summary>
    protected override bool isValidTarget(Unit target)
    {
        return GlobalMembersBoardColourAsset.areEnemies(target.getPlayerType(), getOwner().getPlayerType());
    }





    private string m_damage;
    private string m_animation;
    private string m_projectile;
    /// <summary>
    /// 0 turns off the hit roll; otherwise it is the lowest D6 result that hits.
    /// </summary>
    private int m_hitRollRequired;
}
