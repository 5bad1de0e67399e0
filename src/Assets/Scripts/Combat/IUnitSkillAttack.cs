/*
 * Shared behaviour for attack skills: it reads attack settings from a data dictionary, picks a
 * target, registers the attack with CombatManager, and applies the result when the animation event
 * fires. When the skill is pushed as the owner's state, triggerAttack resolves the target and
 * creates m_combatResult, and then the attack animation is requested. performAttackLogic applies
 * the result, and for a deathblow or martial prowess follow-up it leaves a new target set. onPop
 * pushes the skill again while a target remains, so follow-ups repeat push, animation and pop
 * until the target is cleared.
 */
using UnityEngine;
using ExtensionMethods;

/// <summary>
/// Subclasses supply getHitRollRequired, which feeds the hit percentage shown for the current
/// target, and initialiseCombatResult.
/// </summary>
public abstract class IUnitSkillAttack: IUnitSkillWithTarget
{
	public const int eStringField = 0, eIntegerFieldOptional = 1, eFloatFieldOptional = 2, eStringFieldOptional = 3;

	//-------------------------------------------------------------------------
	// IUnitSkillAttack Public Static Functions
	//-------------------------------------------------------------------------
	public static string getNameStatic()
	{
		// respondsToIUnitTalent matches this name, so looking up "attack" finds any subclass.
		return "attack";
	}

	//-------------------------------------------------------------------------
	// IUnitSkillAttack Public Functions
	//-------------------------------------------------------------------------
	public override string getNameIUnitTalent()
	{
		return getNameStatic();
	}

	//-------------------------------------------------------------------------
	public override bool respondsToIUnitTalent(string typeName)
	{
		return IUnitSkillAttackRespondsToIUnitTalent(typeName);
	}

	//-------------------------------------------------------------------------
	public override string targetActionString()
	{
		return "LOC_ACTION_ATTACK";
	}

	//-------------------------------------------------------------------------
	public IUnitSkillAttack(NSMutableDictionary dict) : base(dict)
	{
		// No attack exists until triggerAttack registers one; onAnimationEvent treats a null
		// result as nothing to apply.
		m_combatResult = null;

		// A missing "animation" or "damage" entry leaves these null; an empty damage string
		// replaces null below, so getDamageBounds always gets a string to parse.
		m_animationName = (string)(dict.objectForKey("animation"));
		m_baseDamage = (string)(dict.objectForKey("damage"));
		m_deflectText = null;

		m_strengthMultiplier = dict.objectForKey("strength").intValue();
		m_ignoresArmour = dict.objectForKey("ignorearmour").intValue();
		m_ignoresToughness = dict.objectForKey("ignoretoughness").intValue();
		m_goldFromKillsMultiplier = dict.objectForKey("goldmultiplier").floatValue();
		m_damageDiceMultiplier = dict.objectForKey("damagedicemultiplier").intValue();

		// Per-attack state starts cleared; applyCombatResult and triggerAttack return it to these
		// values after each attack.
		m_isBonusAttack = false;
		m_isGuaranteedHit = false;
		m_attackStarted = false;
		m_canReactToDeathleap = true;
		m_bonusDamage = 0;
		m_animationSpeedMultiplier = 1.0f;

		// Only a primary attack can trigger deathblow in performAttackLogic; subclasses change
		// this through setIsPrimaryAttack.
		m_isPrimaryAttack = true;

		if(m_baseDamage == null)
		{
			m_baseDamage = string.Empty;
		}

		setDisplayAutomatically(true);
		// setDeflectText calls release on the previous value before storing the new one.
		setDeflectText(Localisation.GetLocalisedString("LOC_DEFLECT"));
	}

	//-------------------------------------------------------------------------
	public bool IUnitSkillAttackRespondsToIUnitTalent(string typeName)
	{
		// Matches this skill's own type name first, then defers to the generic talent check so
		// base type names still match.
		if(typeName.Equals(getNameStatic()))
		{
			return (true);
		}

		return (IUnitTalentRespondsToIUnitTalent(typeName));
	}

	//-------------------------------------------------------------------------
	public override void Dispose()
	{
		m_deflectText.release();
		base.Dispose();
	}
	
	//-------------------------------------------------------------------------
	public override void startDisplayingOptions()
	{
		// The attack animation is cached on the owner while targets are offered, before the base
		// class shows the options.
		getOwner().cacheAnimation(m_animationName);
		base.startDisplayingOptions();
	}
	
