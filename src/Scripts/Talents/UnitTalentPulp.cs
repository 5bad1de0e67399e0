/*
 * Attacks an adjacent enemy several times with dice-maths magic damage, then gives it a temporary
 * talent built from a template by ID. onPush resets the hit count and starts the animation. Each
 * animation event lands one hit while hits remain; the event after they run out applies the
 * talent, spends an attack, clears the owner's steps and pops the state. canBeTriggered and
 * isValidTarget require an enemy without the talent, an attack left and the once-per-turn flag;
 * that flag is cleared when the power phase begins.
 */
using System;

#region UnitTalentPulp
public class UnitTalentPulp : IUnitSkillWithTarget
{
    /// <summary>
    /// Animation name; an empty string makes onPush skip the animation and land one hit directly.
    /// </summary>
    protected string m_animation;
	/// <summary>
	/// Dice-maths damage, rolled separately for each hit.
	/// </summary>
	protected string m_pulpDamage;
	/// <summary>
	/// ID of the talent template applied at the end; also used to skip targets that already carry
	/// that talent.
	/// </summary>
	protected int m_appliedTalentID;
	/// <summary>
	/// Duration passed to addToUnitTemporary for the applied talent.
	/// </summary>
	protected int m_numberOfTurns;
	/// <summary>
	/// Hits per use; copied into m_numberPulpsRemaining on every push.
	/// </summary>
	protected int m_numberPulps;
	protected int m_numberPulpsRemaining; // this isn't saved
	protected bool m_oncePerTurn;
	/// <summary>
	/// Set by performMechanic, so it is set from the first hit, and cleared by
	/// onDungeonStateChangedTo on the power phase.
	/// </summary>
	protected bool m_hasBeenUsedThisTurn; // also not saved. 

	public UnitTalentPulp(NSMutableDictionary dictionary) : base(dictionary)
	{
		m_animation = (string)dictionary.objectForKey("animation");
		m_appliedTalentID = dictionary.objectForKey("proxyid").intValue();
		m_numberOfTurns = dictionary.objectForKey("no_of_turns").intValue();
		m_numberPulps = dictionary.objectForKey("no_pulps").intValue();
		m_numberPulpsRemaining = dictionary.objectForKey("no_pulps").intValue();
		m_pulpDamage = (string)dictionary.objectForKey("pulp_damage");
		m_oncePerTurn = dictionary.objectForKey("once_per_turn").boolValue();
		m_hasBeenUsedThisTurn = false;
		
		// Only adjacent units are considered as targets.
		setTargettingType(eTargettingType.eTargettingAdjacent);
	}

#region Editor hooks
	static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(
		getNameStatic(), 
		new IUnitTalentCreationFunction(create), 
		new EditorExportFunction(getEditorExportDictionary),
		new EditorImportFunction(convertSQLDictionaryToGameDictionary)
		);
	
	/// <summary>
	/// Eight required editor fields, indices 0 to 7, which convertSQLDictionaryToGameDictionary
	/// reads back as p1 to p8 in the same order.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary exportDict = new NSMutableDictionary();
		exportDict.setObjectforKey(getNameStatic(), "name");
		
		int index = 0;
		
		NSMutableDictionary requiredDictionary = new NSMutableDictionary();
		NSMutableDictionary fbIntensity = new NSMutableDictionary();
		fbIntensity.setObjectforKey("Talent ID", "name");
		fbIntensity.setObjectforKey("Talent to give", "tooltip");
		fbIntensity.setObjectforKey(NSNumber.numberWithInt(0), "type");
		fbIntensity.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		fbIntensity.setObjectforKey(string.Empty, "sql");
		requiredDictionary.setObjectforKey(fbIntensity, NSNumber.numberWithInt(index).stringValue());
		++index;
		
		NSMutableDictionary turnsToApply = new NSMutableDictionary();
		turnsToApply.setObjectforKey("Number of Turns", "name");
		turnsToApply.setObjectforKey("turns talent is applied", "tooltip");
		turnsToApply.setObjectforKey(NSNumber.numberWithInt(0), "type");
		turnsToApply.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		turnsToApply.setObjectforKey(string.Empty, "sql");
		requiredDictionary.setObjectforKey(turnsToApply, NSNumber.numberWithInt(index).stringValue());
		++index;
		
		NSMutableDictionary targetEffect = new NSMutableDictionary();
		targetEffect.setObjectforKey("Target effect", "name");
		targetEffect.setObjectforKey(string.Empty, "tooltip");
		targetEffect.setObjectforKey(NSNumber.numberWithInt(2), "type");
		targetEffect.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		targetEffect.setObjectforKey(string.Empty, "sql");
		requiredDictionary.setObjectforKey(targetEffect, NSNumber.numberWithInt(index).stringValue());
		++index;
		
