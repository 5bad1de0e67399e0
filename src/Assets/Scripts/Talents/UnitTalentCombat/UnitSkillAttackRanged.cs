/// <summary>
/// Resolves a line-of-sight ranged attack, from dice rolls through to a launched projectile. Once a
/// target is chosen, onPop pushes the skill back as the owner's state and turns the owner to face
/// the target. The animation's first event then launches a projectile carrying the pending combat
/// result and clears the target, and the next event pops the state. initialiseCombatResult works
/// out hit, critical, wounds and kill from ballistic skill, dice expressions, strength and the
/// target's protection. applyCombatResult spends a ranged attack and applies poison and quiver
/// effects before the shared handling. The static members register the talent and translate editor
/// columns p1 to p10, supplying defaults for the optional ones.
/// </summary>
public class UnitSkillAttackRanged : IUnitSkillAttack
{
	/// <summary>
	/// Name passed to ProjectileManager at launch. It comes from "projectile", which the SQL
	/// conversion fills with a fixed default name when the column is blank.
	/// </summary>
	private string m_projectileName;
	/// <summary>
	/// Dice text used on a natural 6. It comes from "nat6damage", which the SQL conversion defaults
	/// to an empty string.
	/// </summary>
	private string m_natural6HitBonusDamage;

	public UnitSkillAttackRanged (NSMutableDictionary dict) : base(dict)
	{
		m_projectileName = (string)dict.objectForKey("projectile");
		m_natural6HitBonusDamage = (string)dict.objectForKey("nat6damage");
		// Targets are chosen by line of sight, and isValidTarget additionally excludes near units.
		setTargettingType(eTargettingType.eTargettingLos);
		// Base gold multiplier copied into every combat result. A gold-finder talent can scale it
		// further in initialiseCombatResult.
		setGoldFromKillsMultiplier(1.0f);
	}
	
