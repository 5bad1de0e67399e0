/// <summary>
/// Resolves a single-target melee attack for the unit that owns it. Its settings come from a
/// dictionary: dice-maths strings, and integer thresholds where 0 turns a feature off. The static
/// members register the skill under "attack_melee_st" and define its editor fields. Those fields
/// are mapped from database columns p1 to p20 into the keys the constructor reads. At run time,
/// onPush rolls the deathleap and bonus-attack chances and starts the animation, and each animation
/// event then runs the attack logic. initialiseCombatResult fills a CombatResult with hit,
/// critical, wounds and kill, and applyCombatResult spends one of the owner's attacks.
/// m_deathleapTarget is set in onPush, read when resolving and on animation events, and cleared on
/// pop and resume.
/// </summary>
public class UnitSkillAttackMeleeST : IUnitSkillAttack
{
	/// <summary>
	/// Dice-maths suffix applied on a natural 6, such as "+1D6" or "*2", combined with the already
	/// rolled base damage.
	/// </summary>
	string m_natural6HitBonusDamage;
	/// <summary>
	/// Hit threshold on the d6: 0 turns it off, -1 makes every attack hit, and any other value hits
	/// on that roll or higher.
	/// </summary>
	int m_guaranteedHitRoll;
	/// <summary>
	/// Miss threshold on the d6: 0 turns it off, otherwise the attack misses on that roll or lower,
	/// unless an earlier hit rule has already decided.
	/// </summary>
	int m_guaranteedMissRoll;
	/// <summary>
	/// N gives a 1-in-N chance per hit, rolled as rollDice(1, N) == 1, to strip the extra armour in
	/// m_chanceArmourIgnored; 0 turns it off.
	/// </summary>
	int m_chanceToIgnoreArmour;
	string m_chanceArmourIgnored;
	/// <summary>
	/// N gives a 1-in-N chance to subtract m_chanceToughnessIgnored from the target's toughness; 0
	/// turns it off.
	/// </summary>
	int m_chanceToIgnoreToughness;
	string m_chanceToughnessIgnored;
	/// <summary>
	/// Bonus damage applies when the target's total toughness, armour included, is at least this
	/// value; 0 turns it off.
	/// </summary>
	int m_highToughnessTrigger;
	string m_highToughnessBonusDamage;
	/// <summary>
	/// Dice-maths wounds added after toughness scaling, so toughness never reduces them.
	/// </summary>
	string m_directWounds;
	/// <summary>
	/// Unit this attack deathleapt onto, or null when no deathleap is in progress; while set, the
	/// hit gets no dodge roll.
	/// </summary>
	Unit m_deathleapTarget;
	/// <summary>
	/// Bonus attack triggers when a d6 roll is at least this value; 0 turns it off. For example, 5
	/// triggers on a 5 or 6.
	/// </summary>
	int m_bonusAttackChance;
	/// <summary>
	/// Deathleap triggers when a d6 roll is strictly greater than this value; 0 turns it off. For
	/// example, 4 triggers on a 5 or 6.
	/// </summary>
	int m_deathleapRoll;
	/// <summary>
	/// Passed by reference to performAttackLogic; while true, the next animation event only clears
	/// it instead of ending the attack.
	/// </summary>
	bool m_waitingForAdditionalAnimEvent;
	
	/// <summary>
	/// The integer keys are unboxed with intValue, so each must be present in dict.
	/// convertSQLDictionaryToGameDictionary writes every key read here, using a default when the
	/// column is blank.
	/// </summary>
	public UnitSkillAttackMeleeST(NSMutableDictionary dict) : base(dict)
	{
		m_natural6HitBonusDamage = (string)dict.objectForKey("nat6damage");
		m_guaranteedHitRoll = ((NSNumber)dict.objectForKey("guaranteehitroll")).intValue();
		m_guaranteedMissRoll = ((NSNumber)dict.objectForKey("guaranteemissroll")).intValue();
		m_chanceToIgnoreArmour = ((NSNumber)dict.objectForKey("ignorearmourchance")).intValue();
		m_chanceArmourIgnored = (string)dict.objectForKey("ignorearmourvalue");
		m_chanceToIgnoreToughness = ((NSNumber)dict.objectForKey("ignoretoughnesschance")).intValue();
		m_chanceToughnessIgnored = (string)dict.objectForKey("ignoretoughnessvalue");
		m_highToughnessTrigger = ((NSNumber)dict.objectForKey("hightoughnesstrigger")).intValue();
		m_highToughnessBonusDamage = (string)dict.objectForKey("hightoughnessdamage");
		m_bonusAttackChance = ((NSNumber)dict.objectForKey("bonusattackchance")).intValue();
		m_directWounds = (string)dict.objectForKey("directwounds");
		m_deathleapTarget = null;
		m_deathleapRoll = ((NSNumber)dict.objectForKey("deathleap")).intValue();
		m_waitingForAdditionalAnimEvent = false;
		// Toughness ignored by this attack starts at zero; initialiseCombatResult subtracts
		// whatever value is set later.
		setIgnoresToughness(0);
	}
	
	/// <summary>
	/// Ties the skill name to its factory and to the editor export and import functions, so talents
	/// of this type can be built from data by name.
	/// </summary>
	static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(
		getNameStatic(),
		new IUnitTalentCreationFunction(create),
		new EditorExportFunction(getEditorExportDictionary),
		new EditorImportFunction(convertSQLDictionaryToGameDictionary));
	
