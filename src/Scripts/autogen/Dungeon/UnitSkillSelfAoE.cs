/*
 * A dungeon unit skill that, when triggered, hits the units next to its owner, and optionally the
 * owner itself, with dice-rolled damage and/or a temporary talent. Static members register the
 * type under "self_aoe": create builds an instance from a game dictionary,
 * getEditorExportDictionary lists the editor's property slots in order, and
 * convertSQLDictionaryToGameDictionary maps positional SQL columns p1..p14 to the keys the
 * constructor reads. At run time canBeTriggered gates use on mana, adjacency, remaining attacks
 * and a once-per-turn flag. performMechanic pushes the skill onto its owner; onPush either
 * requests an animation, whose event later calls performAttack, or attacks at once. performAttack
 * rolls, applies results, spends power, marks the skill used and pops it; the flag is cleared when
 * the dungeon enters the power phase.
 */
using System;
using UnityEngine;
public class UnitSkillSelfAoE : IUnitSkillWithTarget
{
    /// <summary>
    /// Reads its settings from the dictionary produced by convertSQLDictionaryToGameDictionary, so
    /// these key strings must match the ones written there. That converter always supplies
    /// useable_without_enemies, defaulting it to 0, but copies every other key only when its
    /// p-column is present in the row.
    /// </summary>
    public UnitSkillSelfAoE(NSMutableDictionary dict) : base(dict)
    {
        m_damage = (string)(dict.objectForKey("damage"));
        m_talentToApply = ((NSNumber)dict.objectForKey("talentid")).intValue();
        m_noTurnsForTalent = ((NSNumber)dict.objectForKey("talentnoturns")).intValue();
        m_abilityFailChance = ((NSNumber)dict.objectForKey("abilityfailchance")).intValue();
        m_targetFailChance = ((NSNumber)dict.objectForKey("targetfailchance")).intValue();
        m_hitsFriendlyUnits = ((NSNumber)dict.objectForKey("hitsfriendlies")).boolValue();
        m_animation = (string)(dict.objectForKey("animation"));
        m_countsAsAttack = ((NSNumber)dict.objectForKey("is_attack")).boolValue();
        m_useableWithoutAdjacentEnemies = ((NSNumber)dict.objectForKey("useable_without_enemies")).boolValue();
        m_hitsEnemyUnits = ((NSNumber)dict.objectForKey("hitenemies")).boolValue();
        m_hitsCaster = ((NSNumber)dict.objectForKey("hitcaster")).boolValue();
        m_oncePerTurn = ((NSNumber)dict.objectForKey("once_per_turn")).boolValue();
        // Starts unused, so a new skill can fire once even before the first power phase resets the
        // flag.
        m_hasBeenUsedThisTurn = false;
        // Self targetting: nothing is aimed, and the units hit are gathered from adjacency in
        // performAttack.
        setTargettingType(eTargettingType.eTargettingSelf);
    }

    /// <summary>
    /// Static registration ties the name "self_aoe" to the factory, the editor description and the
    /// SQL converter.
    /// </summary>
    private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

    /// <summary>
    /// Returns a dictionary whose "required" entry maps the string keys "0".."13" to property
    /// descriptors. Each descriptor holds a name, tooltip, editor type and pindex, and "optional"
    /// is empty. Block order here must match the converter's column order: editor index n
    /// corresponds to SQL column p(n+1), so "Damage" at index 2 is read from p3.
    /// </summary>
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary levelDict = new NSMutableDictionary();
        levelDict.setObjectforKey(getNameStatic(), "name");
        // Each block uses tag both as its pindex and as its key in selfDict, then increments it.
        // Inserting a block shifts every later index.
        int tag = 0 ;
        
        
        
        
        NSMutableDictionary selfDict = new NSMutableDictionary();
        {
	        NSMutableDictionary target_effectDict = new NSMutableDictionary();
	        target_effectDict.setObjectforKey("Target effect", "name");
	        target_effectDict.setObjectforKey("eg 'target'", "tooltip");
	        target_effectDict.setObjectforKey(NSNumber.numberWithInt((int)(DungeonEditor.ePropertyType.PropertyTypeText)), "type");
	        target_effectDict.setObjectforKey(NSNumber.numberWithInt(tag), "pindex");
	        target_effectDict.setObjectforKey(string.Empty, "sql");
	        selfDict.setObjectforKey(target_effectDict, NSNumber.numberWithInt(tag).stringValue());
	        ++tag;
        }
        