	//-------------------------------------------------------------------------
	public override void onAnimationEvent(AnimationEvent eventVar)
	{
		// Without a registered attack the event just ends the skill by popping its state;
		// otherwise CombatManager applies the result, receiving it by ref.
		if(null == m_combatResult)
		{
			getOwner().popState(this);
		}
		else
		{
			CombatManager.it().applyAttack(ref m_combatResult);
		}
	}

	//-------------------------------------------------------------------------
	public string getBaseDamage()
	{
		return m_baseDamage;
	}

	//-------------------------------------------------------------------------
	public float getGoldFromKillsMultiplier()
	{
		return (m_goldFromKillsMultiplier);
	}

	//-------------------------------------------------------------------------
	public int getStrengthMultiplier()
	{
		return(m_strengthMultiplier);
	}

	//-------------------------------------------------------------------------
	public void setIgnoresToughness(int ignoreArmour)
	{
		m_ignoresToughness = ignoreArmour;
	}

	//-------------------------------------------------------------------------
	public int getIgnoresToughness()
	{
		return (m_ignoresToughness);
	}

	//-------------------------------------------------------------------------
	public void setIgnoresArmour(int ignoreArmour)
	{
		m_ignoresArmour = ignoreArmour;
	}

	//-------------------------------------------------------------------------
	public int getIgnoresArmour()
	{
		return (m_ignoresArmour);
	}

	//-------------------------------------------------------------------------
	public void setIsBonusAttack()
	{
		m_isBonusAttack = true;
	}

	//-------------------------------------------------------------------------
	public void setBonusDamage(int bonusDamage)
	{
		m_bonusDamage = bonusDamage;
	}

	//-------------------------------------------------------------------------
	public int getBonusDamage()
	{
		return (m_bonusDamage);
	}

	//-------------------------------------------------------------------------
	protected bool isBonusAttack()
	{
		return (m_isBonusAttack);
	}

	//-------------------------------------------------------------------------
	protected bool isGuaranteedHit()
	{
		return (m_isGuaranteedHit);
	}

	//-------------------------------------------------------------------------
	public void setGuaranteedHit()
	{
		m_isGuaranteedHit = true;
	}

	//-------------------------------------------------------------------------
	public void setCanReactToDeathleap(bool canReact)
	{
		m_canReactToDeathleap = canReact;
	}

	//-------------------------------------------------------------------------
	public bool getCanReactToDeathleap()
	{
		return (m_canReactToDeathleap);
	}

	//-------------------------------------------------------------------------
	public void setAnimationSpeedMultiplier(float multiplier)
	{
		m_animationSpeedMultiplier = multiplier;
	}

	//-------------------------------------------------------------------------
	public void addBonusTalent(IUnitTalent talent)
	{
		m_bonusTalents.Add(talent);
	}

	//-------------------------------------------------------------------------
	public string getDeflectText()
	{
		return m_deflectText;
	}

	//-------------------------------------------------------------------------
	public bool isPrimaryAttack()
	{
		return (m_isPrimaryAttack);
	}

	//-------------------------------------------------------------------------
	protected void setDeflectText(string text)
	{
		m_deflectText.release();
		m_deflectText = text;
	}

	//-------------------------------------------------------------------------
	public virtual void getDamageBounds(ref int minDamage, ref int maxDamage)
	{
		// DiceMaths turns the dice string into its lowest and highest roll, and the flat bonus
		// then shifts both ends; bounds of 1 to 6 with a bonus of 2 become 3 to 8.
		string diceToParse = NSString.stringWithFormat("%", getBaseDamage());
		DiceMaths.it().getResultBoundsFromString(diceToParse, ref minDamage, ref maxDamage);
		minDamage = minDamage + m_bonusDamage;
		maxDamage = maxDamage + m_bonusDamage;
	}

	//-------------------------------------------------------------------------
	public virtual void applyCombatResult(CombatResult combat)
	{
		// Clears everything granted for just this attack: the bonus and guaranteed-hit flags, each
		// bonus talent (taken off the unit, then dropped from the list) and the bonus damage.
		m_isBonusAttack = false;
		m_isGuaranteedHit = false;
		foreach(IUnitTalent thisBonusTalent in m_bonusTalents)
		{
			thisBonusTalent.removeFromUnit();
		}
		m_bonusTalents.clear();
		m_bonusDamage = 0;
	}

	//-------------------------------------------------------------------------
	public override void addToUnit(Unit owner)
	{
		base.addToUnit(owner);
		// Only a skill with a display name shows as a status effect; removeFromUnit applies the
		// same test.
		if(getDisplayName().Length > 0)
		{
			owner.addStatusEffect(this);
		}
	}

