/// <summary>
/// A skill that strikes the owner's current target. performMechanic pushes it as the owner's state.
/// onPush rolls a D6 against the miss roll and stores either a resisted miss or a magic attack with
/// rolled damage in _combatResult. On a hit, the animation's first event may knock the target down,
/// attach a temporary talent for a number of turns, play the hit reaction and show the skill name;
/// it then applies the stored result and deducts attacks. The second event pops the state.
/// </summary>
public class UnitSkillAITargetApplyEffect : IUnitSkill
{
	
	/// <summary>
	/// _combatResult stays null until onPush registers one. onAnimationEvent reads it, so onPush
	/// has to run before the first animation event.
	/// </summary>
	public UnitSkillAITargetApplyEffect(NSMutableDictionary dict) : base(dict)
	{
		_combatResult = null;
		_damage = (string)dict.objectForKey("damage");
		_duration = dict.objectForKey("duration").intValue();
		_animation = (string)dict.objectForKey("animation");
		_missRoll = dict.objectForKey("miss_roll").intValue();
		_appliedTalentID = dict.objectForKey("appliedid").intValue();
		_stunTarget = dict.objectForKey("stun_target").boolValue();
		_attacksUsed = dict.objectForKey("attacks_used").intValue();
		
		_triggered = false;
	}

