/*
 * Implements a web attack that first entangles its target, after which further attacks on that
 * target always hit. initialiseCombatResult decides hit and damage. onAnimationEvent turns the
 * first hit on an unwebbed target into the webbed status effect and clears the attack itself;
 * anything else goes to the base attack handling. applyCombatResult spends one attack and applies
 * poison before the base applies the result. The editor exporter and importer describe and map
 * four parameters.
 */
using System;
using ExtensionMethods;

public class UnitSkillWeb : IUnitSkillAttack
{
  /// <summary>
  /// Talent ID used both to add the webbed effect to a target and to test for it.
  /// </summary>
  public const int s_webbedEffectID = 663;

  public UnitSkillWeb(NSMutableDictionary dict) : base(dict)
  {
  }


  // Unit Talent Registration
  private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar( getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary );

	// Editor - Exporter
	public static NSDictionary getEditorExportDictionary()
	{
		// Editor description with four required parameters at pindex 0 to 3: two marked
		// "_Unused_", then animation and damage.
		NSMutableDictionary d = new NSMutableDictionary();

		d.setObjectforKey(getNameStatic(), "name");

		NSInt index = new NSInt(0);
		
		// Required
		{
			NSMutableDictionary required = new NSMutableDictionary();

			// Break Free
			{
				NSMutableDictionary param = new NSMutableDictionary();
				param.setObjectforKey("_Unused_",     "name");
				param.setObjectforKey("eg 1D6+S", "tooltip");
				param.setObjectforKey(NSNumber.numberWithInt((int)eExporterEditorType.eExporterString), "type");
				param.setObjectforKey(NSNumber.numberWithInt(index.value), "pindex");
				param.setObjectforKey(string.Empty,                       "sql");
				
				required.setObjectforKey(param, index.value.stringValue());
				++index.value; // index = 0
			}

			// Break Free Roll
			{
				NSMutableDictionary param = new NSMutableDictionary();
				param.setObjectforKey("_Unused_",     "name");
				param.setObjectforKey("Number to roll to break free", "tooltip");
				param.setObjectforKey(NSNumber.numberWithInt((int)eExporterEditorType.eExporterInt), "type");
				param.setObjectforKey(NSNumber.numberWithInt(index.value), "pindex");
				param.setObjectforKey(string.Empty,                       "sql");
				
				required.setObjectforKey(param, index.value.stringValue());
				++index.value; // index = 1
			}

			// Animation
			{
				NSMutableDictionary animation = new NSMutableDictionary();
				animation.setObjectforKey("Animation",   "name");
				animation.setObjectforKey("web",       "tooltip");
				animation.setObjectforKey(NSNumber.numberWithInt((int)eExporterEditorType.eExporterString), "type");
				animation.setObjectforKey(NSNumber.numberWithInt(index.value), "pindex");
				animation.setObjectforKey(string.Empty,           "sql");
				
				required.setObjectforKey(animation, index.value.stringValue());
				++index.value; // index = 2
			}
			// Damage
			{
				NSMutableDictionary damage = new NSMutableDictionary();
				damage.setObjectforKey("Damage", "name");
				damage.setObjectforKey("Use dicemaths", "tooltip");
				damage.setObjectforKey(NSNumber.numberWithInt((int)eExporterEditorType.eExporterString), "type");
				damage.setObjectforKey(NSNumber.numberWithInt(index.value), "pindex");
				damage.setObjectforKey(string.Empty, "sql");
				
				required.setObjectforKey(damage, index.value.stringValue());
				++index.value; // index = 3;
			}
			
			d.setObjectforKey(required, "required");
		}
		
		return d;
	}

	// Editor - Importer
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		// Maps p1 to p4 onto breakfree, breakfreerollrequired, animation and damage. A missing key
		// is simply left out, with no default.
		NSMutableDictionary dict = new NSMutableDictionary();
		NSObject temp = null;

		temp = (NSObject)sql.objectForKey("id");
		if (temp != null)
		{
			dict.setObjectforKey(temp, "id");
		}
		temp = (NSObject)sql.objectForKey(typeIdentifier);
		if (temp != null)
		{
			dict.setObjectforKey(temp, "type");
		}

		int current_index = 1;
		
		// Break Free Needed
		temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", current_index));
		if (temp != null)
		{
			dict.setObjectforKey(temp, "breakfree");
		}
		++current_index;

		// Break Free Roll
		temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", current_index));
		if (temp != null)
		{
			dict.setObjectforKey(temp, "breakfreerollrequired");
		}
		++current_index;
		
		// Animation
		temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", current_index));
		if (temp != null)
		{
			dict.setObjectforKey(temp, "animation");
		}
		++current_index;
		
		// Damage
		temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", current_index));
		if (temp != null)
		{
      dict.setObjectforKey(temp, "damage");
		}
		++current_index;
		
