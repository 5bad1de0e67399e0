/*
 * Defines a projectile spell that fires on an animation event when it has a target. It rolls to
 * hit against the target's level, picks one of six damage/projectile pairs at random, records the
 * hit or miss with the combat manager and launches the matching projectile. Its configuration
 * arrives as a dictionary whose d1–d6 and p1–p6 entries the constructor copies into two parallel
 * arrays. convertSQLDictionaryToGameDictionary builds that dictionary from positional SQL columns,
 * and getEditorExportDictionary describes the same slots to the editor. After one shot the target
 * is cleared, so the next animation event ends the skill and pops it from the owner's state stack.
 */
using UnityEngine;
using System;
using ExtensionMethods;

/// <summary>
/// The six slots are indexed 0 to 5 in the arrays but keyed 1 to 6 in the configuration dictionary,
/// and slot i of m_damage always pairs with slot i of m_projectile.
/// </summary>
public class UnitSkillBrainBursta : UnitSkillProjectileMagic
{
	private enum eDamageType : int
	{
		/// <summary>
		/// This value sizes both arrays and bounds the constructor loop. The editor export and SQL
		/// conversion list their six pairs by hand, so changing it alone does not add or remove
		/// editor fields or columns.
		/// </summary>
		eDamageTypeMax = 6,
	}
	
	/// <summary>
	/// Dice expressions that DiceMaths evaluates against the current target when a shot hits.
	/// </summary>
	private string[] m_damage = new string[(int)eDamageType.eDamageTypeMax];
	/// <summary>
	/// Projectile identifiers passed to ProjectileManager.triggerProjectile, chosen by the same
	/// random index as the damage entry.
	/// </summary>
	private string[] m_projectile = new string[(int)eDamageType.eDamageTypeMax];
	
	public UnitSkillBrainBursta(NSMutableDictionary dict) : base(dict)
	{
		for(int i = 0; i < (int)eDamageType.eDamageTypeMax; i++)
		{
			// Keys are 1-based, so i = 0 reads "d1" and i = 5 reads "d6". An absent key leaves the
			// slot null, because the conversion below skips columns it cannot find.
			m_damage[i] = (string)dict.objectForKey(NSString.stringWithFormat("d%i",i + 1));
			m_projectile[i] = (string)dict.objectForKey(NSString.stringWithFormat("p%i",i + 1));
		}
	}

    #region IUnitTalent
	
    /// <summary>
    /// Registrar object that creates this skill type.
    /// </summary>
	
	static private IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(
	                                                                           getNameStatic(), 
                                                                               new IUnitTalentCreationFunction(create),
                                                                               new EditorExportFunction(getEditorExportDictionary),
                                                                               new EditorImportFunction(convertSQLDictionaryToGameDictionary)
	                                                                          );

    /// <summary>
    /// To support the EditorExport system, returns an NSDictionary describing the variables used by this object
    /// </summary>
    /// <returns>
    /// The editor export dictionary.
    /// </returns>

