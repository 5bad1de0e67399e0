/*
 * Gives a unit a chance to avoid an incoming hit by rolling a die plus a modifier against a
 * configured target, with an optional cap on successes per turn. The editor export and the SQL
 * converter share one column layout, the converter fills defaults for empty columns, and the
 * constructor reads the resulting keys into fields. addToUnit fixes the per-turn cap once and
 * registers the talent as a status effect. rollForMechanic stores the roll that hasDodged and
 * performMechanic read afterwards, so a roll must come before them. Leaving the enemy turn resets
 * the use count, the roll modifier and the attacker.
 */
using System;
using System.Collections.Generic;

public class UnitTalentDodge : IUnitTalent
{
    /// <summary>
    /// Reads the dictionary built by convertSQLDictionaryToGameDictionary; any nonzero hit flag
    /// counts as true, and an empty sound or trigger-effect name is stored as null so
    /// performMechanic skips it.
    /// </summary>
    public UnitTalentDodge(NSMutableDictionary dict) : base(dict)
    {
    	m_dodgeRollRequired = dict.objectForKey("dodgeroll").intValue();
    	// The real cap is evaluated in addToUnit, because its dice expression is resolved against
    	// the owning unit.
    	m_perTurnLimit = 0;
    	m_damageDodged = dict.objectForKey("damagedodged").intValue();
    	m_rollModifier = 0;
    	m_hitByMelee = (dict.objectForKey("hitbymelee").intValue() == 0) ? false : true;
    	m_hitByRanged = (dict.objectForKey("hitbyranged").intValue() == 0) ? false : true;
        m_hitBySlayerSlaying = (dict.objectForKey("hitbyslayer").intValue() == 0) ? false : true;
    	m_timesUsedThisTurn = 0;
    	m_roll = 6; // automatic pass before first use
        m_soundEffectName = (string)dict.objectForKey("sound_effect");
        m_attacker = null;
        m_effectOnTrigger = null;
        
        setStatusEffectType((eStatusEffectType)dict.objectForKey("statustype").intValue());
        
        string temp = (string)dict.objectForKey("effect_on_trigger");
        if(!string.IsNullOrEmpty(temp))
            m_effectOnTrigger = temp;
        
        if (string.IsNullOrEmpty(m_soundEffectName)) m_soundEffectName = null;
    }
    
    protected string m_soundEffectName;
    protected string m_effectOnTrigger;
    