	//-------------------------------------------------------------------------
	public override void onPush()
	{
		base.onPush();
		
		// triggerAttack runs before the animation request, so the target and m_combatResult exist
		// when the animation fires its event; it also resets the speed multiplier that the request
		// then uses to 1.0.
		triggerAttack();
		
		getOwner().requestAnimation(m_animationName, true, m_animationSpeedMultiplier);
	}

	//-------------------------------------------------------------------------
	public override void onPop()
	{
		base.onPop();

		// A target left set by performAttackLogic means a follow-up is due: the skill pushes
		// itself again, which reruns onPush and triggerAttack, and the owner turns to face the new
		// target.
		if(getTarget() != null)
		{
			Journal.it().showUnlockNotification();

			getOwner().pushState(this);
			getOwner().setTargetFacing(GlobalMembersDungeonHelper.getFacing(getOwner(), getTarget()));
		}
	}
	
	//------------------------------------------------------------------------
	public override float getPercentageChanceToHitTarget()
	{
		int hitRollRequired = getHitRollRequired(getTarget());
		// Turns the roll needed on a six-sided die into a percentage, (7 - roll) / 6 * 100,
		// written as a division by 0.06; a roll of 4 gives 3 / 0.06 = 50, and a roll of 2 gives
		// about 83.3.
		return ((((float)(7- hitRollRequired))/0.06f));
	}

	//-------------------------------------------------------------------------
	public override void removeFromUnit()
	{
		// Bonus talents are dropped here without calling removeFromUnit on them, unlike in
		// applyCombatResult.
		m_bonusTalents.clear();
		m_bonusDamage = 0;

		if(getDisplayName().Length > 0 && getOwner() != null)
		{
			getOwner().removeStatusEffect(this);
		}

		base.removeFromUnit();
	}

	//-------------------------------------------------------------------------
	public override void onDungeonStateChangedFrom(string stateName)
	{
		base.onDungeonStateChangedFrom(stateName);

		// Leaving the player turn discards pending bonus damage and bonus talents, so they do not
		// carry into later attacks.
		if(stateName == DungeonStatePlayerTurn.getNameStatic())
		{
			m_bonusTalents.clear();
			m_bonusDamage = 0;
		}
	}
	
	//-------------------------------------------------------------------------
	// IUnitSkillAttack Protected Functions
	//-------------------------------------------------------------------------
	protected CombatResult m_combatResult;

	//-------------------------------------------------------------------------
	protected virtual bool canAttackAndMove()
	{
		// An attack normally ends movement; owning a talent named attack_and_move exempts the unit
		// (see triggerAttack).
		return (getOwner().getTalent("attack_and_move") != null);
	}

	//-------------------------------------------------------------------------
	protected override bool isValidTarget(Unit target)
	{
		// A valid target is on an enemy side and has a get-hit talent with at least one wound
		// left; a unit without that talent, or with zero wounds, is excluded.
		if(!GlobalMembersBoardColourAsset.areEnemies(target.getPlayerType(), getOwner().getPlayerType()))
		{
			return (false);
		}

		UnitTalentGetHit getHit = target.getGetHitTalent();
		if(getHit == null || getHit.getWounds() <= 0)
		{
			return (false);
		}

		return (true);
	}

	//-------------------------------------------------------------------------
	protected string getAnimationName()
	{
		return m_animationName;
	}

	//-------------------------------------------------------------------------
	public abstract int getHitRollRequired(Unit target);
	public abstract void initialiseCombatResult(CombatResult res, UnitTalentGetHit target);

	//-------------------------------------------------------------------------
	protected void triggerAttack()
	{
		// A skill pushed without a chosen target falls back to the owner's current target; if
		// there is still none, the state is popped and no attack is registered.
		if(getTarget() == null)
		{
			setTarget(getOwner().getTarget());
		}

		if(getTarget() == null)
		{
			getOwner().popState(this);
			
			return;
		}

		// A normal attack uses up the owner's remaining movement unless the owner can attack and
		// move; bonus attacks leave movement alone.
		if(!isBonusAttack() && !canAttackAndMove())
		{
			getOwner().setStepsRemaining(0);
		}

		// An attack is registered only against a target with a get-hit talent; onAnimationEvent
		// and performAttackLogic later apply the resulting object.
		UnitTalentGetHit getHit = getTarget().getGetHitTalent();
		if(getHit != null)
		{
			m_combatResult = CombatManager.it().registerAttack(this, getHit);
		}

		m_animationSpeedMultiplier = 1.0f;
		m_attackStarted = false;
	}