	// *** REQUIRED for auto-factory add object on UnitTalent ***
	/// Responsible for text entry on Editor Export
	/// 'required' map<stringIndex, [pname: "Range", tool:"ranges 0-5", type:integer, pindex:0]>
	/// 'optional' map<string, [pname: "Variable 1", tool:"tooltip1", type:float]>
	private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), new IUnitTalentCreationFunction(create), new EditorExportFunction(getEditorExportDictionary), new EditorImportFunction(convertSQLDictionaryToGameDictionary));

	/// <summary>
	/// Lists four required and six optional editor fields. index is not reset between the two maps,
	/// so required pindex runs 0 to 3 and optional runs 4 to 9, lining up with SQL columns p1 to
	/// p10.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary ret = new NSMutableDictionary();
		ret.setObjectforKey(getNameStatic(), "name");
		int index = 0;
		NSMutableDictionary required = new NSMutableDictionary();
		{
			{
				NSMutableDictionary temp = new NSMutableDictionary ();
				temp.setObjectforKey("Animation", "name");
				temp.setObjectforKey("eg 'shoot_bow'", "tooltip");
				temp.setObjectforKey(NSNumber.numberWithInt(2), "type");
				temp.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
				temp.setObjectforKey("", "sql");
				required.setObjectforKey(temp, NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary temp = new NSMutableDictionary ();
				temp.setObjectforKey("Base damage", "name");
				temp.setObjectforKey("dice maths", "tooltip");
				temp.setObjectforKey(NSNumber.numberWithInt(2), "type");
				temp.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
				temp.setObjectforKey("", "sql");
				required.setObjectforKey(temp, NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary temp = new NSMutableDictionary ();
				temp.setObjectforKey("Target effect", "name");
				temp.setObjectforKey("eg 'target'", "tooltip");
				temp.setObjectforKey(NSNumber.numberWithInt(2), "type");
				temp.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
				temp.setObjectforKey("", "sql");
				required.setObjectforKey(temp, NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary temp = new NSMutableDictionary ();
				temp.setObjectforKey("Selected target effect", "name");
				temp.setObjectforKey("eg 'targetbright'", "tooltip");
				temp.setObjectforKey(NSNumber.numberWithInt(2), "type");
				temp.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
				temp.setObjectforKey("", "sql");
				required.setObjectforKey(temp, NSNumber.numberWithInt(index).stringValue());
				index++;
			}

			ret.setObjectforKey(required, "required");
		}
		{
			NSMutableDictionary optional = new NSMutableDictionary();
			{
				NSMutableDictionary temp = new NSMutableDictionary ();
				temp.setObjectforKey("Strength multiplier", "name");
				temp.setObjectforKey("damage = (strength * this) + base damage", "tooltip");
				temp.setObjectforKey(NSNumber.numberWithInt(0), "type");
				// index carries on from 4 here, so Strength multiplier is pindex 4 and is stored
				// under key "4".
				temp.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
				temp.setObjectforKey("", "sql");
				optional.setObjectforKey(temp, NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary temp = new NSMutableDictionary ();
				temp.setObjectforKey("Ignore armour", "name");
				temp.setObjectforKey("How much armour to ignore", "tooltip");
				temp.setObjectforKey(NSNumber.numberWithInt(0), "type");
				temp.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
				temp.setObjectforKey("", "sql");
				optional.setObjectforKey(temp, NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary temp = new NSMutableDictionary ();
				temp.setObjectforKey("Additional kills", "name");
				temp.setObjectforKey("NYI: Passes through people", "tooltip");
				temp.setObjectforKey(NSNumber.numberWithInt(0), "type");
				temp.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
				temp.setObjectforKey("", "sql");
				optional.setObjectforKey(temp, NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary temp = new NSMutableDictionary ();
				temp.setObjectforKey("Damage Dice Multiplier", "name");
				temp.setObjectforKey("1D6 = XD6", "tooltip");
				temp.setObjectforKey(NSNumber.numberWithInt(0), "type");
				temp.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
				temp.setObjectforKey("", "sql");
				optional.setObjectforKey(temp, NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary temp = new NSMutableDictionary ();
				temp.setObjectforKey("Projectile name", "name");
				temp.setObjectforKey("", "tooltip");
				temp.setObjectforKey(NSNumber.numberWithInt(2), "type");
				temp.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
				temp.setObjectforKey("", "sql");
				optional.setObjectforKey(temp, NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary temp = new NSMutableDictionary ();
				// The tooltip's format matters because initialiseCombatResult combines this text
				// with the wound roll on a critical.
				temp.setObjectforKey("Natural 6 damage", "name");
				temp.setObjectforKey("This gets appended to the base damage.  \'+1D6\' or \'*2\', not JUST \'1D6\' etc", "tooltip");
				temp.setObjectforKey(NSNumber.numberWithInt(2), "type");
				temp.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
				temp.setObjectforKey("", "sql");
				optional.setObjectforKey(temp, NSNumber.numberWithInt(index).stringValue());
				index++;
			}

			
			ret.setObjectforKey(optional, "optional");
		}
		return ret;
	}
	
	/**
	 * Responsible for converting an SQL dictionary into a GameDictionary
	 * 
	 * eg, SQL uses p1.. pN for their generic properties, whereas game uses names for the SPECIFIC properties
	 */ 
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary ret = new NSMutableDictionary ();
		{
			NSObject temp = sql.objectForKey("id");
			if(temp != null)
				ret.setObjectforKey(temp, "id");
		}
		{
			NSObject temp = sql.objectForKey(typeIdentifier);
			if(temp != null)
				ret.setObjectforKey(temp, "type");
		}
		int index = 1;
		{
			
			NSObject temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
			if(temp != null)
				ret.setObjectforKey(temp, "animation");
			index++;
		}
		{
			NSObject temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
			if(temp != null)
				ret.setObjectforKey(temp, "damage");
			index++;
		}
		{
			NSObject temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
			if(temp != null)
				ret.setObjectforKey(temp, "targeteffect");
			index++;
		}
		{
			NSObject temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
			if(temp != null)
				ret.setObjectforKey(temp, "selectedtargeteffect");
			index++;
		}
		{
			// A blank or missing strength multiplier becomes 0, so the damage gets no strength
			// term.
			NSObject temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
			if((temp == null) ||
			   (temp.GetObject() is string && temp.GetObject().Equals("")))
			{
				temp = (NSObject)new DictionaryValueItem(NSNumber.numberWithFloat(0.0f));
			}
			ret.setObjectforKey(temp, "strength");
			index++;
		}
		{
			NSObject temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
			if((temp == null) ||
			   (temp.GetObject() is string && temp.GetObject().Equals("")))
			{
				temp = (NSObject)new DictionaryValueItem(NSNumber.numberWithFloat(0.0f));
			}
			ret.setObjectforKey(temp, "ignorearmour");
			index++;
		}
		{
			NSObject temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
			if((temp == null) ||
			   (temp.GetObject() is string && temp.GetObject().Equals("")))
			{
				temp = (NSObject)new DictionaryValueItem(NSNumber.numberWithFloat(0.0f));
			}
			ret.setObjectforKey(temp, "extrakills");
			index++;
		}
		{
			NSObject temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
			if((temp == null) ||
			   (temp.GetObject() is string && temp.GetObject().Equals("")))
			{
				// The dice multiplier defaults to 1 rather than 0, leaving the base dice
				// unmultiplied.
				temp = (NSObject)new DictionaryValueItem(NSNumber.numberWithFloat(1.0f));
			}
			ret.setObjectforKey(temp, "damagedicemultiplier");
			index++;
		}
		{
			NSObject temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
			if((temp == null) ||
			   (temp.GetObject() is string && temp.GetObject().Equals("")))
			{
				// A blank projectile falls back to a fixed name, so the constructor always has a
				// name to pass to ProjectileManager.
				temp = (NSObject)new DictionaryValueItem("placeholderproj");
			}
			ret.setObjectforKey(temp, "projectile");
			index++;
		}
		{
			NSObject temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
			if((temp == null) ||
			   (temp.GetObject() is string && temp.GetObject().Equals("")))
			{
				temp = (NSObject)new DictionaryValueItem("");
			}
			ret.setObjectforKey(temp, "nat6damage");
			index++;
		}
		
		return ret;
	}

	public new static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitSkillAttackRanged (dict);
	}
	
	public new static string getNameStatic()
	{
		return "attack_ranged";
	}
	
	// *** END ***
	
	public override string getNameIUnitTalent()
	{
		return getNameStatic();
	}
	
	/// <summary>
	/// Matches its own name; any other name is passed to IUnitTalentRespondsToIUnitTalent.
	/// </summary>
	public override bool respondsToIUnitTalent(string typeName)
	{
		if(typeName.Equals(getNameStatic()))
			return true;
		return IUnitTalentRespondsToIUnitTalent(typeName);
	}

	public override void Dispose (){
		base.Dispose ();
	}

	/// <summary>
	/// AI owners lose any remaining attacks after this pop. If a target was picked, the skill
	/// pushes itself back as the owner's state to play the attack and turns the owner to face the
	/// target. With no target, the state is simply left.
	/// </summary>
	public override void onPop()
	{
		base.onPop();

		if(getOwner().getPlayerType() == ePlayerType.ePlayerAI)
		{
			getOwner().setAttacksRemaining(0);
		}
		
		if(getTarget() != null)
		{
			getOwner().pushState(this);
			getOwner().setTargetFacing(GlobalMembersDungeonHelper.getFacing(getOwner(), getTarget()));
		}
	}
	
	public override void onAnimationEvent(AnimationEvent eventVar)
	{
		// Two events are expected per shot. The first, while a combat result is pending, launches
		// the projectile and clears the result and target. The next, with the result already
		// cleared, pops the state.
		if(m_combatResult != null)
		{
			ProjectileData pd = new ProjectileData(getTarget().getPosition(), m_combatResult);
			
			// The launch point is the owner's projectile node, flattened to z = 0.
			UnityEngine.Vector4 pos = getOwner().getProjectileNodePosition();
			pos.z = 0.0f;
			ProjectileManager.it().triggerProjectile(m_projectileName, pos, pd);
			m_combatResult = null;
			setTarget(null);
		}
		else
		{
			getOwner().popState(this);
		}
	}
	
	/// <summary>
	/// Lower is easier: ballistic skill minus the owner's ranged-hit modifier minus the target's
	/// modifier against attackers. Example: skill 4, owner modifier 1 and target modifier 0 give 3,
	/// so a roll of 3 or more hits.
	/// </summary>
	public override int getHitRollRequired(Unit target)
	{
		return getOwner().getProperty(eCharacterProperty.eBallisticSkill) -
			getOwner().getPropertyModifier(eCharacterProperty.eRangedHitModifier) -
				target.getAttackerPropertyModifier(eCharacterProperty.eRangedHitModifier);
	}
	
	public override void initialiseCombatResult(CombatResult res, UnitTalentGetHit target)
	{
		// The gold multiplier starts from this skill's value (1.0 from the constructor) and is
		// multiplied by a gold finder's value after the finder rolls.
		res.m_goldMultiplier = this.getGoldFromKillsMultiplier();
		UnitTalentGoldFinder finder = (UnitTalentGoldFinder)getOwner().getTalent(UnitTalentGoldFinder.getNameStatic());
		
		if(finder != null)
		{
			finder.rollForMechanic();
			res.m_goldMultiplier *= finder.getGoldMultiplier();
		}
		
		res.m_hitRollRequired = getHitRollRequired(target.getOwner());
		res.m_hitRoll = Dungeon.it().rollD6();
		res.m_critical = false;
		res.m_heartseekerTriggered = false;
		// A guaranteed hit, or a target carrying the fully-aware status, hits without checking the
		// roll and never counts as critical, even on a 6.
		if(isGuaranteedHit() || (target.getOwner().getStatusEffectWithID(AutoStatusEffectID.eFullyAware) != null))
		{
			res.m_hit = true;
		}
		else
		{
			// Otherwise a 1 always misses and a 6 always hits as a critical, whatever is required.
			// Rolls of 2 to 5 need at least m_hitRollRequired, so a requirement of 7 lets only a 6
			// hit.
			if(res.m_hitRoll == 1)
			{
				res.m_hit = false;
			}
			else if(res.m_hitRoll == 6)
			{
				res.m_critical = true;
				res.m_hit = true;
			}
			else
			{
				res.m_hit = (res.m_hitRoll >= res.m_hitRollRequired) ? true : false;
			}
		}
		if(res.m_hit)
		{
			// Wounds start from the base damage dice expression plus flat bonus damage.
			int woundRoll = DiceMaths.it().getResultFromString(getBaseDamage(), DiceRollMode.eDiceRollResult) + getBonusDamage();
			if(res.m_critical)
			{
				// On a critical, DiceMaths evaluates a new expression built from woundRoll and the
				// natural-6 text, and the result replaces woundRoll.
				string p6Damage = NSString.stringWithFormat("%i%", woundRoll, m_natural6HitBonusDamage);
				woundRoll = DiceMaths.it().getResultFromString(p6Damage, DiceRollMode.eDiceRollResult);
			}
			
			// The strength term is added after any critical: strength multiplier times the owner's
			// strength.
			res.m_wounds = woundRoll + (this.getStrengthMultiplier() * getOwner().getProperty(eCharacterProperty.eStrength));
			
			{
				// The quiver adjusts the result before protection reduces the wounds.
				UnitTalentQuiver quiverTalent = (UnitTalentQuiver)getOwner().getTalent( UnitTalentQuiver.getNameStatic() );
				
				if (quiverTalent != null)
				{
					quiverTalent.initialiseQuiverEffect(res);
				}
				
			}
			
			Unit targetOwner = target.getOwner();
			// Protection combines two parts, each clamped at 0. The first is toughness without
			// armour less getIgnoresToughness. The second is the armour portion (toughness with
			// armour minus toughness without) less getIgnoresArmour.
			int armourProt = (targetOwner.getToughnessExcludingArmour() - getIgnoresToughness());
			if(armourProt < 0)
				armourProt = 0;
			
			int toughnessProt = (targetOwner.getToughnessIncludingArmour() - targetOwner.getToughnessExcludingArmour()) - getIgnoresArmour();
			if(toughnessProt < 0)
				toughnessProt = 0;

			// Each protection point removes 5% of the wounds. Example: toughness 3 without armour
			// and 5 with, ignoring 1 and 0, gives parts of 2 and 2 and a modifier of 0.8, so 7
			// wounds become 5 after truncation. At 20 or more points the modifier reaches 0 or
			// below.
			float damageModifier = 1 - (((float)armourProt + (float)toughnessProt) * 0.05f);
			
			res.m_wounds = (int)((float)res.m_wounds * damageModifier);
			
			// Negative wounds are clamped to 0. A result equal to or above the target's wounds
			// marks the target as killed.
			if(res.m_wounds < 0)
			{
				res.m_wounds = 0;
			}
			else if(res.m_wounds >= target.getWounds())
			{
				res.m_targetKilled = true;
			}
			// Dodge and critical-death rolls happen only on a hit, after the wounds and the kill
			// flag are set.
			res.rollForDodge();
			res.checkForCriticalDeath();
		}
	}
	
	public override void applyCombatResult(CombatResult combat)
	{
		// Bonus attacks do not spend a ranged attack; any other attack reduces the count by 1.
		if (!this.isBonusAttack())
		{
			getOwner().setRangedAttacksRemaining(getOwner().getRangedAttacksRemaining() - 1);
		}
		
		//
		// Check for poison! This must be before the actual wound is applied! Modifiers... yeah....
		//
		this.applyPoison(combat);

		// Quiver
		{
			// The quiver effect applies after poison and before the shared result handling.
			UnitTalentQuiver quiverTalent = (UnitTalentQuiver)getOwner().getTalent( UnitTalentQuiver.getNameStatic() );
	
			if (quiverTalent != null)
			{
				quiverTalent.applyQuiverEffect(combat);
			}
		}
		
		base.applyCombatResult(combat);
	}
	
	/// <summary>
	/// No options are shown once ranged attacks remaining reaches 0 or below.
	/// </summary>
	public override void startDisplayingOptions()
	{
		if(getOwner().getRangedAttacksRemaining() <= 0)
			return;
		
		base.startDisplayingOptions();
	}
	
	protected override bool isValidTarget(Unit target)
	{
		UnityEngine.Vector4 a = getOwner().getPosition();
		UnityEngine.Vector4 b = target.getPosition();
		
		// Units closer than 1.5 to the owner cannot be shot; this check runs before the base
		// target checks.
		if(VectorMathHelpers.Vector4Distance(a, b) < 1.5f) {return false;}
		
		return base.isValidTarget(target);
	}
	
	/// <summary>
	/// Moving after attacking is allowed only when the owner has a talent named "shoot_and_move".
	/// </summary>
	protected override bool canAttackAndMove()
	{
		return getOwner().getTalent("shoot_and_move") != null;
	}
	
	/// <summary>
	/// Lets subclasses launch extra projectiles of the same kind.
	/// </summary>
	protected string getProjectileName()
	{
		return m_projectileName;
	}
}