	/// <summary>
	/// Builds the editor description as {"name", "required", "optional"}. Each group maps a pindex
	/// string to an entry with a name, tooltip, field type, pindex and empty sql. The order of
	/// entries here must match the column order in convertSQLDictionaryToGameDictionary.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary ret = new NSMutableDictionary();
		ret.setObjectforKey (getNameStatic(), "name");
		// One counter runs across both groups so each field gets a unique pindex from 0 to 19. The
		// field at pindex n is read back from SQL column p(n+1).
		int index = 0;
		NSMutableDictionary Required = new NSMutableDictionary();
		
		NSMutableDictionary animation = new NSMutableDictionary();
		animation.setObjectforKey("Animation", "name");
		animation.setObjectforKey("eg 'shoot_bow'", "tooltip");
		animation.setObjectforKey(NSNumber.numberWithInt(IUnitSkillAttack.eStringField), "type");
		animation.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		animation.setObjectforKey(string.Empty, "sql");
		Required.setObjectforKey(animation, NSNumber.numberWithInt(index).stringValue());
		index++;
		
		NSMutableDictionary baseDamage = new NSMutableDictionary();
		baseDamage.setObjectforKey("Base damage", "name");
		baseDamage.setObjectforKey("dice maths", "tooltip");
		baseDamage.setObjectforKey(NSNumber.numberWithInt(IUnitSkillAttack.eStringField), "type");
		baseDamage.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		baseDamage.setObjectforKey(string.Empty, "sql");
		Required.setObjectforKey(baseDamage, NSNumber.numberWithInt(index).stringValue());
		index++;
		
		NSMutableDictionary TargetEffect = new NSMutableDictionary();
		TargetEffect.setObjectforKey("Target effect", "name");
		TargetEffect.setObjectforKey("eg 'target'", "tooltip");
		TargetEffect.setObjectforKey(NSNumber.numberWithInt(IUnitSkillAttack.eStringField), "type");
		TargetEffect.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		TargetEffect.setObjectforKey(string.Empty, "sql");
		Required.setObjectforKey(TargetEffect, NSNumber.numberWithInt(index).stringValue());
		index++;
		
		NSMutableDictionary SelectedEffect = new NSMutableDictionary();
		SelectedEffect.setObjectforKey("Selected target effect", "name");
		SelectedEffect.setObjectforKey("eg 'targetbright'", "tooltip");
		SelectedEffect.setObjectforKey(NSNumber.numberWithInt(IUnitSkillAttack.eStringField), "type");
		SelectedEffect.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		SelectedEffect.setObjectforKey(string.Empty, "sql");
		Required.setObjectforKey(SelectedEffect, NSNumber.numberWithInt(index).stringValue());
		index++;
		
		// The four required fields take pindex 0 to 3: animation, base damage, target effect and
		// selected target effect.
		ret.setObjectforKey (Required, "required");
		
		// Optional numbering continues from 4, so strength multiplier is "4" and deathleap is the
		// last entry at "19".
		NSMutableDictionary Optional = new NSMutableDictionary();
		NSMutableDictionary strengthMultiplier = new NSMutableDictionary();
		strengthMultiplier.setObjectforKey("Strength multiplier", "name");
		strengthMultiplier.setObjectforKey(string.Empty, "tooltip");
		strengthMultiplier.setObjectforKey(NSNumber.numberWithInt(IUnitSkillAttack.eIntegerFieldOptional), "type");
		strengthMultiplier.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		strengthMultiplier.setObjectforKey(string.Empty, "sql");
		Optional.setObjectforKey(strengthMultiplier, NSNumber.numberWithInt(index).stringValue());
		index++;

		NSMutableDictionary ignoreArmour = new NSMutableDictionary();
		ignoreArmour.setObjectforKey("Ignore armour", "name");
		ignoreArmour.setObjectforKey("How much armour to ignore", "tooltip");
		ignoreArmour.setObjectforKey(NSNumber.numberWithInt(IUnitSkillAttack.eIntegerFieldOptional), "type");
		ignoreArmour.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		ignoreArmour.setObjectforKey(string.Empty, "sql");
		Optional.setObjectforKey(ignoreArmour, NSNumber.numberWithInt(index).stringValue());
		index++;

		NSMutableDictionary nat6Damage = new NSMutableDictionary();
		nat6Damage.setObjectforKey("Natural 6 damage", "name");
		nat6Damage.setObjectforKey("This gets appended to the base damage.  '+1D6' or '*2', not JUST '1D6' etc", "tooltip");
		nat6Damage.setObjectforKey(NSNumber.numberWithInt(IUnitSkillAttack.eStringFieldOptional), "type");
		nat6Damage.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		nat6Damage.setObjectforKey(string.Empty, "sql");
		Optional.setObjectforKey(nat6Damage, NSNumber.numberWithInt(index).stringValue());
		index++;
		
		NSMutableDictionary gHit = new NSMutableDictionary();
		gHit.setObjectforKey("Guarantee hit on X+", "name");
		gHit.setObjectforKey("Roll this number with your hit roll and you are guaranteed to hit", "tooltip");
		gHit.setObjectforKey(NSNumber.numberWithInt(IUnitSkillAttack.eIntegerFieldOptional), "type");
		gHit.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		gHit.setObjectforKey(string.Empty, "sql");
		Optional.setObjectforKey(gHit, NSNumber.numberWithInt(index).stringValue());
		index++;
		