        {
	        NSMutableDictionary selected_target_effectDict = new NSMutableDictionary();
	        selected_target_effectDict.setObjectforKey("Selected target effect", "name");
	        selected_target_effectDict.setObjectforKey("eg 'targetbright'", "tooltip");
	        selected_target_effectDict.setObjectforKey(NSNumber.numberWithInt((int)(DungeonEditor.ePropertyType.PropertyTypeText)), "type");
	        selected_target_effectDict.setObjectforKey(NSNumber.numberWithInt(tag), "pindex");
	        selected_target_effectDict.setObjectforKey(string.Empty, "sql");
	        selfDict.setObjectforKey(selected_target_effectDict, NSNumber.numberWithInt(tag).stringValue());
	        ++tag;
        }
                
        
        
        {
	        NSMutableDictionary damageDict = new NSMutableDictionary();
	        damageDict.setObjectforKey("Damage", "name");
	        damageDict.setObjectforKey("Dice Maths Damage to targets", "tooltip");
	        damageDict.setObjectforKey(NSNumber.numberWithInt((int)(DungeonEditor.ePropertyType.PropertyTypeText)), "type");
	        damageDict.setObjectforKey(NSNumber.numberWithInt(tag), "pindex");
	        damageDict.setObjectforKey(string.Empty, "sql");
	        selfDict.setObjectforKey(damageDict, NSNumber.numberWithInt(tag).stringValue());
	        ++tag;
        }
        
        {
	        NSMutableDictionary talentDict = new NSMutableDictionary();
	        talentDict.setObjectforKey("Talent ID", "name");
	        talentDict.setObjectforKey("Talent applied to targets", "tooltip");
	        talentDict.setObjectforKey(NSNumber.numberWithInt((int)(DungeonEditor.ePropertyType.PropertyTypeInteger)), "type");
	        talentDict.setObjectforKey(NSNumber.numberWithInt(tag), "pindex");
	        talentDict.setObjectforKey(string.Empty, "sql");
	        selfDict.setObjectforKey(talentDict, NSNumber.numberWithInt(tag).stringValue());
	        ++tag;
        }
        
        {
	        NSMutableDictionary talentnoturnsDict = new NSMutableDictionary();
	        talentnoturnsDict.setObjectforKey("Talent No Turns", "name");
	        talentnoturnsDict.setObjectforKey("Number of turns talent is applied for.", "tooltip");
	        talentnoturnsDict.setObjectforKey(NSNumber.numberWithInt((int)(DungeonEditor.ePropertyType.PropertyTypeInteger)), "type");
	        talentnoturnsDict.setObjectforKey(NSNumber.numberWithInt(tag), "pindex");
	        talentnoturnsDict.setObjectforKey(string.Empty, "sql");
	        selfDict.setObjectforKey(talentnoturnsDict, NSNumber.numberWithInt(tag).stringValue());
	        ++tag;
        }
        
        {
	        NSMutableDictionary abilityfailchanceDict = new NSMutableDictionary();
	        abilityfailchanceDict.setObjectforKey("Ability Fail Chance", "name");
	        abilityfailchanceDict.setObjectforKey("Chance for ability fail. This or higher on 1D6 passes", "tooltip");
	        abilityfailchanceDict.setObjectforKey(NSNumber.numberWithInt((int)(DungeonEditor.ePropertyType.PropertyTypeInteger)), "type");
	        abilityfailchanceDict.setObjectforKey(NSNumber.numberWithInt(tag), "pindex");
	        abilityfailchanceDict.setObjectforKey(string.Empty, "sql");
	        selfDict.setObjectforKey(abilityfailchanceDict, NSNumber.numberWithInt(tag).stringValue());
	        ++tag;
        }
        