	public static NSDictionary getEditorExportDictionary()
	{
		// The result holds "name" with the type identifier and "required", which maps each field's
		// pindex as a string to its description. It also holds an "optional" entry, which is
		// empty.
		NSMutableDictionary result = new NSMutableDictionary();
		result.setObjectforKey(getNameStatic(), "name");
		
		// varID serves as both the pindex and the key in reqVars, so the block order fixes each
		// field's position. Animation is 0, Damage n is 2n-1 and Projectile n is 2n; for example,
		// Damage 6 is 11 and Projectile 6 is 12.
		int varID = 0;
		NSMutableDictionary reqVars = new NSMutableDictionary();
		
		{
			// Field pindex 0 is the value the SQL conversion reads from column p1 and stores under
			// "animation".
			NSMutableDictionary dictionary = new NSMutableDictionary();
			
			dictionary.setObjectforKey("Animation", "name");
			dictionary.setObjectforKey("", "tooltip");
			dictionary.setObjectforKey(new NSNumber((int)IUnitTalent.varType.kStringType), "type");
			dictionary.setObjectforKey(new NSNumber(varID), "pindex");
			dictionary.setObjectforKey("", "sql");
			
			reqVars.setObjectforKey(dictionary, new NSNumber(varID).stringValue());
			++varID;
		}
		
		{
			// Each damage field is a dice expression evaluated relative to the target, as its
			// tooltip says, and onAnimationEvent uses it only on a hit.
			NSMutableDictionary dictionary = new NSMutableDictionary();
			
			dictionary.setObjectforKey("Damage 1", "name");
			dictionary.setObjectforKey("Dicemaths relative to target", "tooltip");
			dictionary.setObjectforKey(new NSNumber((int)IUnitTalent.varType.kStringType), "type");
			dictionary.setObjectforKey(new NSNumber(varID), "pindex");
			dictionary.setObjectforKey("", "sql");
			
			reqVars.setObjectforKey(dictionary, new NSNumber(varID).stringValue());
			++varID;
		}
		
		{
			NSMutableDictionary dictionary = new NSMutableDictionary();
			
			dictionary.setObjectforKey("Projectile 1", "name");
			dictionary.setObjectforKey("", "tooltip");
			dictionary.setObjectforKey(new NSNumber((int)IUnitTalent.varType.kStringType), "type");
			dictionary.setObjectforKey(new NSNumber(varID), "pindex");
			dictionary.setObjectforKey("", "sql");
			
			reqVars.setObjectforKey(dictionary, new NSNumber(varID).stringValue());
			++varID;
		}
		
		
		{
			NSMutableDictionary dictionary = new NSMutableDictionary();
			
			dictionary.setObjectforKey("Damage 2", "name");
			dictionary.setObjectforKey("Dicemaths relative to target", "tooltip");
			dictionary.setObjectforKey(new NSNumber((int)IUnitTalent.varType.kStringType), "type");
			dictionary.setObjectforKey(new NSNumber(varID), "pindex");
			dictionary.setObjectforKey("", "sql");
			
			reqVars.setObjectforKey(dictionary, new NSNumber(varID).stringValue());
			++varID;
		}

		
		{
			NSMutableDictionary dictionary = new NSMutableDictionary();
			
			dictionary.setObjectforKey("Projectile 2", "name");
			dictionary.setObjectforKey("", "tooltip");
			dictionary.setObjectforKey(new NSNumber((int)IUnitTalent.varType.kStringType), "type");
			dictionary.setObjectforKey(new NSNumber(varID), "pindex");
			dictionary.setObjectforKey("", "sql");
			
			reqVars.setObjectforKey(dictionary, new NSNumber(varID).stringValue());
			++varID;
		}
		
		{
			NSMutableDictionary dictionary = new NSMutableDictionary();
			
			dictionary.setObjectforKey("Damage 3", "name");
			dictionary.setObjectforKey("Dicemaths relative to target", "tooltip");
			dictionary.setObjectforKey(new NSNumber((int)IUnitTalent.varType.kStringType), "type");
			dictionary.setObjectforKey(new NSNumber(varID), "pindex");
			dictionary.setObjectforKey("", "sql");
			
			reqVars.setObjectforKey(dictionary, new NSNumber(varID).stringValue());
			++varID;
		}
		
		
		{
			NSMutableDictionary dictionary = new NSMutableDictionary();
			
			dictionary.setObjectforKey("Projectile 3", "name");
			dictionary.setObjectforKey("", "tooltip");
			dictionary.setObjectforKey(new NSNumber((int)IUnitTalent.varType.kStringType), "type");
			dictionary.setObjectforKey(new NSNumber(varID), "pindex");
			dictionary.setObjectforKey("", "sql");
			
			reqVars.setObjectforKey(dictionary, new NSNumber(varID).stringValue());
			++varID;
		}
		
		
		{
			NSMutableDictionary dictionary = new NSMutableDictionary();
			
			dictionary.setObjectforKey("Damage 4", "name");
			dictionary.setObjectforKey("Dicemaths relative to target", "tooltip");
			dictionary.setObjectforKey(new NSNumber((int)IUnitTalent.varType.kStringType), "type");
			dictionary.setObjectforKey(new NSNumber(varID), "pindex");
			dictionary.setObjectforKey("", "sql");
			
			reqVars.setObjectforKey(dictionary, new NSNumber(varID).stringValue());
			++varID;
		}
		
		
		{
			NSMutableDictionary dictionary = new NSMutableDictionary();
			
			dictionary.setObjectforKey("Projectile 4", "name");
			dictionary.setObjectforKey("", "tooltip");
			dictionary.setObjectforKey(new NSNumber((int)IUnitTalent.varType.kStringType), "type");
			dictionary.setObjectforKey(new NSNumber(varID), "pindex");
			dictionary.setObjectforKey("", "sql");
			
			reqVars.setObjectforKey(dictionary, new NSNumber(varID).stringValue());
			++varID;
		}
		
		{
			NSMutableDictionary dictionary = new NSMutableDictionary();
			
			dictionary.setObjectforKey("Damage 5", "name");
			dictionary.setObjectforKey("Dicemaths relative to target", "tooltip");
			dictionary.setObjectforKey(new NSNumber((int)IUnitTalent.varType.kStringType), "type");
			dictionary.setObjectforKey(new NSNumber(varID), "pindex");
			dictionary.setObjectforKey("", "sql");
			
			reqVars.setObjectforKey(dictionary, new NSNumber(varID).stringValue());
			++varID;
		}
		
		
		{
			NSMutableDictionary dictionary = new NSMutableDictionary();
			
			dictionary.setObjectforKey("Projectile 5", "name");
			dictionary.setObjectforKey("", "tooltip");
			dictionary.setObjectforKey(new NSNumber((int)IUnitTalent.varType.kStringType), "type");
			dictionary.setObjectforKey(new NSNumber(varID), "pindex");
			dictionary.setObjectforKey("", "sql");
			
			reqVars.setObjectforKey(dictionary, new NSNumber(varID).stringValue());
			++varID;
		}
		
		
		{
			NSMutableDictionary dictionary = new NSMutableDictionary();
			
			dictionary.setObjectforKey("Damage 6", "name");
			dictionary.setObjectforKey("Dicemaths relative to target", "tooltip");
			dictionary.setObjectforKey(new NSNumber((int)IUnitTalent.varType.kStringType), "type");
			dictionary.setObjectforKey(new NSNumber(varID), "pindex");
			dictionary.setObjectforKey("", "sql");
			
			reqVars.setObjectforKey(dictionary, new NSNumber(varID).stringValue());
			++varID;
		}
		
		
		{
			NSMutableDictionary dictionary = new NSMutableDictionary();
			
			dictionary.setObjectforKey("Projectile 6", "name");
			dictionary.setObjectforKey("", "tooltip");
			dictionary.setObjectforKey(new NSNumber((int)IUnitTalent.varType.kStringType), "type");
			dictionary.setObjectforKey(new NSNumber(varID), "pindex");
			dictionary.setObjectforKey("", "sql");
			
			reqVars.setObjectforKey(dictionary, new NSNumber(varID).stringValue());
			++varID;
		}

		// Thirteen required string fields in total, pindex 0 through 12, in alternating
		// damage/projectile order after Animation.
		result.setObjectforKey(reqVars, "required");
		
		NSMutableDictionary optVars = new NSMutableDictionary();
		// No optional fields are described here. The shotcount, hitchance, targetfriends and
		// targetenemies keys that the SQL conversion always fills with defaults do not appear in
		// this export.
		result.setObjectforKey(optVars, "optional");
		
		return result;
	}