		NSMutableDictionary ignoreArmourChance = new NSMutableDictionary();
		ignoreArmourChance.setObjectforKey("Chance to ignore armour", "name");
		// The value is the N in the 1-in-N roll that initialiseCombatResult makes with rollDice(1,
		// N).
		ignoreArmourChance.setObjectforKey("10 = 1 in 10 chance", "tooltip");
		ignoreArmourChance.setObjectforKey(NSNumber.numberWithInt(IUnitSkillAttack.eIntegerFieldOptional), "type");
		ignoreArmourChance.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		ignoreArmourChance.setObjectforKey(string.Empty, "sql");
		Optional.setObjectforKey(ignoreArmourChance, NSNumber.numberWithInt(index).stringValue());
		index++;

		NSMutableDictionary ignoreArmourValue = new NSMutableDictionary();
		ignoreArmourValue.setObjectforKey("Chance armour ignored", "name");
		ignoreArmourValue.setObjectforKey("How much armour is ignored if the above roll succeeds (dicemaths)", "tooltip");
		ignoreArmourValue.setObjectforKey(NSNumber.numberWithInt(IUnitSkillAttack.eStringFieldOptional), "type");
		ignoreArmourValue.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		ignoreArmourValue.setObjectforKey(string.Empty, "sql");
		Optional.setObjectforKey(ignoreArmourValue, NSNumber.numberWithInt(index).stringValue());
		index++;
		
		NSMutableDictionary ignoreToughChance = new NSMutableDictionary();
		ignoreToughChance.setObjectforKey("Chance to ignore toughness", "name");
		ignoreToughChance.setObjectforKey("10 = 1 in 10 chance", "tooltip");
		ignoreToughChance.setObjectforKey(NSNumber.numberWithInt(IUnitSkillAttack.eIntegerFieldOptional), "type");
		ignoreToughChance.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		ignoreToughChance.setObjectforKey(string.Empty, "sql");
		Optional.setObjectforKey(ignoreToughChance, NSNumber.numberWithInt(index).stringValue());
		index++;

		NSMutableDictionary ignoreToughValue = new NSMutableDictionary();
		ignoreToughValue.setObjectforKey("Chance toughness ignored", "name");
		ignoreToughValue.setObjectforKey("How much toughness is ignored if the above roll succeeds (dicemaths)", "tooltip");
		ignoreToughValue.setObjectforKey(NSNumber.numberWithInt(IUnitSkillAttack.eStringFieldOptional), "type");
		ignoreToughValue.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		ignoreToughValue.setObjectforKey(string.Empty, "sql");
		Optional.setObjectforKey(ignoreToughValue, NSNumber.numberWithInt(index).stringValue());
		index++;

		NSMutableDictionary highToughTrigger = new NSMutableDictionary();
		highToughTrigger.setObjectforKey("High toughness trigger", "name");
		// Compared against the target's toughness including armour, not toughness alone.
		highToughTrigger.setObjectforKey("eg 6 = bonus damage against enemies with 6+ toughness", "tooltip");
		highToughTrigger.setObjectforKey(NSNumber.numberWithInt(IUnitSkillAttack.eIntegerFieldOptional), "type");
		highToughTrigger.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		highToughTrigger.setObjectforKey(string.Empty, "sql");
		Optional.setObjectforKey(highToughTrigger, NSNumber.numberWithInt(index).stringValue());
		index++;
		
		NSMutableDictionary highToughDamage = new NSMutableDictionary();
		highToughDamage.setObjectforKey("High toughness bonus damage", "name");
		highToughDamage.setObjectforKey("This gets appended to the base damage.  '+1D6' or '*2', not JUST '1D6' etc", "tooltip");
		highToughDamage.setObjectforKey(NSNumber.numberWithInt(IUnitSkillAttack.eStringFieldOptional), "type");
		highToughDamage.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		highToughDamage.setObjectforKey(string.Empty, "sql");
		Optional.setObjectforKey(highToughDamage, NSNumber.numberWithInt(index).stringValue());
		index++;

		NSMutableDictionary bonusAttack = new NSMutableDictionary();
		bonusAttack.setObjectforKey("Chance of bonus attack", "name");
		// Checked in onPush as m_bonusAttackChance <= d6 roll.
		bonusAttack.setObjectforKey("Roll this on 1D6", "tooltip");
		bonusAttack.setObjectforKey(NSNumber.numberWithInt(IUnitSkillAttack.eIntegerFieldOptional), "type");
		bonusAttack.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		bonusAttack.setObjectforKey(string.Empty, "sql");
		Optional.setObjectforKey(bonusAttack, NSNumber.numberWithInt(index).stringValue());
		index++;
		
		NSMutableDictionary goldMultiplier = new NSMutableDictionary();
		goldMultiplier.setObjectforKey("Killing gold multiplier", "name");
		goldMultiplier.setObjectforKey("At the end of combat, this unit's gold reward is multiplied by X", "tooltip");
		// The only float field here; blank defaults to 1 on import.
		goldMultiplier.setObjectforKey(NSNumber.numberWithInt(IUnitSkillAttack.eFloatFieldOptional), "type");
		goldMultiplier.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		goldMultiplier.setObjectforKey(string.Empty, "sql");
		Optional.setObjectforKey(goldMultiplier, NSNumber.numberWithInt(index).stringValue());
		index++;
		