	//-------------------------------------------------------------------------
	protected void applyPoison(CombatResult combat)
	{
		IUnitTalent poison = getOwner().getTalent("poison");
		// Poison applies only when the attacker has the poison talent and the attack hit for a
		// non-zero number of wounds.
		if(combat.getHit() && combat.getWounds() != 0 && poison != null)
		{
			// An immune target gets a floating label instead; a target that is already poisoned
			// gets nothing further; a first poisoning adds the poisoned talent and unlocks a
			// journal page.
			if(combat.getTarget().getOwner() != null &&
			   combat.getTarget().getOwner().getTalent("immune_to_poison") != null)
			{
				CombatTextManager.it().triggerCombatTextUp(combat.getTarget().getOwner().getPosition(),
				                                           1.0f, 
				                                           UIColor.whiteColor,
				                                           1.0f,
				                                           Localisation.GetLocalisedString("LOC_IMMUNE"));
			}
			else if(combat.getTarget().getOwner() != null &&
			        combat.getTarget().getOwner().getTalentWithID(TalentIDs.eTalentIDPoisoned) == null)
			{
				//first poisoning hit
				GlobalMembersDungeonHelper.createAndAddTalentToUnit(combat.getTarget().getOwner(), TalentIDs.eTalentIDPoisoned); //target is poisoned
				Journal.it().unlockWithPageID(187, true, false, false);

				Journal.it().showUnlockNotification();
				// The poison label appears only if the hit did not kill the target.
				if(!combat.getTargetKilled())
				{
					CombatTextManager.it().triggerCombatTextUp(combat.getTarget().getOwner().getPosition(),
					                                           1.0f, 
					                                           UIColor.whiteColor,
					                                           1.0f,
					                                           poison.getDisplayName());
				}
			}
		}
	}

