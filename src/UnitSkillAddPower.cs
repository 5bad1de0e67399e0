/// <summary>
/// A self-targeted skill that adds power to its owner's power store. It adds either a dice roll
/// from its "power" expression or, when a collector limit is set, the power it banked earlier.
/// Collector talents queue a roll when the player turn ends in combat. performMechanic then banks
/// the store's wind power up to the limit, and prepareForSave writes the banked amount back into
/// the dictionary. Using the skill plays its animation: the first animation event delivers the
/// power and the second pops the state.
/// </summary>
public class UnitSkillAddPower : IUnitSkillWithTarget
{
	/// <summary>
	/// Reads the game dictionary produced by convertSQLDictionaryToGameDictionary. "powercollected"
	/// is the same key prepareForSave writes, so a saved talent resumes with its banked power.
	/// _triggered starts false so the first animation event applies the power.
	/// </summary>
	public UnitSkillAddPower(NSMutableDictionary dict) : base(dict)
	{
		_animation = (string)dict.objectForKey("animation");
		_powerAdded = (string)dict.objectForKey("power");
		_powerCollected = dict.objectForKey("powercollected").unsignedIntValue();
		_powerCollectorLimit = dict.objectForKey("powercollectorlimit").unsignedIntValue();
		
		_triggered = false;
		setTargettingType(eTargettingType.eTargettingSelf);
	}
	/// <summary>
	/// Hands the type name and the three static callbacks below to the registrar.
	/// </summary>
	private static IUnitTalentRegistrar _registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);
	/// <summary>
	/// Describes five required editor parameters. Each pindex doubles as its key in the required
	/// dictionary and corresponds to SQL column p(pindex+1) in
	/// convertSQLDictionaryToGameDictionary, so both orders must stay in step.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary Dict = new NSMutableDictionary();
		Dict.setObjectforKey(getNameStatic(), "name");
		
		// Each block stamps pindex and its key from this counter and then advances it, so
		// Animation is 0 and Power Collector Limit is 4.
		var paramIndex = 0;
		
		// REQUIRED
		{
			NSMutableDictionary requiredDict = new NSMutableDictionary();
			
			// ANIMATION
			{
				var Param = new NSMutableDictionary();
				Param.setObjectforKey("Animation","name");
				Param.setObjectforKey("","tooltip");
				Param.setObjectforKey(NSNumber.numberWithInt(2),"type");
				Param.setObjectforKey(NSNumber.numberWithInt(paramIndex),"pindex");
				Param.setObjectforKey("","sql");
				
				NSNumber paramKeyObject = NSNumber.numberWithInt(paramIndex);
				requiredDict.setObjectforKey(Param, paramKeyObject.stringValue());
				++paramIndex;
			}
			
			// Power Added
			{
				var Param = new NSMutableDictionary();
				Param.setObjectforKey("Power Added","name");
				Param.setObjectforKey("","tooltip");
				Param.setObjectforKey(NSNumber.numberWithInt(0),"type");
				Param.setObjectforKey(NSNumber.numberWithInt(paramIndex),"pindex");
				Param.setObjectforKey("","sql");
				
				NSNumber paramKeyObject = NSNumber.numberWithInt(paramIndex);
				requiredDict.setObjectforKey(Param, paramKeyObject.stringValue());
				++paramIndex;
			}
			
			// Target effect
			{
				var Param = new NSMutableDictionary();
				Param.setObjectforKey("Target effect","name");
				Param.setObjectforKey("eg 'target'","tooltip");
				Param.setObjectforKey(NSNumber.numberWithInt(2),"type");
				Param.setObjectforKey(NSNumber.numberWithInt(paramIndex),"pindex");
				Param.setObjectforKey("","sql");
				
				NSNumber paramKeyObject = NSNumber.numberWithInt(paramIndex);
				requiredDict.setObjectforKey(Param, paramKeyObject.stringValue());
				++paramIndex;
			}
			
			// Selected target effect
			{
				var Param = new NSMutableDictionary();
				Param.setObjectforKey("Selected target effect","name");
				Param.setObjectforKey("eg \'targetbright\'","tooltip");
				Param.setObjectforKey(NSNumber.numberWithInt(2),"type");
				Param.setObjectforKey(NSNumber.numberWithInt(paramIndex),"pindex");
				Param.setObjectforKey("","sql");
				
				NSNumber paramKeyObject = NSNumber.numberWithInt(paramIndex);
				requiredDict.setObjectforKey(Param, paramKeyObject.stringValue());
				++paramIndex;
			}
			
			// Power Collector Limit
			{
				var Param = new NSMutableDictionary();
				Param.setObjectforKey("Power Collector Limit","name");
				Param.setObjectforKey("If this talent is designed to collect power at the end of the turn, what is its limit?","tooltip");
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
			// There are no optional parameters, but an empty dictionary is still stored under
			// "optional".
			NSMutableDictionary optionalDict = new NSMutableDictionary();
			
			
			Dict.setObjectforKey(optionalDict,"optional");
		}
		
		return Dict;
	}
	/// <summary>
	/// Copies id and type, then maps p1 animation, p2 power, p3 targeteffect, p4
	/// selectedtargeteffect and p5 powercollectorlimit. A missing column leaves its key absent.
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
		
		// Columns are numbered from p1 while pindex starts at 0.
		var talentParameteridx = 1;
		
		// ANIMATION
		{
			NSObject animationObject = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",talentParameteridx));
			if (animationObject != null)
				retDict.setObjectforKey(animationObject, "animation");
			++talentParameteridx;
		}
		
		// POWER ADDED
		{
			NSObject powerObject = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",talentParameteridx));
			if (powerObject != null)
				retDict.setObjectforKey(powerObject, "power");
			++talentParameteridx;
		}
		
		// TARGET EFFECT
		{
			NSObject targeteffectObject = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",talentParameteridx));
			if (targeteffectObject != null)
				retDict.setObjectforKey(targeteffectObject, "targeteffect");
			++talentParameteridx;
		}
		
		// SELECTED TARGET EFFECT
		{
			NSObject selectedtargeteffectObject = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",talentParameteridx));
			if (selectedtargeteffectObject != null)
				retDict.setObjectforKey(selectedtargeteffectObject, "selectedtargeteffect");
			++talentParameteridx;
		}
		
		// POWER COLLECTOR LIMIT
		{
			NSObject powercollectorlimitObject = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",talentParameteridx));
			if (powercollectorlimitObject != null)
				retDict.setObjectforKey(powercollectorlimitObject, "powercollectorlimit");
			++talentParameteridx;
		}
		
		return retDict;
		
	}
	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return (IUnitTalent) new UnitSkillAddPower(dict);
	}
	public static string getNameStatic()
	{
		return "add_power";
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
	public override void prepareForSave()
	{
		base.prepareForSave();
		// Stored as a float under the key the constructor reads back with unsignedIntValue.
		getDictionary().setObjectforKey((float) _powerCollected,"powercollected");
	}
	
	// TARGET
	public override void startDisplayingOptions()
	{
		getOwner().cacheAnimation(_animation);
		base.startDisplayingOptions();
	}
	
	public override float getPercentageChanceToHitTarget()
	{
		return 100;
	}
	
	/// <summary>
	/// The first event applies the power and sets _triggered. The second pops this state and
	/// reports the mechanic performed.
	/// </summary>
	public override void onAnimationEvent(AnimationEvent eventVar)
	{
		if(_triggered)
		{
			getOwner().popState(this);
			onMechanicPerformed();
			return;
		}
		
		_triggered = true;
		
		// A collector (nonzero limit) hands over its bank, so limit 10 with 7 banked adds 7. With
		// limit 0, DiceMaths rolls _powerAdded instead.
		int amount = (int) _powerCollected;
		if(_powerCollectorLimit == 0)
			amount = DiceMaths.it().getResultFromStringForUnit(getOwner(), _powerAdded, DiceRollMode.eDiceRollResult);
		
		// With no power store, the amount is still shown as text and the bank still empties.
		UnitTalentPowerStore powerStore = (UnitTalentPowerStore) getOwner().getPowerStore();
		if(powerStore != null)
			powerStore.addPower(amount);
		
		getOwner().setDirty();
		
		CombatTextManager.it().triggerCombatTextUp(getOwner().getTransform().GetColumn(3), 1.0f, UIColor.blueColor, 1.0f, NSString.stringWithFormat("+%i %", amount, Localisation.GetLocalisedString("LOC_POWER")));
		
		// After this, canBeTriggered blocks a collector until performMechanic banks more.
		_powerCollected = 0;
	}
	
	public override void onDungeonStateChangedTo(string newStateName)
	{
		base.onDungeonStateChangedTo(newStateName);
		// Only collector talents react, and only at the player turn end while in combat. The
		// queued roll action waits until idle.
		if(_powerCollectorLimit == 0 || newStateName != DungeonStatePlayerTurnEnd.getNameStatic()) return;
		if(!CombatManager.it().getInCombat()) return;
		
		var rollAction = new CATalentRoll(this);
		rollAction.setWaitUntilIdle(true);
		Choreographer.it().queueChoreographedAction(rollAction);
	}

	// related to power collector talents in combat
	public override bool rollForMechanic()
	{
		// A roll fails when the bank is full, the owner has no power store, or wind power is zero
		// or below.
		if(_powerCollected >= _powerCollectorLimit) return false;

		UnitTalentPowerStore powerStore = (UnitTalentPowerStore) getOwner().getPowerStore();
		if(powerStore == null) return false;

		var wind = powerStore.getWindPower();
		if(wind <= 0) return false;

		return true;
	}


	public override void performMechanic()
	{
		UnitTalentPowerStore powerStore = (UnitTalentPowerStore) getOwner().getPowerStore();
		if(powerStore == null) return;

		// Banks wind power and clamps at the limit, trimming the shown amount by the overflow.
		// Example: limit 10, banked 7, wind 5 gives 12, so wind becomes 5 - 2 = 3 and the bank
		// becomes 10.
		int wind = powerStore.getWindPower();
		_powerCollected += (uint) wind;

		if(_powerCollected > _powerCollectorLimit)
		{
			wind -= (int) (_powerCollected - _powerCollectorLimit);
			_powerCollected = _powerCollectorLimit;
		}

		// When nothing was gained, no text appears and the item uses stay as they are.
		if(wind != 0)
		{
			CombatTextManager.it().triggerCombatTextUp(getOwner().getTransform().GetColumn(3), 1.0f, UIColor.blueColor, 1.0f, NSString.stringWithFormat("%i %", wind, Localisation.GetLocalisedString("LOC_POWER_COLLECTED")));
			TalentInstance iteminstance = getItemInstance();
			if(iteminstance != null)
				iteminstance.setNumUsesRemaining(1);
		}
	}
	// ------------


	public override void onPush()
	{
		// Requests the animation whose events drive onAnimationEvent, and clears _triggered so its
		// first event applies the power.
		base.onPush();
		getOwner().requestAnimation(_animation, false, 1.0f);
		_triggered = false;
	}
	
	public override bool canBeTriggered()
	{
		// A collector with nothing banked cannot be used. Talents with limit 0 defer to the base
		// check.
		if(_powerCollectorLimit != 0 && _powerCollected == 0) return false;
		return base.canBeTriggered();
	}
	
	public string getPowerAdded()
	{
		return _powerAdded;
	}
	
	protected override bool isValidTarget(Unit target)
	{
		return true;
	}
	
	
	string _animation;
	string _powerAdded;
	uint _powerCollected; // used for collector talents, the amount of power collected
	uint _powerCollectorLimit;
	
	bool _triggered;
}