		NSMutableDictionary selectedTargetEffect = new NSMutableDictionary();
		selectedTargetEffect.setObjectforKey("Selected target effect", "name");
		selectedTargetEffect.setObjectforKey(string.Empty, "tooltip");
		selectedTargetEffect.setObjectforKey(NSNumber.numberWithInt(2), "type");
		selectedTargetEffect.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		selectedTargetEffect.setObjectforKey(string.Empty, "sql");
		requiredDictionary.setObjectforKey(selectedTargetEffect, NSNumber.numberWithInt(index).stringValue());
		++index;
		
		NSMutableDictionary animation = new NSMutableDictionary();
		animation.setObjectforKey("Animation", "name");
		animation.setObjectforKey(string.Empty, "tooltip");
		animation.setObjectforKey(NSNumber.numberWithInt(2), "type");
		animation.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		animation.setObjectforKey(string.Empty, "sql");
		requiredDictionary.setObjectforKey(animation, NSNumber.numberWithInt(index).stringValue());
		++index;
		
		NSMutableDictionary noPulps = new NSMutableDictionary();
		noPulps.setObjectforKey("Number of Pulps", "name");
		noPulps.setObjectforKey(string.Empty, "tooltip");
		noPulps.setObjectforKey(NSNumber.numberWithInt(0), "type");
		noPulps.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		noPulps.setObjectforKey(string.Empty, "sql");
		requiredDictionary.setObjectforKey(noPulps, NSNumber.numberWithInt(index).stringValue());
		++index;

		NSMutableDictionary pulppowerdamage = new NSMutableDictionary();
		pulppowerdamage.setObjectforKey("Pulp Damage", "name");
		pulppowerdamage.setObjectforKey("Dice Maths", "tooltip");
		pulppowerdamage.setObjectforKey(NSNumber.numberWithInt(2), "type");
		pulppowerdamage.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		pulppowerdamage.setObjectforKey(string.Empty, "sql");
		requiredDictionary.setObjectforKey(pulppowerdamage, NSNumber.numberWithInt(index).stringValue());
		++index;
		
		NSMutableDictionary oncepertendancy = new NSMutableDictionary();
		oncepertendancy.setObjectforKey("Once Per turn", "name");
		oncepertendancy.setObjectforKey("Can only be used once per turn", "tooltip");
		oncepertendancy.setObjectforKey(NSNumber.numberWithInt(0), "type");
		oncepertendancy.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		oncepertendancy.setObjectforKey(string.Empty, "sql");
		requiredDictionary.setObjectforKey(oncepertendancy, NSNumber.numberWithInt(index).stringValue());
		++index;
		
		exportDict.setObjectforKey(requiredDictionary, "required");

		return exportDict;
	}

	/// <summary>
	/// Column mapping: p1 talent ID, p2 turns, p3 target effect, p4 selected target effect, p5
	/// animation, p6 hit count, p7 damage, p8 once-per-turn. A missing column leaves its key out of
	/// the game dictionary.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary gameDict = new NSMutableDictionary();
		object id = sql.objectForKey("id");
		if(id != null)
		{
			gameDict.setObjectforKey(id, "id");
		}
		
		object typeVal = sql.objectForKey(typeIdentifier);
		if(typeVal != null)
		{
			gameDict.setObjectforKey(typeVal, "type");
		}
		
		int pIndex = 1; // parameters can be alphanumeric, so we need to know
		// the index. For this item, it is just 1 based. P1
		NSObject p1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
		if(p1 != null)
		{
			gameDict.setObjectforKey(p1, "proxyid");
		}
		++pIndex;
		
		NSObject p2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
		if(p2 != null)
		{
			gameDict.setObjectforKey(p2, "no_of_turns");
		}
		++pIndex;
		
		NSObject p3 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
		if(p3 != null)
		{
			gameDict.setObjectforKey(p3, "targeteffect");
		}
		++pIndex;
		
		NSObject p4 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
		if(p4 != null)
		{
			gameDict.setObjectforKey(p4, "selectedtargeteffect");
		}
		++pIndex;
		
		NSObject p5 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
		if(p5 != null)
		{
			gameDict.setObjectforKey(p5, "animation");
		}
		++pIndex;
		
		NSObject p6 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
		if(p6 != null)
		{
			gameDict.setObjectforKey(p6, "no_pulps");
		}
		++pIndex;

		NSObject p7 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
		if(p7 != null)
		{
			gameDict.setObjectforKey(p7, "pulp_damage");
		}
		++pIndex;

		NSObject p8 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
		if(p8 != null)
		{
			gameDict.setObjectforKey(p8, "once_per_turn");
		}
		++pIndex;
		
		return gameDict;
	}