		NSMutableDictionary GMiss = new NSMutableDictionary();
		GMiss.setObjectforKey("Guarantee miss on X-", "name");
		GMiss.setObjectforKey("Roll this number with your hit roll and you are guaranteed to miss", "tooltip");
		GMiss.setObjectforKey(NSNumber.numberWithInt(IUnitSkillAttack.eIntegerFieldOptional), "type");
		GMiss.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		GMiss.setObjectforKey(string.Empty, "sql");
		Optional.setObjectforKey(GMiss, NSNumber.numberWithInt(index).stringValue());
		index++;
		
		NSMutableDictionary DiceMult = new NSMutableDictionary();
		DiceMult.setObjectforKey("Damage Dice Multiplier","name");
		DiceMult.setObjectforKey("1D6 = XD6","tooltip");
		DiceMult.setObjectforKey(NSNumber.numberWithInt(IUnitSkillAttack.eIntegerFieldOptional),"type");
		DiceMult.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
		DiceMult.setObjectforKey(string.Empty, "sql");
		Optional.setObjectforKey(DiceMult, NSNumber.numberWithInt(index).stringValue());
		index++;

		NSMutableDictionary directWound = new NSMutableDictionary();
		directWound.setObjectforKey("Direct Wounds","name");
		directWound.setObjectforKey("Dicemaths","tooltip");
		directWound.setObjectforKey(NSNumber.numberWithInt(IUnitSkillAttack.eStringFieldOptional),"type");
		directWound.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
		directWound.setObjectforKey(string.Empty, "sql");
		Optional.setObjectforKey(directWound, NSNumber.numberWithInt(index).stringValue());
		index++;
		