		return dict;
	}

  public static IUnitTalent create(NSMutableDictionary dict)
  {
    return new UnitSkillWeb(dict);
  }

	public static string getNameStatic() { return "web"; }
	public override string getNameIUnitTalent() { return getNameStatic(); }
	/// <summary>
	/// Matches "web", otherwise defers to the base attack skill.
	/// </summary>
	public override bool respondsToIUnitTalent( string typeName ) { if (typeName.Equals(getNameStatic())) return true; return base.respondsToIUnitTalent(typeName); }

	public override void Dispose()
	{
		base.Dispose();
	}
	
  public bool getTargetIsWebbed()
  {
    // True when the owner's current target carries the webbed effect; it reads
    // getOwner().getTarget(), so a target must be set.
    return !(getOwner().getTarget().getStatusEffectWithID(s_webbedEffectID) == null);
  }

  // Attack Behaviour
  public override int getHitRollRequired(Unit target)
  {
    int weaponSkill = getOwner().getProperty(eCharacterProperty.eWeaponSkill);
    int targetWeaponSkill = target.getProperty(eCharacterProperty.eWeaponSkill);
    // Starts from CombatResult's weapon-skill lookup and subtracts both the owner's hit modifier
    // and the target's modifier against attackers, so positive modifiers lower the roll needed.
    return (CombatResult.getHitRollRequired(weaponSkill, targetWeaponSkill) - getOwner().getPropertyModifier(eCharacterProperty.eHitModifier) - target.getAttackerPropertyModifier(eCharacterProperty.eHitModifier));
  }
  public override void initialiseCombatResult(CombatResult res, UnitTalentGetHit target)
  {
    res.m_hitRollRequired = getHitRollRequired ( target.getOwner() );
    res.m_hitRoll         = Dungeon.it().rollD6 ( );
    res.m_critical        = false;
    res.m_heartseekerTriggered = false;
    // Always a hit if web has already hit this target
    if ( ( isGuaranteedHit ( ) == true ) ||
         ( target.getOwner().getStatusEffectWithID       ( UnitSkillWeb.s_webbedEffectID ) != null) )
    {
      // This branch is checked before the 6, so a roll of 6 against a webbed target hits without
      // being marked critical.
      res.m_hit      = true;
    }
    else if ( res.m_hitRoll == 6 ) // Always hit on a 6, regardless
    {
      res.m_critical = true;
      res.m_hit      = true;
    }
    else
    {
      // For example, with 4 required a roll of 4 or 5 hits and a 3 misses.
      res.m_hit      = ( res.m_hitRoll >= res.m_hitRollRequired );
    }
    
    // Miss, finish here
    if ( res.m_hit == false )
    {
      return;
    }
    
    // Cache the animations
    target.getOwner().cacheAnimation ( "gethit" );
    target.getOwner().cacheAnimation ( "webbed" );
    
    // Otherwise, calculate the hits and damage
    int wounds = DiceMaths.it().getResultFromStringForUnit(getOwner(), getBaseDamage(), DiceRollMode.eDiceRollResult);
    
    // Damage comes from the dice-maths string returned by getBaseDamage, rolled for the owner.
    res.m_wounds = wounds;
      
    // Negative damage clamps to 0. Otherwise, wounds at or above the target's current wounds mark
    // a kill, for example 3 damage on a 3-wound target.
    if ( res.m_wounds < 0 )
    {
      res.m_wounds = 0;
    }
    else if ( ( res.m_wounds >= target.getWounds ( ) ) )
    {
      res.m_targetKilled = true;
    }
    res.rollForDodge();
    res.checkForCriticalDeath();
  }
  
  public override void applyCombatResult(CombatResult combat)
  {
    // Each applied result costs one attack before poison and the base handling.
    getOwner().setAttacksRemaining ( getOwner().getAttacksRemaining ( ) - 1 );
    applyPoison ( combat );
    base.applyCombatResult(combat);
  }

  // State
  public override void onAnimationEvent(AnimationEvent eventVar)
  {
    // We have not finished the web object
    if ( ( m_combatResult != null ) && ( m_combatResult.getHit() == true ) && ( getTargetIsWebbed() == false ) )
    {
      // Show the attack text
      CombatTextManager.it().triggerCombatTextUp(getTarget().getPosition(), 1.0f, UIColor.whiteColor, 1.0f, getDisplayName());
      
      // Add the webbed unit effect
      GlobalMembersDungeonHelper.createAndAddTalentToUnit ( getTarget(), s_webbedEffectID );
      // A hit on an unwebbed target becomes the web: the effect is added, the target turns to face
      // the owner, an attack is spent, and the attack is cleared here instead of passing to the
      // base.
      getTarget().forceFacing( GlobalMembersDungeonHelper.getFacing(getTarget(), getOwner ( ) ) );
      
      // Request the web animation - the web will stick as a talent but the result will be removed
      getTarget().requestAnimation ( "webbed", false, 1.0f);
      
      // No Attacks remaining, web the limb
      getOwner().setAttacksRemaining ( getOwner().getAttacksRemaining ( ) - 1 );
      // Since the combat result is not cleared by applyCombatResult call back manually
      CombatManager.it().clearAttack ( ref m_combatResult );
    }
    else
    {
      // Misses, results on already-webbed targets and a null combat result take the normal attack
      // path.
      base.onAnimationEvent ( eventVar ); 
    }
    // The target is cleared after every animation event, whichever branch ran.
    setTarget ( null );
  }
}