        {
	        NSMutableDictionary targetfailchanceDict = new NSMutableDictionary();
	        targetfailchanceDict.setObjectforKey("Target Fail Chance", "name");
	        targetfailchanceDict.setObjectforKey("Chance to fail on target. This or higher on 1D6 passes", "tooltip");
	        targetfailchanceDict.setObjectforKey(NSNumber.numberWithInt((int)(DungeonEditor.ePropertyType.PropertyTypeInteger)), "type");
	        targetfailchanceDict.setObjectforKey(NSNumber.numberWithInt(tag), "pindex");
	        targetfailchanceDict.setObjectforKey(string.Empty, "sql");
	        selfDict.setObjectforKey(targetfailchanceDict, NSNumber.numberWithInt(tag).stringValue());
	        ++tag;
        }
        
        {
	        // Yes/no settings are entered as integers 0 or 1 and later read through boolValue.
	        NSMutableDictionary hitsfriendliesDict = new NSMutableDictionary();
	        hitsfriendliesDict.setObjectforKey("Hits Friendlies?", "name");
	        hitsfriendliesDict.setObjectforKey("0 = No, 1 = Yes", "tooltip");
	        hitsfriendliesDict.setObjectforKey(NSNumber.numberWithInt((int)(DungeonEditor.ePropertyType.PropertyTypeInteger)), "type");
	        hitsfriendliesDict.setObjectforKey(NSNumber.numberWithInt(tag), "pindex");
	        hitsfriendliesDict.setObjectforKey(string.Empty, "sql");
	        selfDict.setObjectforKey(hitsfriendliesDict, NSNumber.numberWithInt(tag).stringValue());
	        ++tag;
        }
        
        {
	        NSMutableDictionary animationDict = new NSMutableDictionary();
	        animationDict.setObjectforKey("Animation", "name");
	        animationDict.setObjectforKey("Animation to play", "tooltip");
	        animationDict.setObjectforKey(NSNumber.numberWithInt((int)(DungeonEditor.ePropertyType.PropertyTypeText)), "type");
	        animationDict.setObjectforKey(NSNumber.numberWithInt(tag), "pindex");
	        animationDict.setObjectforKey(string.Empty, "sql");
	        selfDict.setObjectforKey(animationDict, NSNumber.numberWithInt(tag).stringValue());
	        ++tag;
        }
        
        {
	        NSMutableDictionary countsasattackDict = new NSMutableDictionary();
	        countsasattackDict.setObjectforKey("Counts as Attack", "name");
	        countsasattackDict.setObjectforKey("does this count as an attack", "tooltip");
	        countsasattackDict.setObjectforKey(NSNumber.numberWithInt((int)(DungeonEditor.ePropertyType.PropertyTypeInteger)), "type");
	        countsasattackDict.setObjectforKey(NSNumber.numberWithInt(tag), "pindex");
	        countsasattackDict.setObjectforKey(string.Empty, "sql");
	        selfDict.setObjectforKey(countsasattackDict, NSNumber.numberWithInt(tag).stringValue());
	        ++tag;
        }
        
        {
	        NSMutableDictionary hitsenemiesDict = new NSMutableDictionary();
	        hitsenemiesDict.setObjectforKey("Hits Enemies?", "name");
	        hitsenemiesDict.setObjectforKey("0 = No, 1 = Yes", "tooltip");
	        hitsenemiesDict.setObjectforKey(NSNumber.numberWithInt((int)(DungeonEditor.ePropertyType.PropertyTypeInteger)), "type");
	        hitsenemiesDict.setObjectforKey(NSNumber.numberWithInt(tag), "pindex");
	        hitsenemiesDict.setObjectforKey(string.Empty, "sql");
	        selfDict.setObjectforKey(hitsenemiesDict, NSNumber.numberWithInt(tag).stringValue());
	        ++tag;
        }
        
