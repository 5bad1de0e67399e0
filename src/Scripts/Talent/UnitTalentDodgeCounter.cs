/*
 * Extends dodge so that a dodge is followed by a bonus attack against the stored attacker. Its
 * roll adds checks on the owner's stance, attack skill and remaining attacks before the base roll.
 * After the base effects play, it aims the owner's attack skill at the attacker and pushes that
 * skill as a state. Its editor export and SQL converter use their own column layout without the
 * base class's spare slot, and they fill no defaults for empty columns.
 */
using System;
using System.Collections.Generic;

public class UnitTalentDodgeCounter : UnitTalentDodge
{
    public UnitTalentDodgeCounter(NSMutableDictionary dict) : base(dict)
    {
    	// Read with boolValue; when true, a dodge also needs at least one attack left.
    	m_requiresMeleeRemaining = dict.objectForKey("requires_melee").boolValue();
    }
    
    /// <summary>
    /// Registers the with the IUnitTalentManager
    /// </summary>
    /// <returns>The registrar.</returns>
    static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);
    
    /// <summary>
    /// Every parameter here is required, pindex 0 to 8, read by the converter from p1 to p9. With
    /// no placeholder slot the per-turn limit sits in p2 here but in p3 for UnitTalentDodge, so the
    /// two layouts can't be swapped.
    /// </summary>
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary dict = new NSMutableDictionary();
        dict.setObjectforKey(getNameStatic(), "name");
        int index = 0;
        
        NSMutableDictionary required = new NSMutableDictionary();
        NSMutableDictionary dodgeRoll = new NSMutableDictionary();
        dodgeRoll.setObjectforKey("Dodge roll", "name");
        dodgeRoll.setObjectforKey("Roll this on 1D6 to dodge", "tooltip");
        dodgeRoll.setObjectforKey(NSNumber.numberWithInt(0), "type");
        dodgeRoll.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
        dodgeRoll.setObjectforKey(string.Empty, "sql");
        required.setObjectforKey(dodgeRoll, NSNumber.numberWithInt(index).stringValue());
        index++;
        
        NSMutableDictionary perTurnLimit = new NSMutableDictionary();
        perTurnLimit.setObjectforKey("Per turn limit", "name");
        perTurnLimit.setObjectforKey("How many times this can trigger per turn", "tooltip");
        perTurnLimit.setObjectforKey(NSNumber.numberWithInt(2), "type");
        perTurnLimit.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
        perTurnLimit.setObjectforKey(string.Empty, "sql");
        required.setObjectforKey(perTurnLimit, NSNumber.numberWithInt(index).stringValue());
        index++;
        
        NSMutableDictionary damageDodged = new NSMutableDictionary();
        damageDodged.setObjectforKey("Damage dodged", "name");
        damageDodged.setObjectforKey("How much damage is dodged (blank for all)", "tooltip");
        damageDodged.setObjectforKey(NSNumber.numberWithInt(0), "type");
        damageDodged.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
        damageDodged.setObjectforKey(string.Empty, "sql");
        required.setObjectforKey(damageDodged, NSNumber.numberWithInt(index).stringValue());
        index++;
        
        NSMutableDictionary hitByRanged = new NSMutableDictionary();
        hitByRanged.setObjectforKey("Hit by ranged", "name");
        hitByRanged.setObjectforKey("", "tooltip");
        hitByRanged.setObjectforKey(NSNumber.numberWithInt(0), "type");
        hitByRanged.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
        hitByRanged.setObjectforKey("", "sql");
        required.setObjectforKey(hitByRanged,NSNumber.numberWithInt(index).stringValue());
        index++;
        
        NSMutableDictionary hitByMelee = new NSMutableDictionary();
        hitByMelee.setObjectforKey("Hit by melee", "name");
        hitByMelee.setObjectforKey("", "tooltip");
        hitByMelee.setObjectforKey(NSNumber.numberWithInt(0), "type");
        hitByMelee.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
        hitByMelee.setObjectforKey("", "sql");
        required.setObjectforKey(hitByMelee,NSNumber.numberWithInt(index).stringValue());
        index++;
        
        NSMutableDictionary statusType = new NSMutableDictionary();
        statusType.setObjectforKey("Status type", "name");
        statusType.setObjectforKey("None, pos, neg, magic", "tooltip");
        statusType.setObjectforKey(NSNumber.numberWithInt(0), "type");
        statusType.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
        statusType.setObjectforKey("", "sql");
        required.setObjectforKey(statusType,NSNumber.numberWithInt(index).stringValue());
        index++;
        
        NSMutableDictionary soundeffect = new NSMutableDictionary();
        soundeffect.setObjectforKey("Sound Effect", "name");
        soundeffect.setObjectforKey("sound effect to play", "tooltip");
        soundeffect.setObjectforKey(NSNumber.numberWithInt(2), "type");
        soundeffect.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
        soundeffect.setObjectforKey("", "sql");
        required.setObjectforKey(soundeffect,NSNumber.numberWithInt(index).stringValue());
        index++;

        NSMutableDictionary hitbyslayer = new NSMutableDictionary();
        hitbyslayer.setObjectforKey("Hit by slayer", "name");
        hitbyslayer.setObjectforKey("", "tooltip");
        hitbyslayer.setObjectforKey(NSNumber.numberWithInt(0), "type");
        hitbyslayer.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
        hitbyslayer.setObjectforKey("", "sql");
        required.setObjectforKey(hitbyslayer,NSNumber.numberWithInt(index).stringValue());
        index++;
        
        NSMutableDictionary requires_melee = new NSMutableDictionary();
        requires_melee.setObjectforKey("Requires Attack Remaining", "name");
        requires_melee.setObjectforKey("Does the talent require melee attack remaining to trigger", "tooltip");
        requires_melee.setObjectforKey(NSNumber.numberWithInt(0), "type");
        requires_melee.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
        requires_melee.setObjectforKey("", "sql");
        required.setObjectforKey(requires_melee,NSNumber.numberWithInt(index).stringValue());
        index++;
        
        dict.setObjectforKey(required, "required");
        
        NSMutableDictionary optional = new NSMutableDictionary();
        dict.setObjectforKey(optional, "optional");
        
        return dict;
    }
    
    /// <summary>
    /// Copies each column that is present under its key. Unlike UnitTalentDodge's converter, a
    /// missing column is left out rather than defaulted, and empty strings pass through unchanged.
    /// No effect_on_trigger key is written, so the base constructor gets null for it and keeps
    /// m_effectOnTrigger null.
    /// </summary>
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {  
        NSMutableDictionary dict = new NSMutableDictionary();
        
        object tempID = sql.objectForKey("id");
        if(tempID != null)
            dict.setObjectforKey(tempID, "id");
        
        object tempType = sql.objectForKey(typeIdentifier);
        if(tempType != null)
            dict.setObjectforKey(tempType, "type");
        
        int index = 1;
        
        NSObject dodgeRoll = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(dodgeRoll != null)
            dict.setObjectforKey(dodgeRoll, "dodgeroll");
        index++;
        
        NSObject perTurnLimit = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(perTurnLimit != null)
            dict.setObjectforKey(perTurnLimit, "perturnlimit");
        index++;
        
        NSObject damageDodged = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(damageDodged != null)
            dict.setObjectforKey(damageDodged, "damagedodged");
        index++;
        
        NSObject hitbyranged = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(hitbyranged != null)
            dict.setObjectforKey(hitbyranged, "hitbyranged");
        index++;
        
        NSObject hitbymelee = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(hitbymelee != null)
            dict.setObjectforKey(hitbymelee, "hitbymelee");
        index++;
        
        NSObject statusType = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(statusType != null)
            dict.setObjectforKey(statusType, "statustype");
        index++;

        NSObject sound_effect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(sound_effect != null)
            dict.setObjectforKey(sound_effect, "sound_effect");
        index++;

        NSObject hitbyslayer = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(hitbyslayer != null)
            dict.setObjectforKey(hitbyslayer, "hitbyslayer");
        index++;
        
        // The ninth column, p9, becomes requires_melee.
        NSObject requires_melee = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(requires_melee != null)
            dict.setObjectforKey(requires_melee, "requires_melee");
        index++;
        
        return dict;
    }
    
    /// <summary>
    /// Create function for type IUnitTalentCreationFunction
    /// </summary>
    /// <returns>A created game object of this talent</returns>
    /// <param name="dict">Dictionary containing construction params</param>
    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitTalentDodgeCounter(dict);
    }

    /// <summary>
    /// Gets the name for this talent type
    /// </summary>
    /// <returns>The name static.</returns>
    public static string getNameStatic()
    {
        return "dodge_counter";
    }
    
    /// <summary>
    /// Gets the name for this talent type (instance method)
    /// </summary>
    /// <returns>The name.</returns>
    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }
    
    
    /// <summary>
    /// Returns true if this talent of UnitTalentDodgeCounter will respond to call a method is basic type
    /// </summary>
    /// <returns><c>true</c> if this instance will respond to the specified strMechanic; otherwise, <c>false</c>.</returns>
    /// <param name="typeName">String mechanic.</param>
    public override bool respondsToIUnitTalent(string typeName) 
    {
        if (typeName.Equals(getNameStatic()))
        {
            return true;
        }
        else
        {
            return base.respondsToIUnitTalent(typeName);
        }
    }

    
    public override void Dispose() {base.Dispose();}
    
    /// <summary>
    /// These checks run before the base roll, so an owner that can't counter neither uses up a
    /// per-turn success nor rerolls m_roll.
    /// </summary>
    public override bool rollForMechanic()
    {
    	if(!getOwner().isStanding())
    		return false;
    	
    	IUnitSkillAttack atkSkill = getOwner().getAttackSkill();
    	
        if(atkSkill == null)
            return false;
        
        // With requires_melee set, an owner with no attacks left can't dodge at all; the counter
        // isn't the only thing skipped.
        if(m_requiresMeleeRemaining && getOwner().getAttacksRemaining() == 0)
        	return false;

    	return base.rollForMechanic();
    }

    /// <summary>
    /// Runs the base sound, effect and text first; the bonus attack itself doesn't check the stored
    /// roll, only that the owner is alive and has an attack skill.
    /// </summary>
    public override void performMechanic()
    {
    	base.performMechanic();
    	
    	if(!getOwner().isAlive())
    		return;
    	
        IUnitSkillAttack atkSkill = getOwner().getAttackSkill();
        
        if(atkSkill != null)
        {
            // The target is the unit last passed to setAttacker, which is null after the enemy
            // turn ends until set again.
            atkSkill.setTarget(getAttacker());
            // Flagged as a bonus attack before it is pushed as the owner's next state.
            atkSkill.setIsBonusAttack();
            getOwner().pushState(atkSkill);
        }
    }
    
    /// <summary>
    /// Fixed at construction from the requires_melee key.
    /// </summary>
    bool m_requiresMeleeRemaining;
};