		// Threshold for the d6 roll in onPush; the roll must exceed it.
		NSMutableDictionary deathleap = new NSMutableDictionary();
		deathleap.setObjectforKey("Deathleap","name");
		deathleap.setObjectforKey(string.Empty,"tooltip");
		deathleap.setObjectforKey(NSNumber.numberWithInt(IUnitSkillAttack.eIntegerFieldOptional),"type");
		deathleap.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
		deathleap.setObjectforKey(string.Empty, "sql");
		Optional.setObjectforKey(deathleap, NSNumber.numberWithInt(index).stringValue());
		index++;

		
		ret.setObjectforKey (Optional, "optional");
		return ret;
	}
	
	/// <summary>
	/// Turns a database row into the dictionary the constructor reads. It copies "id" and the type
	/// column named by typeIdentifier, then reads columns p1 to p20 in pindex order. Every field
	/// after damage gets a default when the column is absent or holds an empty string, so the game
	/// dictionary always has those keys.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary ret = new NSMutableDictionary();
		
		object id = sql.objectForKey("id");
		if(id != null)
		{
			ret.setObjectforKey(id, "id");
		}
		
		object classFuncID = sql.objectForKey(typeIdentifier);
		if(classFuncID != null)
			ret.setObjectforKey(classFuncID, "type");
		
		// Columns are numbered from 1 while editor pindex starts at 0, so column p1 holds pindex
		// 0, the animation.
		int index = 1;
		
		NSObject animation = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		// Animation and damage have no default, so a blank column leaves their key out of the
		// result.
		if(animation != null)
			ret.setObjectforKey(animation, "animation");
		
		index++;
		
		NSObject damage = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(damage != null)
			ret.setObjectforKey(damage, "damage");
		
		index++;
		
		NSObject target = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(target == null || (target.GetObject() is string && ((string)target.GetObject()).Equals(string.Empty)))
			target = new NSObject(string.Empty);
		ret.setObjectforKey(target, "targeteffect");
		
		index++;
		
		NSObject selectedtargeteffect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(selectedtargeteffect == null || (selectedtargeteffect.GetObject() is string && ((string)selectedtargeteffect.GetObject()).Equals(string.Empty)))
			selectedtargeteffect = new NSObject(string.Empty);
		ret.setObjectforKey(selectedtargeteffect, "selectedtargeteffect");
		
		index++;
		
		NSObject strength = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(strength == null || (strength.GetObject() is string && ((string)strength.GetObject()).Equals(string.Empty)))
			strength = NSNumber.numberWithFloat(0);
		ret.setObjectforKey(strength, "strength");
		
		index++;

		NSObject ignorearmour = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(ignorearmour == null || (ignorearmour.GetObject() is string && ((string)ignorearmour.GetObject()).Equals(string.Empty)))
			ignorearmour = NSNumber.numberWithFloat(0);
		ret.setObjectforKey(ignorearmour, "ignorearmour");

		index++;

		NSObject nat6damage = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(nat6damage == null || (nat6damage.GetObject() is string && ((string)nat6damage.GetObject()).Equals(string.Empty)))
			nat6damage = new NSObject(string.Empty);
		ret.setObjectforKey(nat6damage, "nat6damage");

		index++;

		NSObject guaranteehitroll = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(guaranteehitroll == null || (guaranteehitroll.GetObject() is string && ((string)guaranteehitroll.GetObject()).Equals(string.Empty)))
			guaranteehitroll = NSNumber.numberWithFloat(0);
		ret.setObjectforKey(guaranteehitroll, "guaranteehitroll");

		index++;

		NSObject ignorearmourchance = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(ignorearmourchance == null || (ignorearmourchance.GetObject() is string && ((string)ignorearmourchance.GetObject()).Equals(string.Empty)))
			ignorearmourchance = NSNumber.numberWithFloat(0);
		ret.setObjectforKey(ignorearmourchance, "ignorearmourchance");

		index++;

		NSObject ignorearmourvalue = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(ignorearmourvalue == null || (ignorearmourvalue.GetObject() is string && ((string)ignorearmourvalue.GetObject()).Equals(string.Empty)))
			ignorearmourvalue = new NSObject(string.Empty);
		ret.setObjectforKey(ignorearmourvalue, "ignorearmourvalue");

		index++;

		NSObject ignoretoughnesschance = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(ignoretoughnesschance == null || (ignoretoughnesschance.GetObject() is string && ((string)ignoretoughnesschance.GetObject()).Equals(string.Empty)))
			ignoretoughnesschance = NSNumber.numberWithFloat(0);
		ret.setObjectforKey(ignoretoughnesschance, "ignoretoughnesschance");

		index++;

		NSObject ignoretoughnessvalue = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(ignoretoughnessvalue == null || (ignoretoughnessvalue.GetObject() is string && ((string)ignoretoughnessvalue.GetObject()).Equals(string.Empty)))
			ignoretoughnessvalue = new NSObject(string.Empty);
		ret.setObjectforKey(ignoretoughnessvalue, "ignoretoughnessvalue");

		index++;

		NSObject hightoughnesstrigger = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(hightoughnesstrigger == null || (hightoughnesstrigger.GetObject() is string && ((string)hightoughnesstrigger.GetObject()).Equals(string.Empty)))
			hightoughnesstrigger = NSNumber.numberWithFloat(1000);
		ret.setObjectforKey(hightoughnesstrigger, "hightoughnesstrigger");

		index++;

		NSObject hightoughnessdamage = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(hightoughnessdamage == null || (hightoughnessdamage.GetObject() is string && ((string)hightoughnessdamage.GetObject()).Equals(string.Empty)))
			hightoughnessdamage = new NSObject(string.Empty);
		ret.setObjectforKey(hightoughnessdamage, "hightoughnessdamage");

		index++;

		NSObject bonusattackchance = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(bonusattackchance == null || (bonusattackchance.GetObject() is string && ((string)bonusattackchance.GetObject()).Equals(string.Empty)))
			bonusattackchance = NSNumber.numberWithFloat(0);
		ret.setObjectforKey(bonusattackchance, "bonusattackchance");
		
		index++;
		
		NSObject goldmultiplier = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(goldmultiplier == null || (goldmultiplier.GetObject() is string && ((string)goldmultiplier.GetObject()).Equals(string.Empty)))
			goldmultiplier = NSNumber.numberWithFloat(1);
		ret.setObjectforKey(goldmultiplier, "goldmultiplier");

		index++;
		
		NSObject guaranteemissroll = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(guaranteemissroll == null || (guaranteemissroll.GetObject() is string && ((string)guaranteemissroll.GetObject()).Equals(string.Empty)))
			guaranteemissroll = NSNumber.numberWithFloat(0);
		ret.setObjectforKey(guaranteemissroll, "guaranteemissroll");

		index++;
		
		NSObject damagedicemultiplier = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(damagedicemultiplier == null || (damagedicemultiplier.GetObject() is string && ((string)damagedicemultiplier.GetObject()).Equals(string.Empty)))
			damagedicemultiplier = NSNumber.numberWithFloat(1);
		ret.setObjectforKey(damagedicemultiplier, "damagedicemultiplier");

		index++;

		NSObject directwounds = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(directwounds == null || (directwounds.GetObject() is string && ((string)directwounds.GetObject()).Equals(string.Empty)))
			directwounds = new NSObject(string.Empty);
		ret.setObjectforKey(directwounds, "directwounds");

		index++;
		
		NSObject deathleap = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(deathleap == null || (deathleap.GetObject() is string && ((string)deathleap.GetObject()).Equals(string.Empty)))
			deathleap = NSNumber.numberWithFloat(0);
		ret.setObjectforKey(deathleap, "deathleap");
		
		index++;

		return ret;
	}
	
	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitSkillAttackMeleeST(dict);
	}
	
	public static string getNameStatic()
	{
		return "attack_melee_st";
	}
	
	public override string getNameIUnitTalent()
	{
		return UnitSkillAttackMeleeST.getNameStatic();
	}
	
	/// <summary>
	/// Answers true for its own name and otherwise defers to the base class, so lookups by a
	/// base-type name still find this skill.
	/// </summary>
	public override bool respondsToIUnitTalent(string typeName)
	{
		if(typeName.Equals(getNameStatic()))
			return true;

		return base.respondsToIUnitTalent(typeName);
	}
	
	public override void Dispose()
	{
		base.Dispose();
	}
	
	public override void onAnimationEvent(AnimationEvent eventVar)
	{
		// first records whether no combat result existed before performAttackLogic runs, which
		// splits events into the resolving event and later ones.
		bool first = false;
		if(m_combatResult != null)
		{
			first = false;
		}
		else
		{
			first = true;
		}
		
		// The flag goes by reference so the attack logic can ask for one more animation event
		// before the attack ends.
		performAttackLogic(ref m_waitingForAdditionalAnimEvent);

		// When a combat result already existed, the attack is not popped here; instead a deathleap
		// can provoke a counterattack from the target.
		if(first == false)
		{
			// The counter needs the deathleap target to still be standing with a nonzero attacks
			// property.
			if(m_deathleapTarget != null && m_deathleapTarget.isStanding() && m_deathleapTarget.getProperty(eCharacterProperty.eAttacks) != 0)
			{
				// Do not deathblow any more.
				UnitTalentDeathBlow deathBlow = (UnitTalentDeathBlow)getOwner().getTalent(UnitTalentDeathBlow.getNameStatic());
				// The owner's death blow, if it has one, is switched off for its next attack.
				if(deathBlow != null)
					deathBlow.disableForNextAttack();
				
				IUnitSkillAttack attack = (IUnitSkillAttack)m_deathleapTarget.getTalent(IUnitSkillAttack.getNameStatic());
				if(attack != null)
				{
					// The target's attack becomes a guaranteed-hit bonus attack aimed at the
					// owner. Both targets are set before pushState puts that attack on the
					// target's state stack.
					if(attack.getCanReactToDeathleap())
					{
						attack.setGuaranteedHit();
						attack.setIsBonusAttack();
						attack.setTarget(getOwner());
						m_deathleapTarget.setTarget(getOwner());
						m_deathleapTarget.pushState(attack);
					}
				}
			}
		}
		else if(m_waitingForAdditionalAnimEvent == false)
		{
			getOwner().popState(this);
			onMechanicPerformed();
		}
		else
		{
			// An extra event was requested, so this one only clears the flag and the following
			// event pops the state.
			m_waitingForAdditionalAnimEvent = false;
		}
	}
	
	public override int getHitRollRequired(Unit target)
	{
		// Weapon skill is the default comparison property; a "switch_to_hit_property" bonus talent
		// swaps in the property given by its value.
		eCharacterProperty prop = eCharacterProperty.eWeaponSkill;
		UnitTalentWithValue talent = (UnitTalentWithValue)getBonusTalent("switch_to_hit_property");
		if(talent != null)
		{
			prop = (eCharacterProperty)talent.getValue();
		}
		
		int attackerProp = getOwner().getProperty(prop);
		int targetProp = target.getProperty(prop);
		// Both hit modifiers are subtracted, so positive modifiers lower the roll needed. For
		// example, a base of 4 with an owner modifier of 1 and a target modifier of 0 needs a 3.
		return CombatResult.getHitRollRequired(attackerProp, targetProp) - getOwner().getPropertyModifier(eCharacterProperty.eHitModifier) - target.getAttackerPropertyModifier(eCharacterProperty.eHitModifier);
	}
	
	/// <summary>
	/// Fills res in a fixed order: gold multiplier, hit roll, hit decision, then for hits only
	/// damage, armour and toughness reduction, heartseeker, the kill flag, dodge and critical
	/// death.
	/// </summary>
	public override void initialiseCombatResult(CombatResult res, UnitTalentGetHit target)
	{
		res.m_goldMultiplier = getGoldFromKillsMultiplier();
		// The gold finder rolls and multiplies the reward before the hit roll, so it applies even
		// when the attack misses.
		UnitTalentGoldFinder goldFinder = (UnitTalentGoldFinder)getOwner().getTalent(UnitTalentGoldFinder.getNameStatic());
		if(goldFinder != null)
		{
			goldFinder.rollForMechanic();
			res.m_goldMultiplier *= goldFinder.getGoldMultiplier();
		}
		
		res.m_hitRollRequired = getHitRollRequired(target.getOwner());
		res.m_hitRoll = Dungeon.it().rollD6();
		res.m_critical = false;
		res.m_heartseekerTriggered = false;
		// Checks run in priority order. First, a forced hit from -1, the guaranteed-hit flag or
		// that status effect on the target. Then a natural 1 misses and a natural 6 is a critical
		// hit. Then the X+ and X- thresholds apply, and only then the normal comparison.
		if(m_guaranteedHitRoll == -1 || this.isGuaranteedHit() == true || target.getOwner().getStatusEffectWithID(663) != null)
		{
			res.m_hit = true;
		}
		
		else if(res.m_hitRoll == 1)
		{
			res.m_hit = false;
		}
		else if(res.m_hitRoll == 6)
		{
			res.m_critical = true;
			res.m_hit = true;
		}
		
		else if(m_guaranteedHitRoll != 0 && res.m_hitRoll >= m_guaranteedHitRoll)
		{
			// For example, with m_guaranteedHitRoll 5 and a required roll of 6, a roll of 5 still
			// hits.
			res.m_hit = true;
		}
		
		else if(m_guaranteedMissRoll != 0 && res.m_hitRoll <= m_guaranteedMissRoll)
		{
			// Reached only for rolls 2 to 5 that no earlier rule decided. For example,
			// m_guaranteedMissRoll 3 makes a roll of 3 miss even when only a 2 is needed.
			res.m_hit = false;
		}
		
		else
		{
			res.m_hit = (res.m_hitRoll >= res.m_hitRollRequired);
		}
		
		// A miss leaves m_wounds and m_targetKilled as they were and makes no damage or dodge
		// rolls.
		if(res.m_hit == false)
			return;
		
		
		Unit targetUnit = target.getOwner();
		
		int toughnessExcludingArmour = targetUnit.getToughnessExcludingArmour();
		// Armour is the gap between the target's toughness with and without armour, kept apart so
		// it can be ignored separately.
		int armourValue = targetUnit.getToughnessIncludingArmour() - toughnessExcludingArmour;
		
		// Base damage is rolled from its dice-maths string each hit, plus the flat bonus damage.
		int baseDamage = (int)DiceMaths.it().getResultFromString(getBaseDamage(), DiceRollMode.eDiceRollResult) + (int)getBonusDamage();
		
		// The trigger compares total toughness, armour included, before any ignore effects.
		if(m_highToughnessTrigger != 0 && (armourValue + toughnessExcludingArmour) >= m_highToughnessTrigger)
		{
			string hackedDamage = NSString.stringWithFormat("%i%", baseDamage, m_highToughnessBonusDamage);
			baseDamage = (int)DiceMaths.it().getResultFromString(hackedDamage, DiceRollMode.eDiceRollResult);
		}
		
		if(res.m_critical == true)
		{
			// Critical damage is applied after the high-toughness bonus, so both apply on a
			// natural 6 against a tough target.
			string hackedDamage = NSString.stringWithFormat("%i%", baseDamage, m_natural6HitBonusDamage);
			baseDamage = (int)DiceMaths.it().getResultFromString(hackedDamage, DiceRollMode.eDiceRollResult);
			// Critical crit:
			UnitTalentList critTalents = new UnitTalentList();
			// Crit bonuses come from every matching talent on the owner plus any bonus talent on
			// this skill. Each one modifies baseDamage in turn through ref.
			getOwner().getTalentList(UnitTalentBonusCritDamage.getNameStatic(), critTalents);
			IUnitTalent bonusTalent = getBonusTalent(UnitTalentBonusCritDamage.getNameStatic());
			if(bonusTalent != null)
			{
				critTalents.Add(bonusTalent);
			}
			
			foreach(UnitTalentBonusCritDamage critDamage in critTalents)
			{
				critDamage.applyBonus(ref baseDamage);
			}
			
		}
		
		bool nullifyStrength = targetUnit.getTalent("nullify_attacker_strength") != null;
		// A target with "nullify_attacker_strength" removes the strength part; otherwise strength
		// is scaled by the strength multiplier.
		int strength = nullifyStrength == true ? 0 : getOwner().getProperty(eCharacterProperty.eStrength) * getStrengthMultiplier();
		res.m_wounds = baseDamage + strength;
		
		// A fixed armour ignore comes first, then the chance-based one, on the armour part only.
		armourValue -= getIgnoresArmour();
		
		if(m_chanceToIgnoreArmour != 0)
		{
			int chanceDamage = Dungeon.it().rollDice(1, m_chanceToIgnoreArmour);
			if(chanceDamage == 1)
			{
				int chanceIgnored = (int)DiceMaths.it().getResultFromString(m_chanceArmourIgnored, DiceRollMode.eDiceRollResult);
				armourValue -= chanceIgnored;
			}
		}
		
		// Clamping at zero means ignored armour never eats into the target's natural toughness.
		if(armourValue < 0)
			armourValue = 0;
		
		// The remaining armour is folded back in, so toughness ignore then works on the combined
		// value.
		toughnessExcludingArmour += armourValue;
		
		toughnessExcludingArmour -= this.getIgnoresToughness();
		
		if(m_chanceToIgnoreToughness != 0)
		{
			int chanceDamage = Dungeon.it().rollDice(1, m_chanceToIgnoreToughness);
			if(chanceDamage == 1)
			{
				int chanceIgnored = (int)DiceMaths.it().getResultFromString(m_chanceToughnessIgnored, DiceRollMode.eDiceRollResult);
				toughnessExcludingArmour -= chanceIgnored;
			}
		}
		
		// Toughness is clamped at zero, so ignore effects can't raise damage above the unscaled
		// total.
		if(toughnessExcludingArmour < 0)
			toughnessExcludingArmour = 0;
		
		int directWounds = (int)DiceMaths.it().getResultFromString(m_directWounds, DiceRollMode.eDiceRollResult);
		
		// Each point of toughness removes 5% of the wounds. For example, 20 wounds against
		// toughness 10 gives 20 * 0.5 = 10, and 3 direct wounds make 13. The int cast truncates,
		// and toughness above 20 gives a negative scale.
		float roundAdder = 1.0f - (((float)toughnessExcludingArmour)*0.05f);
		res.m_wounds = (int)((float)res.m_wounds * roundAdder + (float)directWounds);

		// Heartseeker is checked only when the hit would leave the target with 1 to 9 wounds. The
		// talent is looked up on the result's source, and a d6 of 5 or 6 raises the damage to
		// exactly the target's remaining wounds.
		if(target.getWounds() - res.m_wounds < 10 && target.getWounds() - res.m_wounds > 0)
		{
			IUnitTalent hsSource = res.getSource().getTalent("heartseeker");
			if(hsSource != null)
			{
				int roll = Dungeon.it().rollD6();
				if(roll >=5)
				{
					res.m_wounds = target.getWounds();
					res.setSourcePopupTextWithColour(Localisation.GetLocalisedString("ITEM_HEARTSEEKER_NAME"), UIColor.whiteColor);
					res.m_heartseekerTriggered = true;
				}
			}
		}
		
		// Negative totals become 0 and never count as a kill; any total that reaches the target's
		// wounds marks it killed.
		if(res.m_wounds < 0)
		{
			res.m_wounds = 0;
		}
		else if(res.m_wounds >= target.getWounds())
		{
			res.m_targetKilled = true;
		}

		// A deathleap attack gets no dodge roll; every hit still checks for critical death.
		if(m_deathleapTarget == null)
		{
			res.rollForDodge();
		}
		
		res.checkForCriticalDeath();

	}
	
	/// <summary>
	/// Bonus attacks don't use up one of the owner's attacks. Other attacks decrement the count
	/// unless it is already zero, then poison is applied before the base result handling.
	/// </summary>
	public override void applyCombatResult(CombatResult combat)
	{
		if(isBonusAttack() == false)
		{
			if(getOwner().getAttacksRemaining() != 0)
			{
				getOwner().setAttacksRemaining(getOwner().getAttacksRemaining()-1);
			}
		}
		
		applyPoison(combat);
		base.applyCombatResult(combat);
	}
	
	public int getGuaranteedHitRoll()
	{
		return m_guaranteedHitRoll;
	}
	
	public int getGuaranteedMissRoll()
	{
		return m_guaranteedMissRoll;
	}
	
	public int getChanceToIgnoreArmour()
	{
		return m_chanceToIgnoreArmour;
	}
	
	public int getChanceToIgnoreToughness()
	{
		return m_chanceToIgnoreToughness;
	}
	
	public int getHighToughnessTrigger()
	{
		return m_highToughnessTrigger;
	}
	
	public int getBonusAttackChance()
	{
		return m_bonusAttackChance;
	}
	
	/// <summary>
	/// True only between a successful deathleap roll in onPush and the next pop or resume.
	/// </summary>
	public bool isDeathleap()
	{
		return m_deathleapTarget != null;
	}
	
	public string getNatural6HitBonusDamage()
	{
		return m_natural6HitBonusDamage;
	}
	
	public string getChanceArmourIgnored()
	{
		return m_chanceArmourIgnored;
	}
	
	public string getChanceToughnessIgnored()
	{
		return m_chanceToughnessIgnored;
	}
	
	public string getHighToughnessBonusDamage()
	{
		return m_highToughnessBonusDamage;
	}
	
	/// <summary>
	/// Push order matters here. Target setup runs first, then the deathleap and bonus-attack rolls
	/// that depend on it, and triggerAttack and the animation come last. The animation's events
	/// drive onAnimationEvent.
	/// </summary>
	public override void onPush()
	{
		unitSkillWithTargetOnPush();
		m_waitingForAdditionalAnimEvent = false;
		if(m_deathleapRoll != 0)
		{
			int roll = Dungeon.it().rollD6();
			// On success the current target is recorded, which later skips its dodge roll and can
			// provoke its counterattack.
			if(roll > m_deathleapRoll)
			{
				CombatTextManager.it().triggerCombatTextUp(getOwner().getTransform().GetColumn(3), 1.0f, UIColor.whiteColor, 1.0f, Localisation.GetLocalisedString("TALENT_DEATHLEAP_NAME"));
				m_deathleapTarget = getTarget();
			}
		}
		
		if(m_bonusAttackChance != 0)
		{
			int roll = Dungeon.it().rollD6();
			// A bonus attack zeroes the owner's remaining steps and is flagged, so
			// applyCombatResult won't spend an attack for it.
			if(m_bonusAttackChance <= roll)
			{
				CombatTextManager.it().triggerCombatTextUp(getOwner().getTransform().GetColumn(3), 1.0f, UIColor.whiteColor, 1.0f, getDisplayName());
				getOwner().setStepsRemaining(0);
				setIsBonusAttack();
			}
		}
		
		// AI units give up their ranged attacks once they commit to melee.
		if(getOwner().getPlayerType() == ePlayerType.ePlayerAI)
		{
			getOwner().setRangedAttacksRemaining(0);
		}
		
		triggerAttack();
		getOwner().requestAnimation(getAnimationName(), true, getAnimationSpeedMultiplier());
	}
	
	public override void onPop()
	{
		base.onPop();
		// Cleared after the base pop so the next push starts with no deathleap.
		m_deathleapTarget = null;
	}
	
	/// <summary>
	/// Resuming clears any deathleap and restarts the attack and animation without making new
	/// deathleap or bonus-attack rolls.
	/// </summary>
	public override void onResume()
	{
		m_deathleapTarget = null;
		unitSkillWithTargetOnResume();
		triggerAttack();
		getOwner().requestAnimation(getAnimationName(), true, getAnimationSpeedMultiplier());
	}

	public override void startDisplayingOptions()
	{
		// With no attacks left, the owner shows no options for this skill.
		if(getOwner().getAttacksRemaining() <= 0)
		{
			return;
		}
		
		base.startDisplayingOptions();
	}
}
