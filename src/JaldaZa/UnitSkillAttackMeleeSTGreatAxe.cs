/*
 * Resolves a single-target great-axe melee attack and builds its configuration from editor and SQL
 * data. The static registrar gives the talent system this skill's name, factory, export and import
 * functions, and the import turns columns p1..p18 into the keys that the constructor and base
 * class read. In combat, initialiseCombatResult decides hit or miss, rolls three toughness dice
 * that can trip the attacker or double the damage, and stacks dice-string bonuses. It then applies
 * armour and toughness reduction and fills the CombatResult. onAnimationEvent later reads that
 * result to stun a tripped attacker, and entering the power phase clears the stun.
 */
using UnityEngine;
using System;

public class UnitSkillAttackMeleeSTGreatAxe : UnitSkillAttackMeleeST
{
	/// <summary>
	/// Read from the 'additionaldamagedice' key in the constructor; the import sets it to 1 when
	/// its column is blank.
	/// </summary>
	private int m_additionalDamageDice;
	/// <summary>
	/// Set when a critical miss trips the attacker in onAnimationEvent, and cleared when the
	/// dungeon enters the power phase.
	/// </summary>
	private bool m_isStunned;
	
	// Constructors
	public UnitSkillAttackMeleeSTGreatAxe(NSMutableDictionary dict) : base(dict)
	{
		// convertSQLDictionaryToGameDictionary always writes this key, with a default of 1, so
		// dictionaries built by it have a value here.
		m_additionalDamageDice = dict.objectForKey("additionaldamagedice").intValue();
		m_isStunned = false;
	}
	