    /// <summary>
    /// Registers the with the IUnitTalentManager
    /// </summary>
    /// <returns>The registrar.</returns>
    static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);
    
    /// <summary>
    /// Lists editor parameters in column order. The converter reads pindex n from SQL column
    /// p(n+1), so the dodge roll (pindex 0) comes from p1 and the trigger effect (pindex 9) from
    /// p10. Inserting or reordering an entry shifts every later column.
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
        dict.setObjectforKey(required, "required");
        
        NSMutableDictionary optional = new NSMutableDictionary();
        NSMutableDictionary donotuse = new NSMutableDictionary();
        donotuse.setObjectforKey("_unused_", "name");
        donotuse.setObjectforKey("Roll below this for the item to fail", "tooltip");
        donotuse.setObjectforKey(NSNumber.numberWithInt(0), "type");
        donotuse.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
        donotuse.setObjectforKey(string.Empty, "sql");
        optional.setObjectforKey(donotuse, NSNumber.numberWithInt(index).stringValue());
        index++;
        
        NSMutableDictionary perTurnLimit = new NSMutableDictionary();
        perTurnLimit.setObjectforKey("Per turn limit", "name");
        perTurnLimit.setObjectforKey("How many times this can trigger per turn", "tooltip");
        perTurnLimit.setObjectforKey(NSNumber.numberWithInt(2), "type");
        perTurnLimit.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
        perTurnLimit.setObjectforKey(string.Empty, "sql");
        optional.setObjectforKey(perTurnLimit, NSNumber.numberWithInt(index).stringValue());
        index++;
        
        NSMutableDictionary damageDodged = new NSMutableDictionary();
        damageDodged.setObjectforKey("Damage dodged", "name");
        damageDodged.setObjectforKey("How much damage is dodged (blank for all)", "tooltip");
        damageDodged.setObjectforKey(NSNumber.numberWithInt(0), "type");
        damageDodged.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
        damageDodged.setObjectforKey(string.Empty, "sql");
        optional.setObjectforKey(damageDodged, NSNumber.numberWithInt(index).stringValue());
        index++;
        
        NSMutableDictionary hitByRanged = new NSMutableDictionary();
        hitByRanged.setObjectforKey("Hit by ranged", "name");
        hitByRanged.setObjectforKey("", "tooltip");
        hitByRanged.setObjectforKey(NSNumber.numberWithInt(0), "type");
        hitByRanged.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
        hitByRanged.setObjectforKey("", "sql");
        optional.setObjectforKey(hitByRanged,NSNumber.numberWithInt(index).stringValue());
        index++;
        
        NSMutableDictionary hitByMelee = new NSMutableDictionary();
        hitByMelee.setObjectforKey("Hit by melee", "name");
        hitByMelee.setObjectforKey("", "tooltip");
        hitByMelee.setObjectforKey(NSNumber.numberWithInt(0), "type");
        hitByMelee.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
        hitByMelee.setObjectforKey("", "sql");
        optional.setObjectforKey(hitByMelee,NSNumber.numberWithInt(index).stringValue());
        index++;
        
        NSMutableDictionary statusType = new NSMutableDictionary();
        statusType.setObjectforKey("Status type", "name");
        statusType.setObjectforKey("None, pos, neg, magic", "tooltip");
        statusType.setObjectforKey(NSNumber.numberWithInt(0), "type");
        statusType.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
        statusType.setObjectforKey("", "sql");
        optional.setObjectforKey(statusType,NSNumber.numberWithInt(index).stringValue());
        index++;
        
        NSMutableDictionary soundeffect = new NSMutableDictionary();
        soundeffect.setObjectforKey("Sound Effect", "name");
        soundeffect.setObjectforKey("sound effect to play", "tooltip");
        soundeffect.setObjectforKey(NSNumber.numberWithInt(2), "type");
        soundeffect.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
        soundeffect.setObjectforKey("", "sql");
        optional.setObjectforKey(soundeffect,NSNumber.numberWithInt(index).stringValue());
        index++;

        NSMutableDictionary hitbyslayer = new NSMutableDictionary();
        hitbyslayer.setObjectforKey("Hit by slayer", "name");
        hitbyslayer.setObjectforKey("", "tooltip");
        hitbyslayer.setObjectforKey(NSNumber.numberWithInt(0), "type");
        hitbyslayer.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
        hitbyslayer.setObjectforKey("", "sql");
        optional.setObjectforKey(hitbyslayer,NSNumber.numberWithInt(index).stringValue());
        index++;

        NSMutableDictionary effectontrigger = new NSMutableDictionary();
        effectontrigger.setObjectforKey("Effect on triggered", "name");
        effectontrigger.setObjectforKey("effect to play when dodged", "tooltip");
        effectontrigger.setObjectforKey(NSNumber.numberWithInt(2), "type");
        effectontrigger.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
        effectontrigger.setObjectforKey("", "sql");
        optional.setObjectforKey(effectontrigger,NSNumber.numberWithInt(index).stringValue());
        index++;
        
        dict.setObjectforKey(optional, "optional");
        
        return dict;
    }
    
    /// <summary>
    /// Maps the positional columns p1 to p10 onto named keys in the order of the editor export.
    /// Except for the dodge roll, a missing or empty-string column gets a default: numeric 0 for
    /// number and flag keys, the string "0" for the per-turn limit, and an empty string for the
    /// sound and trigger effect.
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
        
        // No default here: without p1 the dictionary has no dodgeroll key, although the
        // constructor reads that key.
        NSObject dodgeRoll = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(dodgeRoll != null)
            dict.setObjectforKey(dodgeRoll, "dodgeroll");
        index++;
        
        
        NSObject donotuse = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(donotuse == null || (typeof(string).IsInstanceOfType(donotuse.GetObject()) && donotuse.GetObject().Equals(string.Empty)))
            donotuse = (NSObject)NSNumber.numberWithFloat(0.0f);
        dict.setObjectforKey(donotuse, "_unused_");
        index++;
        
        // The default stays text because addToUnit casts this entry to string and evaluates it
        // with DiceMaths; rollForMechanic treats a resulting limit of 0 as no cap.
        NSObject perTurnLimit = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(perTurnLimit == null || (typeof(string).IsInstanceOfType(perTurnLimit.GetObject()) && perTurnLimit.GetObject().Equals(string.Empty)))
            perTurnLimit = new NSObject("0");
        dict.setObjectforKey(perTurnLimit, "perturnlimit");
        index++;
        
        NSObject damageDodged = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(damageDodged == null || (typeof(string).IsInstanceOfType(damageDodged.GetObject()) && damageDodged.GetObject().Equals(string.Empty)))
            damageDodged = (NSObject)NSNumber.numberWithFloat(0.0f);
        dict.setObjectforKey(damageDodged, "damagedodged");
        index++;
        
        NSObject hitbyranged = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(hitbyranged == null || (typeof(string).IsInstanceOfType(hitbyranged.GetObject()) && hitbyranged.GetObject().Equals(string.Empty)))
            hitbyranged = (NSObject)NSNumber.numberWithFloat(0.0f);
        dict.setObjectforKey(hitbyranged, "hitbyranged");
        index++;
        
        NSObject hitbymelee = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(hitbymelee == null || (typeof(string).IsInstanceOfType(hitbymelee.GetObject()) && hitbymelee.GetObject().Equals(string.Empty)))
            hitbymelee = (NSObject)NSNumber.numberWithFloat(0.0f);
        dict.setObjectforKey(hitbymelee, "hitbymelee");
        index++;
        
        NSObject statusType = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(statusType == null || (typeof(string).IsInstanceOfType(statusType.GetObject()) && statusType.GetObject().Equals(string.Empty)))
            statusType = (NSObject)NSNumber.numberWithFloat(0.0f);
        dict.setObjectforKey(statusType, "statustype");
        index++;
        
        NSObject sound_effect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(sound_effect == null || (typeof(string).IsInstanceOfType(sound_effect.GetObject()) && sound_effect.GetObject().Equals(string.Empty)))
            sound_effect = new NSObject(string.Empty);
        dict.setObjectforKey(sound_effect, "sound_effect");
        index++;

        NSObject hitbyslayer = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(hitbyslayer == null || (typeof(string).IsInstanceOfType(hitbyslayer.GetObject()) && hitbyslayer.GetObject().Equals(string.Empty)))
            hitbyslayer = (NSObject)NSNumber.numberWithFloat(0.0f);
        dict.setObjectforKey(hitbyslayer, "hitbyslayer");
        index++;

        NSObject effect_on_trigger = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
        if(effect_on_trigger == null || (typeof(string).IsInstanceOfType(effect_on_trigger.GetObject()) && effect_on_trigger.GetObject().Equals(string.Empty)))
            effect_on_trigger = new NSObject(string.Empty);
        dict.setObjectforKey(effect_on_trigger, "effect_on_trigger");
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
        return new UnitTalentDodge(dict);
    }

    /// <summary>
    /// Gets the name for this talent type
    /// </summary>
    /// <returns>The name static.</returns>
    public static string getNameStatic()
    {
        return "dodge";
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
    /// Returns true if this talent of UnitTalentDodge will respond to call a method is basic type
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

    
    public override void Dispose()
    { 
    	base.Dispose();
    }
    
    /// <summary>
    /// True when the last stored roll met the target. Before any roll m_roll is 6, so this holds
    /// for any required value up to 6.
    /// </summary>
    public bool hasDodged()
    {
    	return m_roll >= m_dodgeRollRequired;
    }
    
    public bool getHitByRanged()
    {
    	return m_hitByRanged;
    }
    
    public bool getHitByMelee()
    {
    	return m_hitByMelee;
    }

    public bool getHitBySlayerSlaying()
    {
        return m_hitBySlayerSlaying;
    }
    
    public int getDamageDodged()
    {
    	return m_damageDodged;
    }
    
    public int getRollModifer()
    {
    	return m_rollModifier;
    }
    
    /// <summary>
    /// Added to every later roll until the enemy turn ends and onDungeonStateChangedFrom sets it
    /// back to 0.
    /// </summary>
    public void setRollModifer(int modifier)
    {
    	m_rollModifier = modifier;
    }

    public Unit getAttacker()
    {
    	return m_attacker;
    }
    
    /// <summary>
    /// Kept for subclasses such as UnitTalentDodgeCounter and cleared when the enemy turn ends.
    /// </summary>
    public void setAttacker(Unit attacker)
    {
    	m_attacker = attacker;
    }
    
    /// <summary>
    /// Ignores the combat result and calls the virtual rollForMechanic, so a subclass's extra
    /// gating applies on this path too.
    /// </summary>
    public virtual bool rollToDodgeAttack(CombatResult result)
    {
        return rollForMechanic();
    }
    
    public override void addToUnit(Unit owner)
    {
    	base.addToUnit(owner);
    	
    	// need to evaluate the per turn limit just once to avoid bugs when the condition result is random;
    	string perTurnStr = (string)getDictionary().objectForKey("perturnlimit");
    	m_perTurnLimit = DiceMaths.it().getResultFromStringForUnit(owner,perTurnStr,DiceRollMode.eDiceRollResult);
    	// Paired with the removeStatusEffect call in removeFromUnit.
    	owner.addStatusEffect(this);
    }
 	
 	public override void removeFromUnit()
 	{
         // Removes the status effect before the base removal runs, so getOwner() is read first.
         getOwner().removeStatusEffect(this);
         base.removeFromUnit();
 	}
    
    public override void onDungeonStateChangedFrom(string stateName)
    {
		// The reset runs only when the enemy turn ends, so the success count, modifier and
		// attacker carry across all attacks of one enemy turn.
		if(stateName == (DungeonStateEnemyTurn.getNameStatic()))
		{
			m_timesUsedThisTurn = 0;
            m_rollModifier = 0; // resume original state if changed
            m_attacker = null;
		}
    }
    
    public override bool rollForMechanic()
    {
    	// An owner holding the talent with ID 663 makes every roll fail, whatever the limit or the
    	// die.
    	if(getOwner().getTalentWithID(663) != null) 
            return false;
    	
    	// A limit of 0 means no cap; with a limit of 2 and two successes already this turn,
    	// further calls fail without rolling. Early returns leave m_roll from the previous call,
    	// which hasDodged and performMechanic still read.
    	if(m_perTurnLimit != 0 && m_timesUsedThisTurn >= m_perTurnLimit)
    	{
    		return false;
    	}

        // Example: required 5, die 4 and modifier +1 give 5, a success; only successes count
        // toward the per-turn limit.
        m_roll = Dungeon.it().rollD6() + m_rollModifier;
    	
    	if(m_roll >= m_dodgeRollRequired)
    	{
    		m_timesUsedThisTurn++;
    		return true;
    	}
	
    	return false;
    }

    /// <summary>
    /// The sound, trigger effect and floating text fire only when the stored roll passed, whatever
    /// the base mechanic does; the text shows the talent's display name at column 3 of the owner's
    /// transform.
    /// </summary>
    public override void performMechanic()
    {
        base.performMechanic();
        
        if(m_roll >= m_dodgeRollRequired)
        {
            if(m_soundEffectName != null)
            {
                AudioManager.it().playSFXAtPosition(m_soundEffectName, eAudioChannel.eAudioChannelCombat, getOwner().getPosition(),false);
            }
            
            if(m_effectOnTrigger != null)
            {
                EffectManager.it().triggerTemporaryEffect(m_effectOnTrigger, getOwner());
            }
            
            CombatTextManager.it().triggerCombatTextUp(getOwner().getTransform().GetColumn(3), 1.0f, UIColor.whiteColor, 1,getDisplayName());
        }
    }

    /// <summary>
    /// Sets how many damage this will dodge.
    /// </summary>
    /// <param name="damage">Damage.</param>
    protected void setDamageDodged(int damage)
    {
        m_damageDodged = damage;
    }
    
 	/// <summary>
 	/// Target that the die plus modifier must meet or exceed.
 	/// </summary>
 	int m_dodgeRollRequired;
	/// <summary>
	/// Successes allowed per turn, 0 for no cap; set in addToUnit.
	/// </summary>
	int m_perTurnLimit;
	int m_damageDodged;
    int m_rollModifier;
	bool m_hitByRanged;
	bool m_hitByMelee;
    bool m_hitBySlayerSlaying;
	
	/// <summary>
	/// Successes since the enemy turn last ended; it is checked against m_perTurnLimit.
	/// </summary>
	int m_timesUsedThisTurn;
	/// <summary>
	/// Last modified roll; it starts at 6 and is changed only when a roll actually happens.
	/// </summary>
	int m_roll;
    Unit m_attacker;
};