    /// <summary>
    /// Provides the conversion dictionary that converts SQL variable names into configuration dictionary names so the
    /// correct game object can be created
    /// </summary>
    /// <returns>
    /// The converted SQL dictionary.
    /// </returns>
    /// <param name='sql'>
    /// Sql.
    /// </param>
	
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		// SQL columns are positional: column p(n) holds the editor field with pindex n-1. Columns
		// p1 to p13 become animation, d1, p1, d2, …, p6, and p14 to p17 become shotcount,
		// hitchance, targetfriends and targetenemies.
		NSMutableDictionary res = new NSMutableDictionary();
		
		if(sql.objectForKey("id") != null)
			res.setObjectforKey(sql.objectForKey("id"), "id");
		// The type value is read from whichever column name the caller passes as typeIdentifier.
		if(sql.objectForKey(typeIdentifier) != null)
			res.setObjectforKey(sql.objectForKey(typeIdentifier), "type");
		
		int iter_sql = 1;
		
		// Among the first thirteen columns, an absent one is skipped rather than defaulted, so the
		// constructor later finds null in that slot.
		if(sql.objectForKey(NSString.stringWithFormat("p%i",iter_sql))!=null)
			res.setObjectforKey(sql.objectForKey(NSString.stringWithFormat("p%i",iter_sql)), "animation");
		++iter_sql;

		if(sql.objectForKey(NSString.stringWithFormat("p%i",iter_sql))!=null)
            res.setObjectforKey(sql.objectForKey(NSString.stringWithFormat("p%i", iter_sql)), "d1");
		++iter_sql;
        