	//-------------------------------------------------------------------------
	protected void performAttackLogic(ref bool shouldWaitForAdditionalAnimEvent)
	{
		// triggerBonusAttack is the talent granting another attack, and followupTarget is the unit
		// it will hit; both stay null when no follow-up happens.
		IUnitTalent triggerBonusAttack = null;
		Unit followupTarget = null;
		
		UnitTalentDeathBlow triggerDeathblow = (UnitTalentDeathBlow)(getOwner().getTalent(UnitTalentDeathBlow.getNameStatic()));
		UnitTalentMartialProwess triggerMartialProwess = (UnitTalentMartialProwess)(getOwner().getTalent("martial_prowess"));
		
		if(m_combatResult == null)
		{
			return;
		}

		// Read before applyAttack, which receives m_combatResult by ref; a triggered heartseeker
		// hides the follow-up talent's floating label below.
		bool heartseekerTriggered = m_combatResult != null && m_combatResult.getHeartseekerTriggered();

		bool isMartialMiss = false; 
		// Martial prowess and deathblow are evaluated only while m_isBonusAttack is false; either
		// one sets that flag when it grants a follow-up.
		if(!isBonusAttack())
		{
			if(triggerMartialProwess != null)
			{
				// A miss with prowess ready grants a retry at the same target and disables prowess
				// for the next attack; a hit, or prowess not ready, resets it.
				if(!m_combatResult.getHit() && triggerMartialProwess.canBeTriggered())
				{
					followupTarget = getTarget();
					triggerBonusAttack = triggerMartialProwess;
					setIsBonusAttack();
					triggerMartialProwess.disableForNextAttack();
					isMartialMiss = true;
				}
				else
				{
					triggerMartialProwess.reset();
				}
			}

			// Deathblow counts kills by the primary attack; after a kill, a found next target
			// turns the follow-up into a bonus attack. No kill, or no next target, resets the
			// count.
			if(triggerDeathblow != null && isPrimaryAttack())
			{	
				if(m_combatResult.getTargetKilled())
				{
					triggerDeathblow.incrementTargetsKilled();
					followupTarget = triggerDeathblow.getNextTarget(getTarget());
					if(followupTarget != null)
					{
						Journal.it().unlockWithPageID(41, true, false, false);
						triggerBonusAttack = triggerDeathblow;
						setIsBonusAttack();

						// For an attacker that is not a witch hunter, the first witch hunter in
						// the owner's group is checked: if it sees the attacker or the target and
						// its power store is a faith store, it is told of the deathblow. The loop
						// stops at that first witch hunter either way.
						if(getOwner().getWarriorTypeID() != WQWarriorType.eWQWarriorWitchHunter)
						{
							for(int i = 0, countI = getOwner().getOwner().getUnitCount(); i < countI; ++i)
							{
								Unit unit = getOwner().getOwner().getUnit(i);
								if(unit.getWarriorTypeID() == WQWarriorType.eWQWarriorWitchHunter)
								{
									UnitList listOfVisibleUnits = new UnitList();
									unit.getListOfVisibleUnits(listOfVisibleUnits);
									if(!listOfVisibleUnits.Contains(getOwner()) && !listOfVisibleUnits.Contains(getTarget()))
									{
										break;
									}
									UnitTalentPowerStore powerStore = unit.getPowerStore();
									if(powerStore.getNameIUnitTalent() == UnitTalentFaithStore.getNameStatic())
									{
										((UnitTalentFaithStore)(powerStore)).onDeathblowWitnessed();
									}
									break;
								}
							}
						}
					}
					else
					{
						triggerDeathblow.resetTargetsKilled();
					}
				}
				else
				{
					triggerDeathblow.resetTargetsKilled();
				}

				// Every hit, kill or not, is reported to deathblow.
				if(m_combatResult.getHit())
				{
					triggerDeathblow.onTargetAttacked(getTarget());
				}


			}
		}

		// The attack is applied after follow-ups are chosen, so isAlive below reflects this hit.
		CombatManager.it().applyAttack(ref m_combatResult);
		
		if(followupTarget != null)
		{
			// The follow-up goes ahead only if the original target died or prowess granted a
			// retry. With no attacks left the target is cleared; otherwise the talent's name
			// floats above the attacker, its mechanic runs, and the caller waits for another
			// animation event.
			if(!getTarget().isAlive() || isMartialMiss)
			{
				setTarget(followupTarget);
				if(getOwner().getAttacksRemaining() == 0)
				{
					setTarget(null);
				}
				else if(triggerBonusAttack != null)
				{
					if(!heartseekerTriggered)
					{
						CombatTextManager.it().triggerCombatTextUp(getOwner().getTransform().GetColumn(3), 1.0f, UIColor.whiteColor, 1.0f, triggerBonusAttack.getDisplayName());
					}
					triggerBonusAttack.performMechanic();
					shouldWaitForAdditionalAnimEvent = true;
				}
			}
			else
			{
				// A follow-up was found but the original target survived an attack that was not a
				// prowess retry, so the chain ends here.
				setTarget(null);
			}
		}
		else
		{
			// No follow-up; a null target stops onPop from pushing the skill again.
			setTarget(null);
		}
	}

	//-------------------------------------------------------------------------
	protected void setGoldFromKillsMultiplier(float mul)
	{
		m_goldFromKillsMultiplier = mul;
	}

	//-------------------------------------------------------------------------
	protected float getAnimationSpeedMultiplier()
	{
		return (m_animationSpeedMultiplier);
	}

	//-------------------------------------------------------------------------
	protected void setIsPrimaryAttack(bool isPrimary)
	{
		m_isPrimaryAttack = isPrimary;
	}

	//-------------------------------------------------------------------------
	protected IUnitTalent getBonusTalent(string typeName)
	{
		// Returns the first bonus talent that responds to typeName, or null; list order decides
		// between matches.
		foreach(IUnitTalent bonusTalent in m_bonusTalents)
		{
			if(bonusTalent.respondsToIUnitTalent(typeName))
			{
				return (bonusTalent);
			}
		}

		return (null);
	}

	//-------------------------------------------------------------------------
	private string m_animationName;
	private string m_baseDamage;
	private string m_deflectText;

	//-------------------------------------------------------------------------
	private int m_strengthMultiplier;
	private int m_ignoresArmour;
	private int m_ignoresToughness;
	private float m_goldFromKillsMultiplier;
	private int m_damageDiceMultiplier;
	/// <summary>
	/// Flat damage added to both damage bounds; reset after each result, on removal and when the
	/// player turn ends.
	/// </summary>
	private int m_bonusDamage;
	private float m_animationSpeedMultiplier;
	private bool m_isBonusAttack;
	private bool m_isGuaranteedHit;
	private bool m_attackStarted;
	private bool m_canReactToDeathleap;
	private bool m_isPrimaryAttack;

	/// <summary>
	/// Talents granted for a single attack; applyCombatResult takes them off the unit and empties
	/// the list.
	/// </summary>
	private UnitTalentList m_bonusTalents = new UnitTalentList();
}