#endregion
	
	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitTalentPulp(dict);
	}

	public static string getNameStatic()
	{
		return "pulp";
	}

	public override string getNameIUnitTalent()
	{
		return getNameStatic();
	}
	
	public override bool respondsToIUnitTalent(string typeName)
	{
		if(typeName.Equals(getNameStatic()))
		{
			return true;
		}
		return IUnitTalentRespondsToIUnitTalent(typeName);
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	/// <summary>
	/// Reports a certain hit for every hit.
	/// </summary>
	public override float getPercentageChanceToHitTarget()
	{
		return 100.0f;
	}
	
	/// <summary>
	/// With N hits configured, events 1 to N each land a hit, and event N+1 applies the talent and
	/// ends the state. With 0 hits, the first event goes straight to the talent.
	/// </summary>
	public override void onAnimationEvent(AnimationEvent eventVar)
	{
		if(m_numberPulpsRemaining>0)
		{
			performMechanic();
		}
		else
		{
			// apply the talent
			NSDictionary gameDict = TalentManager.it().getDictionaryForTalentWithID(m_appliedTalentID);
			// Deep mutable copy, so the new talent can change its dictionary without touching the
			// shared template returned by TalentManager.
			NSMutableDictionary mutableGameDict = gameDict.copyMutableDeep();
			IUnitTalent newTalent = UnitTalentFactory.it().createObject(mutableGameDict);
			if(newTalent != null)
			{
				newTalent.setItemInstance(getItemInstance()); // the talent owns this as well. it must delete it when it is deleted, as it is a temporary item like no other.
				// Attached to the current target, with the enemy-turn state name and
				// m_numberOfTurns as the duration arguments.
				newTalent.addToUnitTemporary(getTarget(), DungeonStateEnemyTurn.getNameStatic(), m_numberOfTurns);
				// Stat modifiers have their effects triggered straight away.
				if(UnitTalentStatModifier.getNameStatic().Equals(newTalent.getNameIUnitTalent()))
				{
					UnitTalentStatModifier thisTalent = (UnitTalentStatModifier)newTalent;
					thisTalent.triggerEffects();
				}
			}
		
			// Runs even if the talent could not be created, so the attack is still spent.
			getOwner().setAttacksRemaining(getOwner().getAttacksRemaining()-1);
			getOwner().setStepsRemaining(0);
			getOwner().popState(this);
		}
	}
	
	/// <summary>
	/// Checks the base conditions first. It then needs a viable target and at least one attack
	/// left, and when the talent is once-per-turn, no use yet this turn.
	/// </summary>
	public override bool canBeTriggered()
	{
		if(!base.canBeTriggered())
		{
			return false;
		}
		UnitList targetList = getViableTargetList();
		return !targetList.empty() && getOwner().getAttacksRemaining() >= 1 && (!m_oncePerTurn || !m_hasBeenUsedThisTurn);
	}
	
	public override void onPush()
	{
		base.onPush();
		// Reset on each push because the count is not saved and a previous use leaves it at 0.
		m_numberPulpsRemaining = m_numberPulps;
		if(m_animation.Length!=0)
		{
			getOwner().requestAnimation(m_animation, false);
		}
		else
		{
			// Without an animation, the state is popped first and one hit is landed directly; the
			// talent stage exists only in onAnimationEvent.
			getOwner().popState(this);
			performMechanic();
		}
	}
	
	public override void onDungeonStateChangedTo(string stateName)
	{
		base.onDungeonStateChangedTo(stateName);
		if(stateName == DungeonStatePowerPhase.getNameStatic())
		{
			m_hasBeenUsedThisTurn = false;
		}
	}

	/// <summary>
	/// A target qualifies only if it is an enemy of the owner, alive and not already carrying the
	/// applied talent, which keeps the talent from stacking.
	/// </summary>
	protected override bool isValidTarget(Unit target)
	{
		bool guyHasTalentAlready = target.getTalentWithID(m_appliedTalentID) != null;
		bool isDifferentTeam = GlobalMembersBoardColourAsset.areEnemies(target.getPlayerType(),getOwner().getPlayerType());
		return isDifferentTeam && !guyHasTalentAlready && target.isAlive();
	}

	/// <summary>
	/// One hit: rolls damage for the owner and registers it as a magic attack against the target's
	/// get-hit talent. It then applies the attack, counts the hit down and runs the base handling.
	/// </summary>
	public override void performMechanic()
	{                               
		UnitTalentGetHit getHitTalent = getTarget().getGetHitTalent();
		int damage = DiceMaths.it().getResultFromStringForUnit(getOwner(), m_pulpDamage, DiceRollMode.eDiceRollResult);
		
		CombatResult combatResult = CombatManager.it().registerMagicAttack(this, getHitTalent, damage); 
		CombatManager.it().applyAttack(ref combatResult);
		m_numberPulpsRemaining--;
		base.performMechanic();
		onMechanicPerformed();
		// Marked as used from the first hit onward, which locks a once-per-turn talent after that
		// hit.
		m_hasBeenUsedThisTurn = true;
	}
}
#endregion