		// SQL column p3 is stored under the game key "p1". Both sides use p-prefixed names with
		// different meanings, so SQL column pN is not game key pN.
		if(sql.objectForKey(NSString.stringWithFormat("p%i",iter_sql))!=null)
			res.setObjectforKey(sql.objectForKey(NSString.stringWithFormat("p%i",iter_sql)), "p1");
		++iter_sql;
		
		if(sql.objectForKey(NSString.stringWithFormat("p%i",iter_sql))!=null)
            res.setObjectforKey(sql.objectForKey(NSString.stringWithFormat("p%i", iter_sql)), "d2");
		++iter_sql;
		
		if(sql.objectForKey(NSString.stringWithFormat("p%i",iter_sql))!=null)
			res.setObjectforKey(sql.objectForKey(NSString.stringWithFormat("p%i",iter_sql)), "p2");
		++iter_sql;
	
		if(sql.objectForKey(NSString.stringWithFormat("p%i",iter_sql))!=null)
           res.setObjectforKey(sql.objectForKey(NSString.stringWithFormat("p%i", iter_sql)), "d3");
		++iter_sql;
		
		if(sql.objectForKey(NSString.stringWithFormat("p%i",iter_sql))!=null)
			res.setObjectforKey(sql.objectForKey(NSString.stringWithFormat("p%i",iter_sql)), "p3");
		++iter_sql;
		
		if(sql.objectForKey(NSString.stringWithFormat("p%i",iter_sql))!=null)
            res.setObjectforKey(sql.objectForKey(NSString.stringWithFormat("p%i", iter_sql)), "d4");
		++iter_sql;
		
		if(sql.objectForKey(NSString.stringWithFormat("p%i",iter_sql))!=null)
			res.setObjectforKey(sql.objectForKey(NSString.stringWithFormat("p%i",iter_sql)), "p4");
		++iter_sql;
		
		if(sql.objectForKey(NSString.stringWithFormat("p%i",iter_sql))!=null)
            res.setObjectforKey(sql.objectForKey(NSString.stringWithFormat("p%i", iter_sql)), "d5");
		++iter_sql;
		
		if(sql.objectForKey(NSString.stringWithFormat("p%i",iter_sql))!=null)
			res.setObjectforKey(sql.objectForKey(NSString.stringWithFormat("p%i",iter_sql)), "p5");
		++iter_sql;
		
		if(sql.objectForKey(NSString.stringWithFormat("p%i",iter_sql))!=null)
            res.setObjectforKey(sql.objectForKey(NSString.stringWithFormat("p%i", iter_sql)), "d6");
		++iter_sql;
		
		if(sql.objectForKey(NSString.stringWithFormat("p%i",iter_sql))!=null)
			res.setObjectforKey(sql.objectForKey(NSString.stringWithFormat("p%i",iter_sql)), "p6");
		++iter_sql;

		// From here on, an absent column or an empty string is replaced by a float NSNumber
		// default, so all four keys are always present. For example, an empty p14 yields shotcount
		// 1.
		NSObject shotCount = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",iter_sql));
		if(shotCount==null || (typeof(string).IsInstanceOfType(shotCount.GetObject()) && shotCount.GetObject().Equals("")))
			shotCount = (NSObject)NSNumber.numberWithFloat(1f);
		res.setObjectforKey(shotCount, "shotcount");
		++iter_sql;
		
		// hitchance defaults to 0 when column p15 is absent or empty.
		NSObject hitChance = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",iter_sql));
		if(hitChance==null || (typeof(string).IsInstanceOfType(hitChance.GetObject()) && hitChance.GetObject().Equals("")))
			hitChance = (NSObject)NSNumber.numberWithFloat(0f);
		res.setObjectforKey(hitChance, "hitchance");
		++iter_sql;
		
		// targetfriends defaults to 0 when column p16 is absent or empty.
		NSObject targetFriends = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",iter_sql));
		if(targetFriends==null || (typeof(string).IsInstanceOfType(targetFriends.GetObject()) && targetFriends.GetObject().Equals("")))
			targetFriends = (NSObject)NSNumber.numberWithFloat(0f);
		res.setObjectforKey(targetFriends, "targetfriends");
		++iter_sql;
		
		// targetenemies defaults to 1, so an unset row gets targetfriends 0 and targetenemies 1.
		NSObject targetEnemies = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",iter_sql));
		if(targetEnemies==null || (typeof(string).IsInstanceOfType(targetEnemies.GetObject()) && targetEnemies.GetObject().Equals("")))
			targetEnemies = (NSObject)NSNumber.numberWithFloat(1f);
		res.setObjectforKey(targetEnemies, "targetenemies");
		++iter_sql;
		