        {
	        NSMutableDictionary hitscasterDict = new NSMutableDictionary();
	        hitscasterDict.setObjectforKey("Hits Caster?", "name");
	        hitscasterDict.setObjectforKey("0 = No, 1 = Yes", "tooltip");
	        hitscasterDict.setObjectforKey(NSNumber.numberWithInt((int)(DungeonEditor.ePropertyType.PropertyTypeInteger)), "type");
	        hitscasterDict.setObjectforKey(NSNumber.numberWithInt(tag), "pindex");
	        hitscasterDict.setObjectforKey(string.Empty, "sql");
	        selfDict.setObjectforKey(hitscasterDict, NSNumber.numberWithInt(tag).stringValue());
	        ++tag;
        }
        
        {
	        // These last two slots, indices 12 and 13, correspond to p13 (once_per_turn) and p14
	        // (useable_without_enemies) in the converter.
	        NSMutableDictionary oncepertrunDict = new NSMutableDictionary();
	        oncepertrunDict.setObjectforKey("Once Per turn", "name");
	        oncepertrunDict.setObjectforKey("Can only be used once per turn", "tooltip");
	        oncepertrunDict.setObjectforKey(NSNumber.numberWithInt((int)(DungeonEditor.ePropertyType.PropertyTypeInteger)), "type");
	        oncepertrunDict.setObjectforKey(NSNumber.numberWithInt(tag), "pindex");
	        oncepertrunDict.setObjectforKey(string.Empty, "sql");
	        selfDict.setObjectforKey(oncepertrunDict, NSNumber.numberWithInt(tag).stringValue());
	        ++tag;
        }
        {
	        NSMutableDictionary useablewithoutenemiesDict = new NSMutableDictionary();
	        useablewithoutenemiesDict.setObjectforKey("Useable without adjacent enemies?", "name");
	        useablewithoutenemiesDict.setObjectforKey("0 = No, 1 = Yes", "tooltip");
	        useablewithoutenemiesDict.setObjectforKey(NSNumber.numberWithInt((int)(DungeonEditor.ePropertyType.PropertyTypeInteger)), "type");
	        useablewithoutenemiesDict.setObjectforKey(NSNumber.numberWithInt(tag), "pindex");
	        useablewithoutenemiesDict.setObjectforKey(string.Empty, "sql");
	        selfDict.setObjectforKey(useablewithoutenemiesDict, NSNumber.numberWithInt(tag).stringValue());
	        ++tag;
        }

        // All fourteen descriptors go under "required".
        levelDict.setObjectforKey(selfDict, "required");
        
        NSMutableDictionary optionalDict = new NSMutableDictionary();
        levelDict.setObjectforKey(optionalDict, "optional");
        