	// CREATION
	// Static helper functions
	private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(),new IUnitTalentCreationFunction(create),new EditorExportFunction(getEditorExportDictionary),new EditorImportFunction(convertSQLDictionaryToGameDictionary));

	// Editor Support
	public static NSDictionary getEditorExportDictionary()
	{
		// Describes the editor rows for this talent. Each row has a display name, a tooltip, a
		// value type and a pindex that counts up from 0 across both groups, so the 4 required rows
		// take 0-3 and the 14 optional rows take 4-17. Column p(n) in
		// convertSQLDictionaryToGameDictionary is the row with pindex n-1.
		NSMutableDictionary new_talent = new NSMutableDictionary();
		new_talent.setObjectforKey(getNameStatic(), "name");
		
		// This counter is shared by both groups and goes up after every row, so inserting or
		// reordering a row shifts the pindex of every later row; the import method has to be
		// changed to match.
		int index = 0;
		// First add the required fields
		NSMutableDictionary required_dictionary = new NSMutableDictionary();
		{
			{
				NSMutableDictionary thisloc_dictionary = new NSMutableDictionary(); 
				thisloc_dictionary.setObjectforKey("Animation","name");
				thisloc_dictionary.setObjectforKey("eg 'shoot_bow'","tooltip");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(eEditRowType.eEditRowString),"type");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
				thisloc_dictionary.setObjectforKey(string.Empty,"sql");
				// Each row is stored under its pindex as a string, for example "0" for this first
				// row.
				required_dictionary.setObjectforKey(thisloc_dictionary,NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary thisloc_dictionary = new NSMutableDictionary(); 
				thisloc_dictionary.setObjectforKey("Base damage","name");
				thisloc_dictionary.setObjectforKey("dice maths","tooltip");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(eEditRowType.eEditRowString),"type");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
				thisloc_dictionary.setObjectforKey(string.Empty,"sql");
				required_dictionary.setObjectforKey(thisloc_dictionary,NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary thisloc_dictionary = new NSMutableDictionary(); 
				thisloc_dictionary.setObjectforKey("Target effect","name");
				thisloc_dictionary.setObjectforKey("eg 'target'","tooltip");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(eEditRowType.eEditRowString),"type");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
				thisloc_dictionary.setObjectforKey(string.Empty,"sql");
				required_dictionary.setObjectforKey(thisloc_dictionary,NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary thisloc_dictionary = new NSMutableDictionary(); 
				thisloc_dictionary.setObjectforKey("Selected target effect","name");
				thisloc_dictionary.setObjectforKey("eg 'targetbright'","tooltip");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(eEditRowType.eEditRowString),"type");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
				thisloc_dictionary.setObjectforKey(string.Empty,"sql");
				required_dictionary.setObjectforKey(thisloc_dictionary,NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			new_talent.setObjectforKey(required_dictionary, "required");			
		}
		
		
		// Next the optional values
		NSMutableDictionary optional_dictionary = new NSMutableDictionary();
		{
			{
				NSMutableDictionary thisloc_dictionary = new NSMutableDictionary(); 
				thisloc_dictionary.setObjectforKey("Strength multiplier","name");
				thisloc_dictionary.setObjectforKey(string.Empty,"tooltip");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(eEditRowType.eEditRowFloat),"type");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
				thisloc_dictionary.setObjectforKey(string.Empty,"sql");
				optional_dictionary.setObjectforKey(thisloc_dictionary,NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary thisloc_dictionary = new NSMutableDictionary(); 
				thisloc_dictionary.setObjectforKey("Ignore armour","name");
				thisloc_dictionary.setObjectforKey("How much armour to ignore","tooltip");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(eEditRowType.eEditRowFloat),"type");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
				thisloc_dictionary.setObjectforKey(string.Empty,"sql");
				optional_dictionary.setObjectforKey(thisloc_dictionary,NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary thisloc_dictionary = new NSMutableDictionary(); 
				thisloc_dictionary.setObjectforKey("Natural 6 damage","name");
				thisloc_dictionary.setObjectforKey("This gets appended to the base damage.  '+1D6' or '*2', not JUST '1D6' etc","tooltip");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(eEditRowType.eEditRowString),"type");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
				thisloc_dictionary.setObjectforKey(string.Empty,"sql");
				optional_dictionary.setObjectforKey(thisloc_dictionary,NSNumber.numberWithInt(index).stringValue());
				index++;
			}			
			{
				NSMutableDictionary thisloc_dictionary = new NSMutableDictionary(); 
				thisloc_dictionary.setObjectforKey("Guarantee hit on X+","name");
				thisloc_dictionary.setObjectforKey("Roll this number with your hit roll and you are guaranteed to hit","tooltip");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(eEditRowType.eEditRowFloat),"type");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
				thisloc_dictionary.setObjectforKey(string.Empty,"sql");
				optional_dictionary.setObjectforKey(thisloc_dictionary,NSNumber.numberWithInt(index).stringValue());
				index++;
			}	
			{
				NSMutableDictionary thisloc_dictionary = new NSMutableDictionary(); 
				thisloc_dictionary.setObjectforKey("Chance to ignore armour","name");
				thisloc_dictionary.setObjectforKey("10 = 1 in 10 chance","tooltip");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(eEditRowType.eEditRowFloat),"type");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
				thisloc_dictionary.setObjectforKey(string.Empty,"sql");
				optional_dictionary.setObjectforKey(thisloc_dictionary,NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary thisloc_dictionary = new NSMutableDictionary(); 
				thisloc_dictionary.setObjectforKey("Chance armour ignored","name");
				thisloc_dictionary.setObjectforKey("How much armour is ignored if the above roll succeeds (dicemaths)","tooltip");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(eEditRowType.eEditRowString),"type");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
				thisloc_dictionary.setObjectforKey(string.Empty,"sql");
				optional_dictionary.setObjectforKey(thisloc_dictionary,NSNumber.numberWithInt(index).stringValue());
				index++;
			}	
			{
				NSMutableDictionary thisloc_dictionary = new NSMutableDictionary(); 
				thisloc_dictionary.setObjectforKey("Chance to ignore toughness","name");
				thisloc_dictionary.setObjectforKey("10 = 1 in 10 chance","tooltip");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(eEditRowType.eEditRowFloat),"type");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
				thisloc_dictionary.setObjectforKey(string.Empty,"sql");
				optional_dictionary.setObjectforKey(thisloc_dictionary,NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary thisloc_dictionary = new NSMutableDictionary(); 
				thisloc_dictionary.setObjectforKey("Chance toughness ignored","name");
				thisloc_dictionary.setObjectforKey("How much toughness is ignored if the above roll succeeds (dicemaths)","tooltip");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(eEditRowType.eEditRowString),"type");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
				thisloc_dictionary.setObjectforKey(string.Empty,"sql");
				optional_dictionary.setObjectforKey(thisloc_dictionary,NSNumber.numberWithInt(index).stringValue());
				index++;
			}	
			{
				NSMutableDictionary thisloc_dictionary = new NSMutableDictionary(); 
				thisloc_dictionary.setObjectforKey("High toughness trigger","name");
				thisloc_dictionary.setObjectforKey("eg 6 = bonus damage against enemies with 6+ toughness","tooltip");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(eEditRowType.eEditRowFloat),"type");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
				thisloc_dictionary.setObjectforKey(string.Empty,"sql");
				optional_dictionary.setObjectforKey(thisloc_dictionary,NSNumber.numberWithInt(index).stringValue());
				index++;
			}	
			{
				NSMutableDictionary thisloc_dictionary = new NSMutableDictionary(); 
				thisloc_dictionary.setObjectforKey("High toughness bonus damage","name");
				thisloc_dictionary.setObjectforKey("Bonus damage caused by the high armour enemies (dicemaths)","tooltip");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(eEditRowType.eEditRowString),"type");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
				thisloc_dictionary.setObjectforKey(string.Empty,"sql");
				optional_dictionary.setObjectforKey(thisloc_dictionary,NSNumber.numberWithInt(index).stringValue());
				index++;
			}	
			{
				NSMutableDictionary thisloc_dictionary = new NSMutableDictionary(); 
				thisloc_dictionary.setObjectforKey("Chance of bonus attack","name");
				thisloc_dictionary.setObjectforKey("10 = 1 in 10 chance","tooltip");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(eEditRowType.eEditRowFloat),"type");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
				thisloc_dictionary.setObjectforKey(string.Empty,"sql");
				optional_dictionary.setObjectforKey(thisloc_dictionary,NSNumber.numberWithInt(index).stringValue());
				index++;
			}	
			{
				NSMutableDictionary thisloc_dictionary = new NSMutableDictionary(); 
				thisloc_dictionary.setObjectforKey("Killing gold multiplier","name");
				thisloc_dictionary.setObjectforKey("At the end of combat, this unit's gold reward is multiplied by X","tooltip");
				// This row is exported as an int, unlike the float rows around it; the import sets
				// it to 1 when blank.
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(eEditRowType.eEditRowInt),"type");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
				thisloc_dictionary.setObjectforKey(string.Empty,"sql");
				optional_dictionary.setObjectforKey(thisloc_dictionary,NSNumber.numberWithInt(index).stringValue());
				index++;
			}	
			{
				NSMutableDictionary thisloc_dictionary = new NSMutableDictionary(); 
				thisloc_dictionary.setObjectforKey("Guarantee miss on X-","name");
				thisloc_dictionary.setObjectforKey("Roll this number with your hit roll and you are guaranteed to miss","tooltip");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(eEditRowType.eEditRowFloat),"type");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
				thisloc_dictionary.setObjectforKey(string.Empty,"sql");
				optional_dictionary.setObjectforKey(thisloc_dictionary,NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary thisloc_dictionary = new NSMutableDictionary(); 
				thisloc_dictionary.setObjectforKey("Additional Damage Dice","name");
				thisloc_dictionary.setObjectforKey("Additional Damage Dice","tooltip");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(eEditRowType.eEditRowFloat),"type");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
				thisloc_dictionary.setObjectforKey(string.Empty,"sql");
				optional_dictionary.setObjectforKey(thisloc_dictionary,NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			new_talent.setObjectforKey(optional_dictionary, "optional");
		}

		return new_talent;
	}
	/// <summary>
	/// Converts an SQL row, whose parameter columns are named p1, p2 and so on, into the game
	/// dictionary read by the constructors. The id and the type column named by typeIdentifier are
	/// copied only when present.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary new_talent = new NSMutableDictionary();

		object sql_id = sql.objectForKey("id");
		if (sql_id != null)
		{
			new_talent.setObjectforKey(sql_id, "id");
		}	
		
		object sql_name = sql.objectForKey(typeIdentifier);
		if (sql_name != null)
		{
			new_talent.setObjectforKey(sql_name, "type");
		}     
		
		
		
		
		
		{
			// Required columns p1-p4 are copied only when present; a missing one leaves its key
			// out rather than filling in a default.
			int row =1;
			NSObject sql_value = (NSObject) sql.objectForKey(NSString.stringWithFormat("p%i",new object[] {row}));
			if (sql_value != null)
			{
				new_talent.setObjectforKey(sql_value, "animation");
			}
		}
		{
			int row =2;
			NSObject sql_value = (NSObject) sql.objectForKey(NSString.stringWithFormat("p%i",new object[] {row}));
			if (sql_value != null)
			{
				new_talent.setObjectforKey(sql_value,"damage");
			}
		}
		{
			int row =3;
			NSObject sql_value = (NSObject) sql.objectForKey(NSString.stringWithFormat("p%i",new object[] {row}));
			if (sql_value != null)
			{
				new_talent.setObjectforKey(sql_value,"targeteffect");
			}
		}
		{
			int row =4;
			NSObject sql_value = (NSObject) sql.objectForKey(NSString.stringWithFormat("p%i",new object[] {row}));
			if (sql_value != null)
			{
				new_talent.setObjectforKey(sql_value,"selectedtargeteffect");
			}
		}
		// OPTIONAL VALUES
		{
			int row =5;
			NSObject sql_value = (NSObject) sql.objectForKey(NSString.stringWithFormat("p%i",new object[] {row}));
			// Optional columns treat a missing value and an empty string the same way and put in a
			// default, so each optional key is present in the result.
			if (sql_value == null ||
			    (sql_value.GetObject() is string && sql_value.GetObject().Equals(string.Empty)))
			{
				sql_value = NSNumber.numberWithFloat((float)0f);
			}
			new_talent.setObjectforKey(sql_value,"strength");
		}
		{
			int row =6;
			NSObject sql_value = (NSObject) sql.objectForKey(NSString.stringWithFormat("p%i",new object[] {row}));
			if (sql_value == null ||
			    (sql_value.GetObject() is string && sql_value.GetObject().Equals(string.Empty)))
			{
				sql_value = NSNumber.numberWithFloat((float)0f);
			}
			new_talent.setObjectforKey(sql_value,"ignorearmour");
		}
		{
			int row =7;
			NSObject sql_value = (NSObject) sql.objectForKey(NSString.stringWithFormat("p%i",new object[] {row}));
			if (sql_value == null ||
			    (sql_value.GetObject() is string && sql_value.GetObject().Equals(string.Empty)))
			{
				// Columns that hold dice expressions default to an empty string instead of a
				// number.
				sql_value = new NSObject(string.Empty);
			}
			new_talent.setObjectforKey(sql_value,"nat6damage");
		}
		{
			int row =8;
			NSObject sql_value = (NSObject) sql.objectForKey(NSString.stringWithFormat("p%i",new object[] {row}));
			if (sql_value == null ||
			    (sql_value.GetObject() is string && sql_value.GetObject().Equals(string.Empty)))
			{
				sql_value = NSNumber.numberWithFloat((float)0f);
			}
			new_talent.setObjectforKey(sql_value,"guaranteehitroll");
		}
		{
			int row =9;
			NSObject sql_value = (NSObject) sql.objectForKey(NSString.stringWithFormat("p%i",new object[] {row}));
			if (sql_value == null ||
			    (sql_value.GetObject() is string && sql_value.GetObject().Equals(string.Empty)))
			{
				sql_value = NSNumber.numberWithFloat((float)0f);
			}
			new_talent.setObjectforKey(sql_value,"ignorearmourchance");
		}
		{
			int row =10;
			NSObject sql_value = (NSObject) sql.objectForKey(NSString.stringWithFormat("p%i",new object[] {row}));
			if (sql_value == null ||
			    (sql_value.GetObject() is string && sql_value.GetObject().Equals(string.Empty)))
			{
				sql_value = new NSObject(string.Empty);
			}
			new_talent.setObjectforKey(sql_value,"ignorearmourvalue");
		}
		{
			int row =11;
			NSObject sql_value = (NSObject) sql.objectForKey(NSString.stringWithFormat("p%i",new object[] {row}));
			if (sql_value == null ||
			    (sql_value.GetObject() is string && sql_value.GetObject().Equals(string.Empty)))
			{
				sql_value = NSNumber.numberWithFloat((float)0f);
			}
			new_talent.setObjectforKey(sql_value,"ignoretoughnesschance");
		}
		{
			int row =12;
			NSObject sql_value = (NSObject) sql.objectForKey(NSString.stringWithFormat("p%i",new object[] {row}));
			if (sql_value == null ||
			    (sql_value.GetObject() is string && sql_value.GetObject().Equals(string.Empty)))
			{
				sql_value = new NSObject(string.Empty);
			}
			new_talent.setObjectforKey(sql_value,"ignoretoughnessvalue");
		}
		{
			int row =13;
			NSObject sql_value = (NSObject) sql.objectForKey(NSString.stringWithFormat("p%i",new object[] {row}));
			if (sql_value == null ||
			    (sql_value.GetObject() is string && sql_value.GetObject().Equals(string.Empty)))
			{
				// Defaults to 1000, so unless a value is set, the high-toughness bonus in
				// initialiseCombatResult needs a combined toughness of at least 1000.
				sql_value = NSNumber.numberWithFloat((float)1000f);
			}
			new_talent.setObjectforKey(sql_value,"hightoughnesstrigger");
		}
		{
			int row =14;
			NSObject sql_value = (NSObject) sql.objectForKey(NSString.stringWithFormat("p%i",new object[] {row}));
			if (sql_value == null ||
			    (sql_value.GetObject() is string && sql_value.GetObject().Equals(string.Empty)))
			{
				sql_value = new NSObject(string.Empty);
			}
			new_talent.setObjectforKey(sql_value,"hightoughnessdamage");
		}
		{
			int row =15;
			NSObject sql_value = (NSObject) sql.objectForKey(NSString.stringWithFormat("p%i",new object[] {row}));
			if (sql_value == null ||
			    (sql_value.GetObject() is string && sql_value.GetObject().Equals(string.Empty)))
			{
				sql_value = NSNumber.numberWithFloat((float)0f);
			}
			new_talent.setObjectforKey(sql_value,"bonusattackchance");
		}
		{
			int row =16;
			NSObject sql_value = (NSObject) sql.objectForKey(NSString.stringWithFormat("p%i",new object[] {row}));
			if (sql_value == null ||
			    (sql_value.GetObject() is string && sql_value.GetObject().Equals(string.Empty)))
			{
				// The default of 1 leaves the gold reward unchanged.
				sql_value = NSNumber.numberWithFloat((float)1f);
			}
			new_talent.setObjectforKey(sql_value,"goldmultiplier");
		}
		{
			int row =17;
			NSObject sql_value = (NSObject) sql.objectForKey(NSString.stringWithFormat("p%i",new object[] {row}));
			if (sql_value == null ||
			    (sql_value.GetObject() is string && sql_value.GetObject().Equals(string.Empty)))
			{
				sql_value = NSNumber.numberWithFloat((float)0f);
			}
			new_talent.setObjectforKey(sql_value,"guaranteemissroll");
		}
		{
			int row =18;
			NSObject sql_value = (NSObject) sql.objectForKey(NSString.stringWithFormat("p%i",new object[] {row}));
			if (sql_value == null ||
			    (sql_value.GetObject() is string && sql_value.GetObject().Equals(string.Empty)))
			{
				// Defaults to 1, unlike most numeric options here, which default to 0.
				sql_value = NSNumber.numberWithFloat((float)1f);
			}
			new_talent.setObjectforKey(sql_value,"additionaldamagedice");
		}
		
		return new_talent;
	}
	/// <summary>
	/// Factory passed to the registrar; it builds the skill from a game dictionary such as the one
	/// the import method produces.
	/// </summary>
	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitSkillAttackMeleeSTGreatAxe(dict);
	}
	public static string getNameStatic()
	{
		return "attack_melee_st_great_axe";		
	}	
	// Query
	public override string getNameIUnitTalent()
	{
		return getNameStatic();
	}
	/// <summary>
	/// Matches its own registered name first, and otherwise returns whatever the base class answers
	/// for typeName.
	/// </summary>
	public override bool respondsToIUnitTalent(string typeName)
	{
		if (typeName.Equals(getNameStatic()))
		{
			return true;
		}
		return base.respondsToIUnitTalent(typeName);
	}
	// Destructors
	public override void Dispose()
	{
		base.Dispose();
	}
	
	// Publics
	public override void initialiseCombatResult(CombatResult res, UnitTalentGetHit target)
	{
		// applies the kill bonus
		res.m_goldMultiplier = getGoldFromKillsMultiplier();
		// if the owner has gold finder, bonus here
		UnitTalentGoldFinder finder = (UnitTalentGoldFinder) getOwner().getTalent(UnitTalentGoldFinder.getNameStatic());
		// The gold finder talent is optional. When the owner has one, it rolls first and its
		// multiplier stacks on the kill bonus; for example, a kill bonus of 2 and a finder
		// multiplier of 3 give 6.
		if (finder != null)
		{
			finder.rollForMechanic();
			res.m_goldMultiplier *= finder.getGoldMultiplier();
		}
		
		// The hit checks below run in order, and the first matching branch decides m_hit.
		res.m_hitRollRequired = getHitRollRequired(target.getOwner());
		res.m_hitRoll = Dungeon.it().rollD6();
		res.m_critical = false;
		res.m_heartseekerTriggered = false;
		bool nat6 = false;
		// A guaranteed-hit roll of -1, an owner-side guaranteed hit, or a status effect with ID
		// 663 on the target each give a hit without looking at the die, even on a roll of 1.
		if ( (getGuaranteedHitRoll() == -1) || isGuaranteedHit() || target.getOwner().getStatusEffectWithID(663) != null )
		{
			res.m_hit = true;
		}
		else if (res.m_hitRoll == 1)
		{
			// A natural 1 misses even when the guaranteed-hit threshold would pass, because this
			// check comes before that one.
			res.m_hit = false;
		}
		else if (res.m_hitRoll == 6) 
		{
			// A natural 6 is a critical hit. Later it adds the natural-6 bonus damage and the
			// crit-damage talents.
			nat6 = true;
			res.m_critical = true;
			res.m_hit = true;
		}
		else if (getGuaranteedHitRoll() != 0 && res.m_hitRoll >= getGuaranteedHitRoll())
		{
			// Guaranteed-hit threshold, where 0 turns it off; for example, with a value of 4, a
			// roll of 4 or 5 hits even when 6 is required.
			res.m_hit = true;
		}
		else if (getGuaranteedMissRoll() != 0 && res.m_hitRoll <= getGuaranteedMissRoll())
		{
			// Guaranteed-miss threshold, where 0 turns it off; for example, with a value of 3, a
			// roll of 2 or 3 misses even when only 2 is required.
			res.m_hit = false;
		}
		else
		{
			// Otherwise the roll has to reach the value returned by getHitRollRequired.
			res.m_hit = (res.m_hitRoll >= res.m_hitRollRequired);
		}

		/// early-out if miss
		if (!res.m_hit)
			return;		
		
		Unit targetUnit = target.getOwner();
		// toughness_from_armour holds the toughness excluding armour, and toughness_from_other
		// holds only the armour share (the difference). The armour-ignoring steps below therefore
		// lower only the armour share.
		int toughness_from_armour = targetUnit.getToughnessExcludingArmour();
		int toughness_from_other = targetUnit.getToughnessIncludingArmour() - toughness_from_armour;
		int highest_toughness_roll = 0;
		
		// Three d6 are rolled. highest_toughness_roll ends as the value of any matching pair or
		// triple, or 0 when all three differ. Three dice can only show one paired value: 4,2,4
		// gives 4 and 3,3,3 gives 3.
		int[] rolls = new int[3];
		for (int i=0; i<3; ++i)
		{
			rolls[i] = Dungeon.it().rollD6();
			for (int j=0; j<i; ++j)
			{
				if (rolls[i] == rolls[j])
				{
					highest_toughness_roll = rolls[i];
				}
			}	
		}
		// trip check for rolling a pair of ones
		if (highest_toughness_roll == 1)
		{
			// A pair of ones turns a successful hit roll into a critical miss. Damage is still
			// worked out below, but m_hit stays false.
			res.m_critical = true;
			res.m_hit = false;
		}
		// True for a pair of ones or a pair of 4, 5 or 6. It is only acted on further down if the
		// attack still hits, so in effect only the 4-6 pairs use it.
		bool applyDamageReductionIfTargetDead = (highest_toughness_roll == 1) || (highest_toughness_roll > 3);
		
		// Base damage is a dice string rolled once, plus the flat bonus, and a pair above 3
		// doubles it. For example, 2D6 rolling 7 plus a bonus of 1 gives 8, which doubles to 16.
		int wounds = DiceMaths.it().getResultFromString(getBaseDamage(), DiceRollMode.eDiceRollResult);
		wounds += getBonusDamage();
		if (highest_toughness_roll > 3)
			wounds *= 2;
		
		// possible bonus damage vs higher armour
		if (getHighToughnessTrigger() != 0 && toughness_from_other + toughness_from_armour >= getHighToughnessTrigger())
		{
			// The current wounds and the high-toughness bonus expression are formatted into a new
			// dice string, and its rolled result replaces wounds. This happens after any doubling.
			string modifierDiceString = NSString.stringWithFormat("%i%",new object[] {wounds,getHighToughnessBonusDamage()});
			wounds = DiceMaths.it().getResultFromString(modifierDiceString,DiceRollMode.eDiceRollResult);
		}
		
		// possible bonus damage on a natural 6
		if (nat6)
		{
			// Same re-roll using the natural-6 bonus expression; it runs after the high-toughness
			// bonus.
			string modifierDiceString = NSString.stringWithFormat("%i%",new object[] {wounds,getNatural6HitBonusDamage()});
			wounds = DiceMaths.it().getResultFromString(modifierDiceString,DiceRollMode.eDiceRollResult);
			
			// extra if talent are active
			UnitTalentList critTalents = new UnitTalentList();
			getOwner().getTalentList(UnitTalentBonusCritDamage.getNameStatic(), critTalents);
			IUnitTalent bonusTalent = getBonusTalent(UnitTalentBonusCritDamage.getNameStatic());
			if (bonusTalent != null)
			{
				critTalents.Add(bonusTalent);
			}
			foreach (UnitTalentBonusCritDamage nextCritTalent in critTalents)
			{
				nextCritTalent.applyBonus(ref wounds);
			}
		}
		
		// Added the strength multiplier
		res.m_wounds = wounds + getStrengthMultiplier() * getOwner().getProperty(eCharacterProperty.eStrength);
		
		// ignore armour +1 or 0?
		toughness_from_other -= getIgnoresArmour(); 
		
		// possible chance to ignore some extra armour
		if (getChanceToIgnoreArmour() != 0 && Dungeon.it().rollDice(1,getChanceToIgnoreArmour()) == 1)
		{
			// A chance of N succeeds when rollDice(1, N) returns 1, following the editor's '10 = 1
			// in 10' rule. The dice string then sets how much extra armour is ignored.
			int extraArmourToIgnore = DiceMaths.it().getResultFromString(getChanceArmourIgnored(), DiceRollMode.eDiceRollResult);
			toughness_from_other -= extraArmourToIgnore;
		}
		// Clamping the armour share on its own stops armour-ignoring from cutting into the
		// non-armour toughness.
		if (toughness_from_other < 0)
			toughness_from_other = 0;
		
		// Example: 3 non-armour plus 2 armour, with 1 armour ignored and no toughness ignored,
		// gives a final toughness of 4.
		int final_toughness = toughness_from_other + toughness_from_armour;
		
		// ignore toughness??
		final_toughness -= getIgnoresToughness(); 
		
		// Same chance rule for toughness, but this one reduces the combined value.
		if (getChanceToIgnoreToughness() != 0 && Dungeon.it().rollDice(1,getChanceToIgnoreToughness()) == 1)
		{
			int extraToughnessToIgnore = DiceMaths.it().getResultFromString(getChanceToughnessIgnored(), DiceRollMode.eDiceRollResult);
			
			final_toughness -=  extraToughnessToIgnore;
		}
		
		// Without this clamp, ignoring more toughness than the target has would give a factor
		// above 1 and raise the damage.
		if (final_toughness < 0)
			final_toughness = 0;
		
		// Thick skin 5% reduction per point
		
		float perc_reduction = 1.0f - (final_toughness * 0.05f); 
		// Each toughness point removes 5% and the cast drops the fraction. For example, toughness
		// 4 gives 0.8, and 17 wounds (strength bonus included) become 13. Toughness above 20 gives
		// a negative factor, which the clamp below turns into 0 wounds.
		res.m_wounds = (int)(((float)res.m_wounds) * perc_reduction);

		//heartseekers
		if (target.getWounds() - res.m_wounds < 10 && target.getWounds() - res.m_wounds > 0
			&& res.getSource().getTalent("heartseeker") != null)
		{
			// This applies only when the hit would leave the target on 1 to 9 wounds and the
			// source has a 'heartseeker' talent. A d6 of 5 or 6, a 1 in 3 chance, raises the
			// damage to the target's remaining wounds.
			int chanceToDodge = Dungeon.it().rollD6();
			if (chanceToDodge >= 5)
			{
				res.m_wounds = target.getWounds();

				// indicates active with talent text from talent source
				if (getItemInstance() != null)
				{
					// The popup shows the item instance's localised display name, when there is an
					// item instance.
					res.setSourcePopupTextWithColour(Localisation.GetLocalisedString(getItemInstance().getDisplayName()), UIColor.whiteColor);
				}
				res.m_heartseekerTriggered = true;
			}
		}
		
		// Negative damage is clamped to 0; otherwise, damage at or above the target unit's
		// remaining wounds marks the kill.
		if (res.m_wounds < 0)
		{
			res.m_wounds = 0;
		}
		else if (res.m_wounds >= targetUnit.getWounds())
		{
			res.m_targetKilled = true;
		}
		
		// After a pair of ones m_hit is false here, so this branch is only reached through a pair
		// of 4, 5 or 6 on a hit.
		if (applyDamageReductionIfTargetDead && res.m_hit)
		{
			// Flag this as a critical so that the damage will be reduced after the wound is applied
			res.m_critical = true;
		}
		
		// The dodge and critical-death checks run last, on the finished wounds and flags.
		res.rollForDodge();
		res.checkForCriticalDeath();
	}
	/// <summary>
	/// The base handler runs in both branches. Before it, a critical result unlocks journal page
	/// 52, and a critical that is not a hit, as after a pair of ones, trips the attacker.
	/// </summary>
	public override void onAnimationEvent(AnimationEvent eventVar)
	{
		if (m_combatResult != null && m_combatResult.getCritical())
		{
			Journal.it().unlockWithPageID(52, true, false, false);
			Journal.it().showUnlockNotification();
			// critical without a hit - the attacker trips and is stunned
			if (!m_combatResult.getHit())
			{
				CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 0.5f, UIColor.whiteColor, 1.0f, Localisation.GetLocalisedString("LOC_TRIP"));
				// Tripping sets the owner's remaining steps, melee attacks and ranged attacks to
				// zero, and marks this skill's status effect as negative until the power phase.
				m_isStunned = true;
				getOwner().setStepsRemaining(0);
				getOwner().setAttacksRemaining(0);
				getOwner().setRangedAttacksRemaining(0);
				setStatusEffectType(eStatusEffectType.eStatusEffectNegative);
			}
			
			base.onAnimationEvent(eventVar);
		}
		else
		{
			base.onAnimationEvent(eventVar);
		}
	}
	/// <summary>
	/// Entering the power phase clears the trip and restores the positive status effect; every
	/// other state only goes to the base handler.
	/// </summary>
	public override void onDungeonStateChangedTo(string stateName)
	{
		base.onDungeonStateChangedTo(stateName);
		
		if (stateName == DungeonStatePowerPhase.getNameStatic())
		{
			m_isStunned = false;
			setStatusEffectType(eStatusEffectType.eStatusEffectPositive);
		}
	}
	/// <summary>
	/// Overrides the base so this skill adds no modifier to any property.
	/// </summary>
	public override int getPropertyModifier(eCharacterProperty property)
	{
		return 0;
	}
	
	public int getAdditionalDamageDice()
	{
		return m_additionalDamageDice;
	}
}