		return res;
	}
	
    /// <summary>
    /// Function called by the executable / factory responsible for creation of new objects of this type.
    /// </summary>
    /// <param name="dict">
    /// Configuration data.
    /// </param>
    /// <returns>
    /// An object of this type.
    /// </returns>
	
	public static IUnitTalent create(NSMutableDictionary dict)
	{
		// Factory used by the registrar; dict is expected in the shape produced by
		// convertSQLDictionaryToGameDictionary.
		return new UnitSkillBrainBursta(dict);
	}

    /// <summary>
    /// Static function to gain access to the type's unique identifier.
    /// </summary>
    /// <returns>
    /// The name static.
    /// </returns>
	
	public static string getNameStatic()
	{
		// This identifier keys the registrar, fills the export "name" and is what
		// respondsToIUnitTalent matches against.
		return "brain_bursta";
	}
	
	public override string getNameIUnitTalent()
	{
		return getNameStatic();
	}

    /// <summary>
    /// callback executed on this object when a visitor-traversal of the unit's components search for components
    /// that support a given name.
    /// </summary>
    /// <returns>
    /// true if this class wants to be notified about one of its parents' events with the given string name
    /// </returns>
    /// <param name='typeName'>
    /// Type name.
    /// </param>
	
	override public bool respondsToIUnitTalent(string typeName)
	{
		// An exact, case-sensitive match on this type's name returns true; every other name is
		// passed to IUnitTalentRespondsToIUnitTalent.
		if(typeName.Equals(getNameStatic()))
			return true;
		else
			return IUnitTalentRespondsToIUnitTalent(typeName);
	}
	
    /// <summary>
    /// Destructor.
    /// </summary>
	
	override public void Dispose()
	{
		base.Dispose();
	}
	
	#endregion
	
	#region UnitState
	
	/// <summary>
	/// Hook up function for animation callbacks to do post / pre processing
	/// </summary>
	/// <param name='eventVar'>
	/// the animation event variable
	/// </param>
	
	override public void onAnimationEvent(AnimationEvent eventVar)
	{
		// The target acts as a phase flag: a set target means fire now, and clearing it after the
		// shot sends the next animation event to the else branch.
		if(getTarget()!=null)
		{
            CombatResult result = null;
            UnitTalentGetHit talent = getTarget().getGetHitTalent();
			// The threshold rises with target level. Level 3 gives hitChance 4, so a roll of 3
			// misses and a roll of 4 hits. If rollDice(2, 6) totals two six-sided dice, a target
			// of level 12 or more can never be hit.
			int hitChance = getTarget().getLevel() + 1;
			int roll = Dungeon.it().rollDice(2, 6);
			// Subtracting 1 turns a die result of 1 to 6 into an index of 0 to 5. The same index
			// selects both the damage expression and the projectile, whether the shot hits or
			// misses.
			int damageType = Dungeon.it().rollD6()-1;

			if(roll >= hitChance)
			{
				// The damage expression is evaluated for the target, and the resulting number is
				// what registerMagicAttack receives as the bonus.
				int bonus = DiceMaths.it().getResultFromStringForUnit(getTarget(), m_damage[damageType], DiceRollMode.eDiceRollResult);
                result = CombatManager.it().registerMagicAttack(this, talent, bonus);
			}
            else
            {
                // A miss still produces a CombatResult carrying the localised miss text, so the
                // projectile below is launched in both cases.
                result = CombatManager.it().registerMagicMiss(this, talent, Localisation.GetLocalisedString("LOC_MISS"), UIColor.whiteColor);
            }

            // The combat result travels with the projectile data, together with the target's
            // position at the moment of firing.
            ProjectileData projectileData = new ProjectileData(getTarget().getPosition(),result);
            // The launch point is the owner's projectile node with its z component set to zero
            // before triggering.
            Vector4 projectilePosition = getOwner().getProjectileNodePosition();
            projectilePosition.z = 0;
            ProjectileManager.it().triggerProjectile(m_projectile[damageType], projectilePosition, projectileData);
			
			// Clearing the target limits each cast to one shot; the next animation event finishes
			// the skill instead of firing again.
			setTarget(null);
		}
		else
		{
			// onMechanicPerformed runs while this state is still on the owner's stack, and only
			// then is the state popped.
			onMechanicPerformed();
			getOwner().popState(this);	
		}
	}
	
	#endregion
}