        return levelDict;
    }

    /// <summary>
    /// Copies id and the column named by typeIdentifier, when present, then reads p1..p14 in a
    /// fixed order into named keys. A missing column leaves its key absent, except the last one,
    /// which gets a default.
    /// </summary>
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        NSMutableDictionary converted = new NSMutableDictionary();
        object id = sql.objectForKey("id");
        if (id != null)
        {
            converted.setObjectforKey(id, "id");
        }
        object type = sql.objectForKey(typeIdentifier);
        if (type != null)
        {
            converted.setObjectforKey(type, "type");
        }
        
        // p0 is skipped. Each block below reads "p" plus the current index, for example "p1" for
        // targeteffect, and then increments the index.
        int pindex = 1; //ignore the type
        {
            NSObject o =  (NSObject)(sql.objectForKey( NSString.stringWithFormat("p%i", pindex)));
            if (o != null)             {
                // The two effect keys are copied but not read by this class's constructor. The
                // same dictionary is also passed to the base constructor.
                converted.setObjectforKey(o, "targeteffect");
            }            ++pindex;            
        }
        {
            NSObject o =  (NSObject)(sql.objectForKey( NSString.stringWithFormat("p%i", pindex)));
            if (o != null)             {
                converted.setObjectforKey(o, "selectedtargeteffect");
            }            ++pindex;            
        }
        {
            NSObject o =  (NSObject)(sql.objectForKey( NSString.stringWithFormat("p%i", pindex)));
            if (o != null)             {
                converted.setObjectforKey(o, "damage");
            }            ++pindex;            
        }
        {
            NSObject o =  (NSObject)(sql.objectForKey( NSString.stringWithFormat("p%i", pindex)));
            if (o != null)             {
                converted.setObjectforKey(o, "talentid");
            }            ++pindex;            
        }
        {
            NSObject o =  (NSObject)(sql.objectForKey( NSString.stringWithFormat("p%i", pindex)));
            if (o != null)             {
                converted.setObjectforKey(o, "talentnoturns");
            }            ++pindex;            
        }
        {
            NSObject o =  (NSObject)(sql.objectForKey( NSString.stringWithFormat("p%i", pindex)));
            if (o != null)             {
                converted.setObjectforKey(o, "abilityfailchance");
            }            ++pindex;            
        }
        {
            NSObject o =  (NSObject)(sql.objectForKey( NSString.stringWithFormat("p%i", pindex)));
            if (o != null)             {
                converted.setObjectforKey(o, "targetfailchance");
            }            ++pindex;            
        }
        {
            NSObject o =  (NSObject)(sql.objectForKey( NSString.stringWithFormat("p%i", pindex)));
            if (o != null)             {
                converted.setObjectforKey(o, "hitsfriendlies");
            }            ++pindex;            
        }
        {
            NSObject o =  (NSObject)(sql.objectForKey( NSString.stringWithFormat("p%i", pindex)));
            if (o != null)             {
                converted.setObjectforKey(o, "animation");
            }            ++pindex;            
        }
        {
            NSObject o =  (NSObject)(sql.objectForKey( NSString.stringWithFormat("p%i", pindex)));
            if (o != null)             {
                converted.setObjectforKey(o, "is_attack");
            }            ++pindex;            
        }
        {
            NSObject o =  (NSObject)(sql.objectForKey( NSString.stringWithFormat("p%i", pindex)));
            if (o != null)             {
                converted.setObjectforKey(o, "hitenemies");
            }            ++pindex;            
        }
        {
            NSObject o =  (NSObject)(sql.objectForKey( NSString.stringWithFormat("p%i", pindex)));
            if (o != null)             {
                converted.setObjectforKey(o, "hitcaster");
            }            ++pindex;            
        }
        {
            NSObject o =  (NSObject)(sql.objectForKey( NSString.stringWithFormat("p%i", pindex)));
            if (o != null)             {
                converted.setObjectforKey(o, "once_per_turn");
            }            ++pindex;            
        }
        {
            NSObject o =  (NSObject)(sql.objectForKey( NSString.stringWithFormat("p%i", pindex)));

            // Treats both a missing column and an empty string as 0. For example, a row with p14 =
            // "" yields useable_without_enemies = 0, so the skill then needs an adjacent enemy
            // before it can be triggered.
            if (o == null || (o.GetObject() is string &&  o.GetObject().Equals(string.Empty))  )
            {
                o = NSNumber.numberWithFloat(0.0f); //old ones don't have this field?
            }

            converted.setObjectforKey(o, "useable_without_enemies");
            ++pindex;            
        }
        return converted;
    }

    /// <summary>
    /// Factory handed to the registrar, which builds an instance from a converted game dictionary.
    /// </summary>
    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitSkillSelfAoE(dict);;
    }

    public static string getNameStatic()
    {
        return "self_aoe";
    }

    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }

    /// <summary>
    /// Matches its own name first, then defers to the base so that names the base answers to also
    /// match.
    /// </summary>
    public override bool respondsToIUnitTalent(string typeName)
    {
        if (typeName.Equals(getNameStatic()))
        {
            return true;
        }
        return base.respondsToIUnitTalent(typeName);;

    }


    public override void Dispose()
    {
        base.Dispose();
    }
    
    public override bool onTap(Vector4 worldPos)
    {       
        return base.onTap(worldPos);
    }

    
    public override void calculateOptions()
    {
        base.calculateOptions();
    }
    
    public override void startDisplayingOptions()
    {
        base.startDisplayingOptions();
    }
    
    public override void stopDisplayingOptions()
    {
        base.stopDisplayingOptions();
    }

    /// <summary>
    /// Each animation event delivered here runs a full performAttack after the base handling. This
    /// is the attack path whenever an animation name is set.
    /// </summary>
    public override void onAnimationEvent(AnimationEvent eventVar)
    {
        base.onAnimationEvent(eventVar);
        performAttack();
    }

    

    /// <summary>
    /// Checks in order: the owner can pay the talent's mana cost, and the base allows it. An
    /// adjacent enemy is required unless useable_without_enemies is set. If the skill counts as an
    /// attack, at least one attack must remain. If once_per_turn is set, the skill must not have
    /// been used yet. For example, with is_attack set and 0 attacks left, this returns false.
    /// </summary>
    public override bool canBeTriggered()
    {
        if (!GlobalMembersDungeonHelper.unitHasPower(getOwner(), GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID())))
        {
            return false;
        }
        return (base.canBeTriggered() &&
            (m_useableWithoutAdjacentEnemies || getOwner().hasAdjacentEnemies()) &&
            ( ((m_countsAsAttack==false) || (getOwner().getAttacksRemaining() > 0)) && ((m_oncePerTurn==false) || (m_hasBeenUsedThisTurn==false))
             ));
    }

    /// <summary>
    /// Only pushes the skill onto its owner. The matching popState happens at the end of
    /// performAttack.
    /// </summary>
    public override void performMechanic()
    {
        getOwner().pushState(this);
    }
    
    

    
    /// <summary>
    /// A null or empty animation name makes the attack happen immediately. Otherwise the attack
    /// waits for onAnimationEvent.
    /// </summary>
    public override void onPush()
    {
        base.onPush();
        if ((m_animation != null)  && (m_animation.Length > 0))
        {
            getOwner().requestAnimation(m_animation, false, 1.0f);
        }
        else
        {
            performAttack();
        }

    }


    /// <summary>
    /// This is the only place the used flag is cleared, so once_per_turn allows one use between
    /// power phases.
    /// </summary>
    public override void onDungeonStateChangedTo(string stateName)
    {
        base.onDungeonStateChangedTo( stateName);
        // if power phase - reset flag
        if (stateName == DungeonStatePowerPhase.getNameStatic())
        {
            m_hasBeenUsedThisTurn = false;
        }        
    }

    /// <summary>
    /// Accepts any unit; the units actually hit are chosen by the flags in performAttack.
    /// </summary>
    protected override bool isValidTarget(Unit target)
    {
        return true;                
    }
    

    /// <summary>
    /// Resolves the whole skill in one call and is reached from onPush or onAnimationEvent. It ends
    /// by popping the skill off its owner, so the rest of the method must finish for the state to
    /// leave.
    /// </summary>
    void performAttack()
    {
        //setVariablesToZero because we've maid a direct call to make the attack, not through the interface
        if ((m_countsAsAttack) && (getOwner().getAttacksRemaining() != 0))
        {
            getOwner().setAttacksRemaining(getOwner().getAttacksRemaining()-1);
            getOwner().setStepsRemaining(0);
        }

        // A single d6 roll decides the whole ability. On failure, one LOC_FAILED miss is
        // registered against the owner and no one is hit, but power is still spent and the turn
        // flag is still set below.
        int abilityFailRoll = Dungeon.it().rollD6();

        // A roll below the fail chance fails. With a chance of 3, rolls of 1 or 2 fail and 3 to 6
        // pass; a chance of 0 or 1 never fails.
        if (abilityFailRoll < m_abilityFailChance)
        {
            CombatResult result = CombatManager.it().registerMagicMiss(this, getOwner().getGetHitTalent(), Localisation.GetLocalisedString("LOC_FAILED"), UIColor.whiteColor);
            CombatManager.it().applyAttack(ref result);
        }
        else
        {
            // Gathers adjacent friends, then adjacent enemies, then the caster, according to the
            // three hit flags. With all flags false, the list stays empty and only the bookkeeping
            // below runs.
            UnitList units = new UnitList();

            if (m_hitsFriendlyUnits)
            {
                getOwner().getListOfAdjacentFriends(units);
            }
            if (m_hitsEnemyUnits)
            {
                getOwner().getListOfAdjacentEnemies(units);
            }
            if (m_hitsCaster)
            {
                units.Add(getOwner());
            }

            // caster position
            Vector4 ownerPos = getOwner().getPosition();

            // attack loop
            int pos = 0;
            foreach(Unit target in units)
            {
                CombatResult combatResult = null;
                
                
                // Each target rolls its own d6 against the target fail chance. Below it, the
                // target resists and gets a LOC_RESIST miss instead of damage and the talent.
                int targetFailRoll = Dungeon.it().rollD6();
                
                if (targetFailRoll < m_targetFailChance)
                {
                     combatResult = CombatManager.it().registerMagicMiss(this, target.getGetHitTalent(), Localisation.GetLocalisedString("LOC_RESIST"), UIColor.whiteColor);
                }
                else
                {
                    // The dice string is evaluated for the owner once per target, so each target
                    // can take a different amount.
                    int damage = DiceMaths.it().getResultFromStringForUnit( getOwner() , m_damage, DiceRollMode.eDiceRollResult);

                    // Damage of zero or less registers no combat result, yet the talent below is
                    // still applied.
                    if (damage > 0) 
                    {
                        combatResult = CombatManager.it().registerMagicAttack(this, target.getGetHitTalent(), damage);
                    }
                    
                    // A talent id above 0 is added to the target temporarily for
                    // m_noTurnsForTalent turns, tied to "powerphase".
                    if (m_talentToApply > 0)
                    {
                        GlobalMembersDungeonHelper.createAndAddTalentToUnitTemporary(target,  m_talentToApply, "powerphase", m_noTurnsForTalent);
                    }
                }                
                // combatResult stays null when damage was zero or less and the target did not
                // resist, so nothing is applied.
                if (combatResult != null)
                {
                    CombatManager.it().applyAttack(ref combatResult);
                }
                ++pos;
            }
        }
        
        // Power is spent only if the owner has a power store talent, using the same cost that
        // canBeTriggered checked.
        UnitTalentPowerStore powerStore = (UnitTalentPowerStore)(getOwner().getTalent(UnitTalentPowerStore.getNameStatic()));
        if (powerStore != null)
        {
            powerStore.spendPower(GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID()));
        }
        
        
        // popState comes last, after the mechanic is reported and the skill is marked used for
        // this turn.
        onMechanicPerformed();
        m_hasBeenUsedThisTurn = true;
        getOwner().popState(this);

    }


    string m_animation;
    string m_damage;    
    int m_talentToApply;
    int m_noTurnsForTalent;
    /// <summary>
    /// Threshold on a d6 roll for the whole ability; lower rolls fail.
    /// </summary>
    int m_abilityFailChance;
    /// <summary>
    /// Threshold on a d6 roll made per target; lower rolls resist.
    /// </summary>
    int m_targetFailChance;
    bool m_hitsFriendlyUnits;
    bool m_countsAsAttack;
    bool m_useableWithoutAdjacentEnemies;
    bool m_hitsEnemyUnits;
    bool m_hitsCaster;
    bool m_oncePerTurn;
    /// <summary>
    /// Set at the end of performAttack and cleared when the dungeon enters the power phase. It only
    /// matters when m_oncePerTurn is set.
    /// </summary>
    bool m_hasBeenUsedThisTurn;
}
