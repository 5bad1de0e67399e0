/// <summary>
/// A self-targeted heal that pays the owner's mana cost for the talent and heals the owner and each
/// adjacent friend below maximum wounds. canBeTriggered allows use only when the owner can pay and
/// someone in range is hurt. onPush plays the animation, whose first event pays and heals and whose
/// second pops the state. The static members register the type and turn its SQL row into the
/// dictionary the constructor reads.
/// </summary>
public class UnitSkillAoEHeal : IUnitSkillWithTarget
{
	/// <summary>
	/// healamount is a dice expression rolled separately for each healed unit.
	/// </summary>
	public UnitSkillAoEHeal(NSMutableDictionary dict) : base(dict)
	{
		_animation = (string)dict.objectForKey("animation");
		_healAmount = (string)dict.objectForKey("healamount");
		
		_triggered = false;
		setTargettingType(eTargettingType.eTargettingSelf);
	}
	
	private static IUnitTalentRegistrar _registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);
	
	/// <summary>
	/// Four required parameters with pindex 0 to 3, matching SQL columns p1 to p4 in
	/// convertSQLDictionaryToGameDictionary. Reordering one side without the other swaps the
	/// values.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary Dict = new NSMutableDictionary();
		Dict.setObjectforKey(getNameStatic(), "name");
		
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
			
			// Heal Amount
			{
				var Param = new NSMutableDictionary();
				Param.setObjectforKey("Heal Amount","name");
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
	/// Copies id and type, then p1 animation, p2 healamount, p3 targeteffect and p4
	/// selectedtargeteffect. Absent columns leave their keys out.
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
		
		// ANIMATION
		{
			NSObject animationObject = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",talentParameteridx));
			if (animationObject != null)
				retDict.setObjectforKey(animationObject, "animation");
			++talentParameteridx;
		}
		
		// HEAL AMOUNT
		{
			NSObject healamountObject = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",talentParameteridx));
			if (healamountObject != null)
				retDict.setObjectforKey(healamountObject, "healamount");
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
		
		return retDict;
		
	}
	
	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return (IUnitTalent) new UnitSkillAoEHeal(dict);
	}
	
	public static string getNameStatic()
	{
		return "aoe_heal";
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
	/// The first event pays and heals and sets _triggered. The second pops this state and reports
	/// the mechanic performed.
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

		// The store is looked up by talent name. If the owner has none, the heal still happens
		// without any payment.
		UnitTalentPowerStore powerStore = (UnitTalentPowerStore) getOwner().getTalent(UnitTalentPowerStore.getNameStatic());
		// and remove power cost
		if(powerStore != null)
			powerStore.spendPower(GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID()));
		
		// find adjancent friends of user
		UnitList units = new UnitList();
		// The owner is appended after the adjacent friends, so it is healed under the same rules.
		getOwner().getListOfAdjacentFriends(units);
		// add self to unitlist
		units.Add(getOwner());
		foreach(Unit unit in units)
		{
			// no healing for max wounds
			if(unit.getWounds() == unit.getProperty(eCharacterProperty.eMaxWounds)) continue;
			// Units already at max wounds are skipped without a roll. Every other unit gets its
			// own roll, so two friends can heal by different amounts.
			int healAmount = DiceMaths.it().getResultFromStringForUnit(getOwner(), _healAmount, DiceRollMode.eDiceRollResult);
			unit.getGetHitTalent().applyHealing(healAmount, true);
			// Healing is reported to the combat manager only when the skill is not used through an
			// item instance.
			if(getItemInstance() == null)
				CombatManager.it().reportHealing(getOwner(), getTarget(), healAmount);
		}
	}
	
	/// <summary>
	/// Three checks in turn: the mana cost can be paid, the base rules pass, and the owner or an
	/// adjacent friendly unit is below max wounds. The skill returns false when everyone nearby is
	/// at full wounds.
	/// </summary>
	public override bool canBeTriggered()
	{
		//Mana cost
		if(!GlobalMembersDungeonHelper.unitHasPower(getOwner(), GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID())))
			return false;

		if(!base.canBeTriggered()) return false;
        // i am hurt, or i am near someone that is hurt
		if(getOwner().getWounds() < getOwner().getProperty(eCharacterProperty.eMaxWounds))
			return true;
		
		// This check lists all adjacent units and filters them with areFriends against the owner's
		// player type. onAnimationEvent uses getListOfAdjacentFriends instead.
		ePlayerType playerType = getOwner().getPlayerType();
		UnitList units = new UnitList();
		getOwner().getListOfAdjacentUnits(units);
		// if i am somewhere near a hurt friend....
		foreach(Unit unit in units)
		{
			if(!GlobalMembersBoardColourAsset.areFriends(playerType, unit.getPlayerType())) continue;
			// The first hurt friend found is enough to allow the skill.
			if(unit.getWounds() >= unit.getProperty(eCharacterProperty.eMaxWounds)) continue;
			return true;
		}
		
		return false;
	}
	
	public override void onPush()
	{
		// Requests the cached animation and clears _triggered so its first event performs the
		// heal.
		base.onPush();
		getOwner().requestAnimation(_animation, false, 1.0f);
		_triggered = false;
	}
	
	protected override bool isValidTarget(Unit target)
	{
		return true;
	}
	
	string _animation;
	string _healAmount;
	
	bool _triggered;
}