	private static IUnitTalentRegistrar _registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);
	
	/// <summary>
	/// Seven required parameters with pindex 0 to 6, in the order Damage, Miss roll, Animation,
	/// Applied talent id, Duration, Stun Target, Attacks Used. This order differs from the
	/// constructor's and must match SQL columns p1 to p7.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary Dict = new NSMutableDictionary();
		Dict.setObjectforKey(getNameStatic(), "name");
		
		var paramIndex = 0;
		
		// REQUIRED
		{
			NSMutableDictionary requiredDict = new NSMutableDictionary();
			
			// DAMAGE
			{
				var Param = new NSMutableDictionary();
				Param.setObjectforKey("Damage","name");
				Param.setObjectforKey("dice maths on self","tooltip");
				Param.setObjectforKey(NSNumber.numberWithInt(2),"type");
				Param.setObjectforKey(NSNumber.numberWithInt(paramIndex),"pindex");
				Param.setObjectforKey("","sql");
				
				NSNumber paramKeyObject = NSNumber.numberWithInt(paramIndex);
				requiredDict.setObjectforKey(Param, paramKeyObject.stringValue());
				++paramIndex;
			}
			
			// Miss roll
			{
				var Param = new NSMutableDictionary();
				Param.setObjectforKey("Miss roll","name");
				Param.setObjectforKey("This or lower on 1D6 misses","tooltip");
				Param.setObjectforKey(NSNumber.numberWithInt(0),"type");
				Param.setObjectforKey(NSNumber.numberWithInt(paramIndex),"pindex");
				Param.setObjectforKey("","sql");
				
				NSNumber paramKeyObject = NSNumber.numberWithInt(paramIndex);
				requiredDict.setObjectforKey(Param, paramKeyObject.stringValue());
				++paramIndex;
			}
			
			// ANIMATION
			{
				var Param = new NSMutableDictionary();
				Param.setObjectforKey("Animation","name");
				Param.setObjectforKey("animation to play, plays atack if 0","tooltip");
				Param.setObjectforKey(NSNumber.numberWithInt(2),"type");
				Param.setObjectforKey(NSNumber.numberWithInt(paramIndex),"pindex");
				Param.setObjectforKey("","sql");
				
				NSNumber paramKeyObject = NSNumber.numberWithInt(paramIndex);
				requiredDict.setObjectforKey(Param, paramKeyObject.stringValue());
				++paramIndex;
			}
			
			// Applied talent id
			{
				var Param = new NSMutableDictionary();
				Param.setObjectforKey("Applied talent id","name");
				Param.setObjectforKey("","tooltip");
				Param.setObjectforKey(NSNumber.numberWithInt(0),"type");
				Param.setObjectforKey(NSNumber.numberWithInt(paramIndex),"pindex");
				Param.setObjectforKey("","sql");
				
				NSNumber paramKeyObject = NSNumber.numberWithInt(paramIndex);
				requiredDict.setObjectforKey(Param, paramKeyObject.stringValue());
				++paramIndex;
			}
			
			// Duration
			{
				var Param = new NSMutableDictionary();
				Param.setObjectforKey("Duration","name");
				Param.setObjectforKey("Number of turns to last","tooltip");
				Param.setObjectforKey(NSNumber.numberWithInt(0),"type");
				Param.setObjectforKey(NSNumber.numberWithInt(paramIndex),"pindex");
				Param.setObjectforKey("","sql");
				
				NSNumber paramKeyObject = NSNumber.numberWithInt(paramIndex);
				requiredDict.setObjectforKey(Param, paramKeyObject.stringValue());
				++paramIndex;
			}
			
			// Stun Target
			{
				var Param = new NSMutableDictionary();
				Param.setObjectforKey("Stun Target","name");
				Param.setObjectforKey("","tooltip");
				Param.setObjectforKey(NSNumber.numberWithInt(0),"type");
				Param.setObjectforKey(NSNumber.numberWithInt(paramIndex),"pindex");
				Param.setObjectforKey("","sql");
				
				NSNumber paramKeyObject = NSNumber.numberWithInt(paramIndex);
				requiredDict.setObjectforKey(Param, paramKeyObject.stringValue());
				++paramIndex;
			}
			
			// Attacks Used
			{
				var Param = new NSMutableDictionary();
				Param.setObjectforKey("Attacks Used","name");
				Param.setObjectforKey("how many attacks does this use up","tooltip");
				Param.setObjectforKey(NSNumber.numberWithInt(0),"type");
				Param.setObjectforKey(NSNumber.numberWithInt(paramIndex),"pindex");
				Param.setObjectforKey("","sql");
				
				NSNumber paramKeyObject = NSNumber.numberWithInt(paramIndex);
				requiredDict.setObjectforKey(Param, paramKeyObject.stringValue());
				++paramIndex;
			}
			
			Dict.setObjectforKey(requiredDict,"required");
		}
		
		// OPTIONAL
		{
			NSMutableDictionary optionalDict = new NSMutableDictionary();
			
			
			Dict.setObjectforKey(optionalDict,"optional");
		}
		
		return Dict;
	}
	
	/// <summary>
	/// Follows the editor order: p1 damage, p2 miss_roll, p3 animation, p4 appliedid, p5 duration,
	/// p6 stun_target and p7 attacks_used. Missing columns leave their keys absent.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary retDict = new NSMutableDictionary();
		
		// things get chopped up into dict in method
		// copy over id
		var idObj = sql.objectForKey("id");
		if (idObj != null)
			retDict.setObjectforKey(idObj, "id");
		
		// copy over type
		var typeObj = sql.objectForKey(typeIdentifier);
		if (typeObj != null)
			retDict.setObjectforKey(typeObj, "type");
		
		var talentParameteridx = 1;
		
		// DAMAGE
		{
			NSObject damageObject = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",talentParameteridx));
			if (damageObject != null)
				retDict.setObjectforKey(damageObject, "damage");
			++talentParameteridx;
		}
		
		// Miss roll
		{
			NSObject missrollObject = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",talentParameteridx));
			if (missrollObject != null)
				retDict.setObjectforKey(missrollObject, "miss_roll");
			++talentParameteridx;
		}
		
		// ANIMATION
		{
			NSObject animationObject = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",talentParameteridx));
			if (animationObject != null)
				retDict.setObjectforKey(animationObject, "animation");
			++talentParameteridx;
		}
		
		// APPLIED ID
		{
			NSObject appliedidObject = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",talentParameteridx));
			if (appliedidObject != null)
				retDict.setObjectforKey(appliedidObject, "appliedid");
			++talentParameteridx;
		}
		
		// DURATION
		{
			NSObject durationObject = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",talentParameteridx));
			if (durationObject != null)
				retDict.setObjectforKey(durationObject, "duration");
			++talentParameteridx;
		}
		
		// STUN TARGET
		{
			NSObject stunTargetObject = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",talentParameteridx));
			if (stunTargetObject != null)
				retDict.setObjectforKey(stunTargetObject, "stun_target");
			++talentParameteridx;
		}
		
		// ATTACKS USED
		{
			NSObject attacksUsedObject = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",talentParameteridx));
			if (attacksUsedObject != null)
				retDict.setObjectforKey(attacksUsedObject, "attacks_used");
			++talentParameteridx;
		}
		
		return retDict;
	}
	
	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return (IUnitTalent) new UnitSkillAITargetApplyEffect(dict);
	}
	
	public static string getNameStatic()
	{
		return "ai_target_apply_effect";
	}
	
	public override string getNameIUnitTalent()
	{
		return getNameStatic();
	}
	
	public override bool respondsToIUnitTalent(string typeName)
	{
		if(typeName.Equals(getNameStatic())) return true;
		return IUnitTalentRespondsToIUnitTalent(typeName);
	}

	public override void Dispose()
	{
		base.Dispose();
	}
	
	// TARGET
	
	public override bool onTap(UnityEngine.Vector4 worldPos)
	{
		// Always returns false. The target comes from the owner's getTarget instead.
		return false;
	}
	
	public override void calculateOptions()
	{
	}
	
	public override void startDisplayingOptions()
	{
		// The animation already starts when options are displayed, and onPush requests it again.
		getOwner().requestAnimation(_animation, false, 1.0f);
		base.startDisplayingOptions();
	}

	public override void stopDisplayingOptions()
	{
		base.stopDisplayingOptions();
	}

	public override void onAnimationEvent(AnimationEvent eventVar)
	{
		// The first event resolves the strike and sets _triggered. The second pops this state and
		// reports the mechanic performed. If the owner has no target at the first event, nothing
		// is applied, yet the next event still pops the state.
		if(_triggered)
		{
			getOwner().popState(this);
			onMechanicPerformed();
			return;
		}
		
		_triggered = true;
		
		Unit target = getOwner().getTarget();
		if(target == null) return;
		
		// Hit effects run only when the registered result reports a hit. Otherwise the flow goes
		// straight to applyAttack.
		if(_combatResult.getHit())
		{
			if(_stunTarget)
			{
				// If the target is still standing after knockDown, the event ends here. That skips
				// the applied talent, hit reaction, text, applyAttack and the attack deduction.
				target.knockDown(false);
				if(target.isStanding())
				return;
			}

			// An id of 0 or less attaches nothing. The stored dictionary is deep-copied, so the
			// new talent works on its own copy and not on the one TalentManager holds. It is then
			// added to the target for _duration turns, tied to the player turn state's name.
			if(_appliedTalentID > 0)
			{
				NSDictionary appliedDict = TalentManager.it().getDictionaryForTalentWithID(_appliedTalentID);
				NSMutableDictionary copyDict = appliedDict.copyMutableDeep();
				IUnitTalent talent = UnitTalentFactory.it().createObject(copyDict);
				talent.addToUnitTemporary(target, DungeonStatePlayerTurn.getNameStatic(), _duration);
			}

			// The hit reaction plays only on an idle target, turned to face the owner. It uses the
			// gethit animation that onPush cached.
			if(target.isIdle())
			{
				target.forceFacing(GlobalMembersDungeonHelper.getFacing(target, getOwner()));
				target.requestAnimation("gethit", false, 1.0f);
			}

			CombatTextManager.it().triggerCombatTextUp(target.getPosition(), 1.0f, UIColor.whiteColor, 1.0f, getDisplayName());
		}
		
		
		// apply the damage
		CombatManager.it().applyAttack(ref _combatResult);

		// Attacks are deducted only while some remain and the skill uses any. Example: 2 remaining
		// with attacks_used 1 leaves 1.
		if(getOwner().getAttacksRemaining() != 0 && _attacksUsed != 0)
		getOwner().setAttacksRemaining(getOwner().getAttacksRemaining() - _attacksUsed);
	}
	
	public override bool canBeTriggered()
	{
		// Requires a current target, at least one attack left and any adjacent enemy. Whether the
		// target itself is adjacent is not checked.
		return getOwner().getTarget() != null && getOwner().getAttacksRemaining() > 0 && getOwner().hasAdjacentEnemies();
	}
	public override void performMechanic()
	{
		// Starts the skill by pushing it as the owner's state.
		getOwner().pushState(this);
	}
	public override void onPush()
	{
		// Clears _triggered for the first animation event. If there is no target, _combatResult
		// keeps whatever value it held before.
		base.onPush();
		getOwner().requestAnimation(_animation, false, 1.0f);
		_triggered = false;
		
		Unit target = getOwner().getTarget();
		if(target == null) return;
		
		target.cacheAnimation("gethit");
		
		// setup some stuff here for the animation triggers
		int roll = Dungeon.it().rollD6();
		// With miss_roll 2, a roll of 1 or 2 registers a resisted miss, and any higher roll
		// registers an attack with damage rolled from _damage.
		if(roll <= _missRoll)
		{
			// load data into combat registration
			_combatResult = CombatManager.it().registerMagicMiss(this, target.getGetHitTalent(), Localisation.GetLocalisedString("LOC_RESIST"), UIColor.whiteColor);
		}
		else
		{
			// Damage is fixed here, before the animation plays, and is held in the registered
			// result until applyAttack.
			int damage = DiceMaths.it().getResultFromStringForUnit(getOwner(), _damage, DiceRollMode.eDiceRollResult);
			// load data into combat registration
			_combatResult = CombatManager.it().registerMagicAttack(this, target.getGetHitTalent(), damage);
		}
	}
	
	/// <summary>
	/// Registered in onPush and passed by ref to applyAttack in onAnimationEvent.
	/// </summary>
	private CombatResult _combatResult;
	private string _damage;
	private string _animation;
	private int _duration;
	private int _missRoll;
	private int _appliedTalentID;
	private int _attacksUsed;
	private bool _stunTarget;
	private bool _triggered;
}
