/*
 * Defines a configurable heal skill. The constructor reads a game dictionary, and the editor
 * export and SQL import methods describe and build that same dictionary from columns p1 to p13. At
 * run time canBeTriggered and isValidTarget decide whether anyone in the owner's group can be
 * healed, and onPush starts the optional animation. After that, either an animation event or the
 * per-frame update calls performHealing, which rolls for failure, applies the dice-maths heal plus
 * a level bonus, applies an optional temporary talent, effect and sound, and spends mana. A
 * one-frame flag then makes the next callback pop the state and report the mechanic as performed.
 */
using System;

// Types: Healing.

public class UnitSkillHealUnit : IUnitSkillWithTarget
{
	/// <summary>
	/// Dice-maths expression for the base heal, such as "1D6+2", rolled through DiceMaths in
	/// performHealing and bounded in getHealBounds.
	/// </summary>
	String m_healValue;
	/// <summary>
	/// Dice-maths expression for the per-level bonus; a positive result is multiplied by the
	/// owner's level plus one.
	/// </summary>
	String m_woundsPerLevel;
	/// <summary>
	/// Null selects the update-driven path; a non-null name makes the heal wait for an animation
	/// event instead.
	/// </summary>
	String m_animation;
	String m_soundEffectOnTarget;
	/// <summary>
	/// Percentage chance to fail, compared against a 0-based roll in performHealing; 0 skips the
	/// roll entirely.
	/// </summary>
	int m_failChance;
	int m_oncePerTurnPerWarrior;
	int m_appliedTalentID;
	String m_effectOnTarget;
	/// <summary>
	/// Zero, the import default, turns off the distance checks in canBeTriggered and isValidTarget.
	/// </summary>
	float m_maxDistance;
	/// <summary>
	/// When set, a target that is not alive faces extra failure checks that depend on how many
	/// heals have already failed on it.
	/// </summary>
	bool m_canFailIfTargetDown;

	/// <summary>
	/// False means the heal has not yet run for this push; performHealing sets it, and the next
	/// update or animation event then pops the state instead of healing again.
	/// </summary>
	bool m_debugDelayToCauseTheHealToTakeAFrameToExecute; // XGNT-133 Race condition - spell ends and our renderer updates before the animation. This lets us wait a frame for timing reasons.

	/// <summary>
	/// Reads the keys written by convertSQLDictionaryToGameDictionary; the importer's float-zero
	/// defaults come through here as 0 or false.
	/// </summary>
	public UnitSkillHealUnit( NSMutableDictionary dict) : base(dict)
	{
		m_healValue = (String)dict.objectForKey("healvalue");
		m_woundsPerLevel = (string)dict.objectForKey("woundsperlevel");
		m_animation = (String)dict.objectForKey("animation");
		m_soundEffectOnTarget = (String)dict.objectForKey("soundeffectontarget");
		m_failChance = dict.objectForKey("failchance").intValue();
		m_oncePerTurnPerWarrior = dict.objectForKey("onceptpw").intValue();
		m_maxDistance = dict.objectForKey("maxdistance").floatValue();
		m_canFailIfTargetDown = dict.objectForKey("canfailifdown").boolValue();
		m_appliedTalentID = dict.objectForKey("talent_id").intValue();
		m_effectOnTarget = null;

		m_debugDelayToCauseTheHealToTakeAFrameToExecute = false;

		// Self-cast restricts targeting to the owner; otherwise any unit in the same group may be
		// chosen, subject to isValidTarget.
		if (dict.objectForKey("selfcast").boolValue())
		{
			setTargettingType(eTargettingType.eTargettingSelf);
		}
		else
		{
			setTargettingType(eTargettingType.eTargettingSameGroup);
		}

		setStatusEffectType(eStatusEffectType.eStatusEffectNegative);

		// An empty name, which the importer stores when no animation is given, becomes null so
		// later code can test for null alone.
		if (m_animation.Length == 0)
		{
			m_animation = null;
		}

		// m_effectOnTarget stays null only when the key is absent; an empty string from the
		// importer is kept as it is.
		String effectOnTarget = (String)dict.objectForKey("effectontarget");
	
		if (effectOnTarget != null)
		{
			m_effectOnTarget = effectOnTarget;
		}
	}
	
	// Legacy parser.
	private static IUnitTalentRegistrar s_registrar = 
	new IUnitTalentRegistrar(getNameStatic(), new IUnitTalentCreationFunction(create), new EditorExportFunction(getEditorExportDictionary), new EditorImportFunction(convertSQLDictionaryToGameDictionary));
	
	// Parser.
	public static NSDictionary getEditorExportDictionary()
	{
		// Builds the editor schema: a name, a "required" dictionary and an "optional" dictionary,
		// each holding one sub-dictionary per parameter keyed by its pindex as a string.
		NSMutableDictionary tree = new NSMutableDictionary();
		
		//base
		tree.setObjectforKey(getNameStatic(), "name");

		// paramIndex keeps counting across both dictionaries, so pindex runs 0 to 3 for required
		// and 4 to 12 for optional; pindex n is read back from SQL column "p" + (n + 1), so the
		// two orders must stay in step.
		int paramIndex = 0;
		// Required
		NSMutableDictionary requiredDictionary = new NSMutableDictionary();
		{
			{
				NSMutableDictionary subDict = new NSMutableDictionary();
				subDict.setObjectforKey("Target effect", "name");
				subDict.setObjectforKey("eg 'target'", "tooltip");
				subDict.setObjectforKey((NSNumber.numberWithInt((int)eOptionType.eOptionTypeString)), "type");
				
				subDict.setObjectforKey((NSNumber.numberWithInt(paramIndex)), "pindex");
				
				subDict.setObjectforKey(string.Empty, "sql");
				
				requiredDictionary.setObjectforKey(subDict, NSNumber.numberWithInt(paramIndex).stringValue());
				paramIndex += 1;
			}
			
			{
				NSMutableDictionary subDict = new NSMutableDictionary();
				subDict.setObjectforKey("Selected target effect", "name");
				subDict.setObjectforKey("eg 'targetbright'", "tooltip");
				subDict.setObjectforKey((NSNumber.numberWithInt((int)eOptionType.eOptionTypeString)), "type");
				
				subDict.setObjectforKey((NSNumber.numberWithInt(paramIndex)), "pindex");
				
				subDict.setObjectforKey(string.Empty, "sql");
				
				requiredDictionary.setObjectforKey(subDict, NSNumber.numberWithInt(paramIndex).stringValue());
				paramIndex += 1;
			}

			{
				NSMutableDictionary subDict = new NSMutableDictionary();
				subDict.setObjectforKey("Animation", "name");
				subDict.setObjectforKey("", "tooltip");
				subDict.setObjectforKey((NSNumber.numberWithInt((int)eOptionType.eOptionTypeString)), "type");
				
				subDict.setObjectforKey((NSNumber.numberWithInt(paramIndex)), "pindex");
				
				subDict.setObjectforKey(string.Empty, "sql");
				
				requiredDictionary.setObjectforKey(subDict, NSNumber.numberWithInt(paramIndex).stringValue());
				paramIndex += 1;
			}
			
			{
				NSMutableDictionary subDict = new NSMutableDictionary();
				subDict.setObjectforKey("Heal value", "name");
				subDict.setObjectforKey("Use dice maths: eg 1D6+2", "tooltip");
				subDict.setObjectforKey((NSNumber.numberWithInt((int)eOptionType.eOptionTypeString)), "type");
				
				subDict.setObjectforKey((NSNumber.numberWithInt(paramIndex)), "pindex");
				
				subDict.setObjectforKey(string.Empty, "sql");
				
				requiredDictionary.setObjectforKey(subDict, NSNumber.numberWithInt(paramIndex).stringValue());
				paramIndex += 1;
			}
		}
		
		tree.setObjectforKey(requiredDictionary, "required");
		
		// Optional
		NSMutableDictionary optionalDictionary = new NSMutableDictionary();
		{				
			{
				// Pindex 4, read back from p5 as "woundsperlevel" and stored in m_woundsPerLevel.
				NSMutableDictionary subDict = new NSMutableDictionary();
				subDict.setObjectforKey("Heal value level mult.", "name");
				subDict.setObjectforKey("For a level 10 unit to add 20 wounds to each heal, enter 2", "tooltip");
				subDict.setObjectforKey((NSNumber.numberWithInt((int)eOptionType.eOptionTypeNumber)), "type");
				
				subDict.setObjectforKey((NSNumber.numberWithInt(paramIndex)), "pindex");
				
				subDict.setObjectforKey(string.Empty, "sql");
				
				optionalDictionary.setObjectforKey(subDict, NSNumber.numberWithInt(paramIndex).stringValue());
				paramIndex += 1;
			}

			{
				NSMutableDictionary subDict = new NSMutableDictionary();
				subDict.setObjectforKey("Failure chance %", "name");
				subDict.setObjectforKey("For 10% chance to miss, enter 10", "tooltip");
				subDict.setObjectforKey((NSNumber.numberWithInt((int)eOptionType.eOptionTypeNumber)), "type");
				
				subDict.setObjectforKey((NSNumber.numberWithInt(paramIndex)), "pindex");
				
				subDict.setObjectforKey(string.Empty, "sql");
				
				optionalDictionary.setObjectforKey(subDict, NSNumber.numberWithInt(paramIndex).stringValue());
				paramIndex += 1;
			}
			
			{
				NSMutableDictionary subDict = new NSMutableDictionary();
				subDict.setObjectforKey("Once /turn /warrior", "name");
				subDict.setObjectforKey("On or off", "tooltip");
				subDict.setObjectforKey((NSNumber.numberWithInt((int)eOptionType.eOptionTypeNumber)), "type");
				
				subDict.setObjectforKey((NSNumber.numberWithInt(paramIndex)), "pindex");
				
				subDict.setObjectforKey(string.Empty, "sql");
				
				optionalDictionary.setObjectforKey(subDict, NSNumber.numberWithInt(paramIndex).stringValue());
				paramIndex += 1;
			}

			{
				// Pindex 7 becomes the "selfcast" flag that the constructor turns into the
				// targeting type.
				NSMutableDictionary subDict = new NSMutableDictionary();
				subDict.setObjectforKey("Self cast only", "name");
				subDict.setObjectforKey("", "tooltip");
				subDict.setObjectforKey((NSNumber.numberWithInt((int)eOptionType.eOptionTypeNumber)), "type");
				
				subDict.setObjectforKey((NSNumber.numberWithInt(paramIndex)), "pindex");
				
				subDict.setObjectforKey(string.Empty, "sql");
				
				optionalDictionary.setObjectforKey(subDict, NSNumber.numberWithInt(paramIndex).stringValue());
				paramIndex += 1;
			}
			
			{
				NSMutableDictionary subDict = new NSMutableDictionary();
				subDict.setObjectforKey("Max distance", "name");
				subDict.setObjectforKey("", "tooltip");
				subDict.setObjectforKey((NSNumber.numberWithInt((int)eOptionType.eOptionTypeDecimal)), "type");
				
				subDict.setObjectforKey((NSNumber.numberWithInt(paramIndex)), "pindex");
				
				subDict.setObjectforKey(string.Empty, "sql");
				
				optionalDictionary.setObjectforKey(subDict, NSNumber.numberWithInt(paramIndex).stringValue());
				paramIndex += 1;
			}

			{
				NSMutableDictionary subDict = new NSMutableDictionary();
				subDict.setObjectforKey("Apply Talent ID", "name");
				subDict.setObjectforKey("ID of talent to temporarily apply", "tooltip");
				subDict.setObjectforKey((NSNumber.numberWithInt((int)eOptionType.eOptionTypeNumber)), "type");
				
				subDict.setObjectforKey((NSNumber.numberWithInt(paramIndex)), "pindex");
				
				subDict.setObjectforKey(string.Empty, "sql");
				
				optionalDictionary.setObjectforKey(subDict, NSNumber.numberWithInt(paramIndex).stringValue());
				paramIndex += 1;
			}

			{
				NSMutableDictionary subDict = new NSMutableDictionary();
				subDict.setObjectforKey("Can fail if down", "name");
				subDict.setObjectforKey("Can the heal fail if the target is down", "tooltip");
				subDict.setObjectforKey((NSNumber.numberWithInt((int)eOptionType.eOptionTypeNumber)), "type");
				
				subDict.setObjectforKey((NSNumber.numberWithInt(paramIndex)), "pindex");
				
				subDict.setObjectforKey(string.Empty, "sql");
				
				optionalDictionary.setObjectforKey(subDict, NSNumber.numberWithInt(paramIndex).stringValue());
				paramIndex += 1;
			}

			{
				NSMutableDictionary subDict = new NSMutableDictionary();
				subDict.setObjectforKey("Effect on target", "name");
				subDict.setObjectforKey("", "tooltip");
				subDict.setObjectforKey((NSNumber.numberWithInt((int)eOptionType.eOptionTypeString)), "type");
				
				subDict.setObjectforKey((NSNumber.numberWithInt(paramIndex)), "pindex");
				
				subDict.setObjectforKey(string.Empty, "sql");
				
				optionalDictionary.setObjectforKey(subDict, NSNumber.numberWithInt(paramIndex).stringValue());
				paramIndex += 1;
			}

			{
				NSMutableDictionary subDict = new NSMutableDictionary();
				subDict.setObjectforKey("Sound Effect", "name");
				subDict.setObjectforKey("", "tooltip");
				subDict.setObjectforKey((NSNumber.numberWithInt((int)eOptionType.eOptionTypeString)), "type");
				
				subDict.setObjectforKey((NSNumber.numberWithInt(paramIndex)), "pindex");
				
				subDict.setObjectforKey(string.Empty, "sql");
				
				optionalDictionary.setObjectforKey(subDict, NSNumber.numberWithInt(paramIndex).stringValue());
				paramIndex += 1;
			}			
		}
		
		tree.setObjectforKey(optionalDictionary, "optional");
		
		return tree;
	}

	/// <summary>
	/// Maps SQL columns p1 to p13 onto game dictionary keys in the same order as the export schema;
	/// id and the type column are copied only when present.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary tree = new NSMutableDictionary();

		object id = sql.objectForKey("id");
		if (id != null)
		{
			tree.setObjectforKey(id, "id");
		}

		object type = sql.objectForKey(typeIdentifier);
		if (type != null)
		{
			tree.setObjectforKey(type, "type");
		}
		// Columns are 1-based, one above the export pindex.
		int paramIndex = 1;
		
		//required
		NSObject targetEffect = (NSObject)sql.objectForKey("p" + paramIndex);
		if (targetEffect != null)
		{
			tree.setObjectforKey(targetEffect, "targeteffect");
		}
		paramIndex += 1;

		NSObject selectedTargetEffet = (NSObject)sql.objectForKey("p" + paramIndex);
		if (selectedTargetEffet != null)
		{
			tree.setObjectforKey(selectedTargetEffet, "selectedtargeteffect");
		}
		paramIndex += 1;
		
		NSObject animation = (NSObject)sql.objectForKey("p" + paramIndex);
		// Optional values that are missing or an empty string get a default, an empty string for
		// text and float zero for numbers, so the key always exists.
		if (animation == null || (typeof(System.String).IsInstanceOfType(animation.GetObject()) && animation.GetObject().Equals(System.String.Empty)))
		{//default
			animation = new NSObject(string.Empty);
		}
		tree.setObjectforKey(animation, "animation");
		paramIndex += 1;
		
		// The heal value has no default, so a row without p4 yields no "healvalue" key.
		NSObject healValue = (NSObject)sql.objectForKey("p" + paramIndex);
		if (healValue != null)
		{
			tree.setObjectforKey(healValue, "healvalue");
		}
		paramIndex += 1;
		
		NSObject woundsPerLevel = (NSObject)sql.objectForKey("p" + paramIndex);
		if (woundsPerLevel == null || (typeof(System.String).IsInstanceOfType(woundsPerLevel.GetObject()) && woundsPerLevel.GetObject().Equals(System.String.Empty)))
		{//default
			woundsPerLevel = new NSObject(string.Empty);
		}
		tree.setObjectforKey(woundsPerLevel, "woundsperlevel");
		paramIndex += 1;
		
		//optional
		NSObject failChance = (NSObject)sql.objectForKey("p" + paramIndex);
		// Default 0 means the heal never fails by chance unless performHealing raises the chance
		// for a downed target.
		if (failChance == null || (typeof(System.String).IsInstanceOfType(failChance.GetObject()) && failChance.GetObject().Equals(System.String.Empty)))
		{//default
			failChance = NSNumber.numberWithFloat(0f);
		}
		tree.setObjectforKey(failChance, "failchance");
		paramIndex += 1;
		
		NSObject oncePerTurnPerWarrior = (NSObject)sql.objectForKey("p" + paramIndex);
		if (oncePerTurnPerWarrior == null || (typeof(System.String).IsInstanceOfType(oncePerTurnPerWarrior.GetObject()) && oncePerTurnPerWarrior.GetObject().Equals(System.String.Empty)))
		{//default
			oncePerTurnPerWarrior = NSNumber.numberWithFloat(0f);
		}
		tree.setObjectforKey(oncePerTurnPerWarrior, "onceptpw");
		paramIndex += 1;

		NSObject selfCast = (NSObject)sql.objectForKey("p" + paramIndex);
		if (selfCast == null || (typeof(System.String).IsInstanceOfType(selfCast.GetObject()) && selfCast.GetObject().Equals(System.String.Empty)))
		{//default
			selfCast = NSNumber.numberWithFloat(0f);
		}
		tree.setObjectforKey(selfCast, "selfcast");
		paramIndex += 1;

		NSObject maxDistance = (NSObject)sql.objectForKey("p" + paramIndex);
		if (maxDistance == null || (typeof(System.String).IsInstanceOfType(maxDistance.GetObject()) && maxDistance.GetObject().Equals(System.String.Empty)))
		{//default
			maxDistance = NSNumber.numberWithFloat(0f);
		}
		tree.setObjectforKey(maxDistance, "maxdistance");
		paramIndex += 1;

		NSObject appliedTalentID = (NSObject)sql.objectForKey("p" + paramIndex);
		if (appliedTalentID == null || (typeof(System.String).IsInstanceOfType(appliedTalentID.GetObject()) && appliedTalentID.GetObject().Equals(System.String.Empty)))
		{//default
			appliedTalentID = NSNumber.numberWithFloat(0f);
		}
		tree.setObjectforKey(appliedTalentID, "talent_id");
		paramIndex += 1;

		NSObject canFailIfDown = (NSObject)sql.objectForKey("p" + paramIndex);
		if (canFailIfDown == null || (typeof(System.String).IsInstanceOfType(canFailIfDown.GetObject()) && canFailIfDown.GetObject().Equals(System.String.Empty)))
		{//default
			canFailIfDown = NSNumber.numberWithFloat(0f);
		}
		tree.setObjectforKey(canFailIfDown, "canfailifdown");
		paramIndex += 1;

		NSObject effectOnTarget = (NSObject)sql.objectForKey("p" + paramIndex);
		if (effectOnTarget == null || (typeof(System.String).IsInstanceOfType(effectOnTarget.GetObject()) && effectOnTarget.GetObject().Equals(System.String.Empty)))
		{//default
			effectOnTarget = new NSObject(string.Empty);
		}
		tree.setObjectforKey(effectOnTarget, "effectontarget");
		paramIndex += 1;

		NSObject soundEffectOnTarget = (NSObject)sql.objectForKey("p" + paramIndex);
		if (soundEffectOnTarget == null || (typeof(System.String).IsInstanceOfType(soundEffectOnTarget.GetObject()) && soundEffectOnTarget.GetObject().Equals(System.String.Empty)))
		{//default
			soundEffectOnTarget = new NSObject(string.Empty);
		}
		tree.setObjectforKey(soundEffectOnTarget, "soundeffectontarget");
		paramIndex += 1;
		
		return tree;
	}

	/// <summary>
	/// Creation function handed to the registrar above; it is called with a game dictionary.
	/// </summary>
	public static IUnitTalent create( NSMutableDictionary dict)
	{
		return new UnitSkillHealUnit(dict);
	}

	public static string getNameStatic()
	{
		return "healunit";
	}

	public override string targetActionString()
	{
		return "LOC_ACTION_HEAL";
	}

	public override string getNameIUnitTalent() { return (getNameStatic()); }

	/// <summary>
	/// Answers true for "healunit" and otherwise defers to the base lookup.
	/// </summary>
	public override bool respondsToIUnitTalent(string typeName)
	{ 
		if ((typeName.Equals(getNameStatic()))) 
		{ 
			return true; 
		} return IUnitTalentRespondsToIUnitTalent(typeName); 
	}


	public override void Dispose()
	{
		base.Dispose();
	}

	/// <summary>
	/// Adds the bounds of m_healValue to the bounds of the per-level bonus, and multiplies both
	/// bonus bounds by level + 1 when the bonus maximum is positive. If DiceMaths gives 3..8 for
	/// "1D6+2" and 2..2 for "2", a level 4 owner gets a bonus of 10..10 and a result of 13..18.
	/// </summary>
	public void getHealBounds(ref int minWounds, ref int maxWounds)
	{
		DiceMaths.it().getResultBoundsFromString(m_healValue, ref minWounds, ref maxWounds);
		int bonusMinWounds = 0;
		int bonusMaxWounds = 0;
		DiceMaths.it().getResultBoundsFromString(m_woundsPerLevel, ref bonusMinWounds, ref bonusMaxWounds);
		if (bonusMaxWounds > 0)
		{
			Unit owner = getOwner();
			UnitMetadata metadata = owner.getMetadata();
			int level = metadata.getLevel() + 1; // So a level 0 unit has a heal mult of 1 (not 0).
			bonusMinWounds *= level;
			bonusMaxWounds *= level;
		}
		
		minWounds += bonusMinWounds;
		maxWounds += bonusMaxWounds;
	}
	
	/// <summary>
	/// Reports only the configured chance, so 10 gives 90; the downed-target adjustments in
	/// performHealing are not reflected here.
	/// </summary>
	public override float getPercentageChanceToHitTarget()
	{
		return 100 - m_failChance;
	}
	
	/// <summary>
	/// Caches the animation while the player picks a target so it is ready when onPush requests it.
	/// </summary>
	public override void startDisplayingOptions()
	{
		if (m_animation != null)
		{
			getOwner().cacheAnimation(m_animation);
		}
		base.startDisplayingOptions();
	}
	
	public override void onPush()
	{
		base.onPush();
		// With an animation the heal waits for onAnimationEvent; without one, update drives it.
		if (m_animation != null)
		{
			getOwner().requestAnimation(m_animation, false, 1.0f);
		}

		// Reset so a fresh push heals once before popping, even after an earlier use left the flag
		// true.
		m_debugDelayToCauseTheHealToTakeAFrameToExecute = false;
	}
	
	/// <summary>
	/// Acts only when there is no animation. The first update heals and sets the flag, and the next
	/// one pops this state and calls onMechanicPerformed, so the heal lands one frame before the
	/// state ends.
	/// </summary>
	public override void update(float timeStep)
	{		
		base.update(timeStep);
		if (m_animation == null)
		{
			if(m_debugDelayToCauseTheHealToTakeAFrameToExecute == false)
			{
				performHealing();
			}
			else
			{
				getOwner().popState(this);
				onMechanicPerformed();
			}
		}
	}

	public override bool canBeTriggered()
	{
		// Needs enough power for this talent's mana cost and the base conditions before looking
		// for targets.
		bool hasPower = GlobalMembersDungeonHelper.unitHasPower(getOwner(), GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID()));
		bool canBeTriggered = hasPower && base.canBeTriggered();
		if (!canBeTriggered)
		{
			return false;
		}
		UnityEngine.Vector4 pos = getOwner().getPosition();
		UnitGroup friendlies = getOwner().getOwner();
		int members = friendlies.getUnitCount();
		// Returns true on the first group member that is placed, below max wounds, and within
		// m_maxDistance when that is positive; an empty group returns false.
		for (int index = 0; index < members; index++)
		{
			Unit potentialTarget = friendlies.getUnit(index);
			if (potentialTarget.getWounds() == potentialTarget.getProperty(eCharacterProperty.eMaxWounds) || !potentialTarget.isPlaced())
			{
				continue;
			}
			if (m_maxDistance > 0.0f)
			{
				float distance = VectorMathHelpers.Vector4Distance(pos, potentialTarget.getPosition());
				if (distance > m_maxDistance)
				{
					continue;
				}
			}
			return true;
		}
		return false;	
	}

	public override void onDungeonStateChangedTo(string stateName)
	{
		//this call happens when the dungeon state changes
		base.onDungeonStateChangedTo(stateName);

		//the healing spell is complete, so destroy the status effect
		if (stateName == DungeonStatePlayerTurn.getNameStatic())
		{
			// Removing this skill's status effect when the player turn begins lets isValidTarget
			// accept units it rejected earlier as already affected by it.
			Dungeon.it().removeStatusEffect(this);
		}
	}

	/// <summary>
	/// Same two-step as update: the first event heals, and the following event pops the state and
	/// calls onMechanicPerformed.
	/// </summary>
	public override void onAnimationEvent(AnimationEvent eventVar)
	{
		if(m_debugDelayToCauseTheHealToTakeAFrameToExecute == false)
		{
			performHealing();
		}
		else
		{
			getOwner().popState(this);
			onMechanicPerformed();
		}
	}

	public bool isSelfCast()
	{
		return (getTargettingType() == eTargettingType.eTargettingSelf);
	}
	
	protected override bool isValidTarget(Unit target)
	{
		// Rejects units that are not friends by player type, already affected by this skill,
		// without a get-hit talent, at or above max wounds, out of range, or not placed.
		if (!GlobalMembersBoardColourAsset.areFriends(target.getPlayerType(), getOwner().getPlayerType()))
		{
			return false;
		}
		// Stops the same unit being healed again by this skill while its status effect lasts.
		if (target.isAffectedByStatusEffect(this))
		{
			return false;
		}
		UnitTalentGetHit getHit = target.getGetHitTalent();

		if (getHit == null)
		{
			return false;
		}
		if (getHit.getWounds() >= target.getProperty(eCharacterProperty.eMaxWounds))
		{
			return false;
		}
		if (m_maxDistance > 0.0f)
		{
			float distance = VectorMathHelpers.Vector4Distance(target.getPosition(), getOwner().getPosition());
			if (distance > m_maxDistance)
			{
				return false;
			}
		}
		//units that are off the board are ineligible targets
		if (target.isPlaced() == false)
		{
			return false;
		}
		return true;
	}

	private void applyTalent()
	{
		// Zero or a negative ID means there is no talent to apply.
		if (m_appliedTalentID > 0)
		{
			NSDictionary dictionary = TalentManager.it().getDictionaryForTalentWithID(m_appliedTalentID);
			NSMutableDictionary copy = dictionary.copyMutableDeep();
			
			// A null talent from the factory is skipped without error.
			IUnitTalent talent = UnitTalentFactory.it().createObject(copy);
			if (talent != null)
			{
				talent.setItemInstance(getItemInstance());
				//add this temporary talent to the target in the found slot
				talent.addToUnitTemporary(getTarget(), DungeonStateDungeonFinished.getNameStatic(), 1);
			}
		}
	}

	private void performHealing()
	{
		// Read before the roll because it decides both the downed-target penalty and the power
		// spent at the end, and that power is spent whether the heal succeeds or fails.
		int manaCost = GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID());
		
		bool healFailed = false;
		int failChance = m_failChance;
		
		// A free heal on a unit that is not standing halves the success chance. With m_failChance
		// 10, success 90 becomes 45 and failChance becomes 55; integer division rounds the success
		// down, so 15 gives 100 - 85 / 2 = 58.
		if (manaCost == 0 && !getTarget().isStanding())
		{
			failChance = 100 - (100 - m_failChance) / 2;
		}
		
		if (failChance != 0)
		{
			// If rollDice(1, 100) returns 1 to 100, subtracting 1 gives 0..99, so failChance 10
			// fails on exactly 10 of the 100 outcomes.
			int roll = Dungeon.it().rollDice(1, 100) - 1;
			if (roll < failChance)
			{
				healFailed = true;
			}
		}
		
		// These extra checks can only add a failure, never undo one from the roll above.
		if (m_canFailIfTargetDown && !getTarget().isAlive())
		{
			//if the heal succeeds then we unlock the 'fatigued' journal page
			bool unlockCard = !healFailed;
			
			//keep track of 'slumbered' (knocked down) units and how many times they were failed heals
			int failCount = getTarget().getNumFailedHealsWhileKnockedDown();
			
			//give the target up to 3 heal tries that can fail
			if (failCount == 0)
			{
				// With no earlier failures the check is a coin flip, after one failure it is a
				// roll above 75, and from two failures on there is no extra check, so only the
				// normal roll can fail the heal.
				healFailed |= Dungeon.it().flipCoin();
			}
			else if (failCount == 1)
			{
				healFailed |= Dungeon.it().rollDice(1, 100) > 75;
			}
			
			//if it failed, notify the target so they don't waste their chances
			//and count up the failures for fatigue check
			if (healFailed)
			{
				// Every failure on a downed target, including one from the normal roll, raises the
				// count that picks the check above.
				getTarget().incrementNumFailedHealsWhileKnockedDown();
				
				//unlock fatigued journal page
				if (unlockCard)
				{
					// The page unlocks only when the normal roll succeeded and the downed-target
					// check caused the failure.
					Journal.it().unlockWithPageID(191, true, false, false);
					Journal.it().showUnlockNotification();
				}
			}
		}
		
		if (healFailed)
		{
			// Shows the localised failure text at column 3 of the target's transform.
			CombatTextManager.it().triggerCombatTextUp(getTarget().getTransform().GetColumn(3),
			                                           1.0f,
			                                           UIColor.redColor,
			                                           1.0f,
			                                           Localisation.GetLocalisedString("LOC_FAILED"));
		}
		else
		{
			int healAmount;
			int diceRoll = DiceMaths.it().getResultFromStringForUnit(getOwner(), m_healValue, DiceRollMode.eDiceRollResult);
			// Both expressions are rolled for the owner. The bonus is scaled by level + 1 only
			// when its roll is positive, so level 0 keeps it unchanged and level 4 turns a rolled
			// 2 into 10.
			int healAmountBonus = DiceMaths.it().getResultFromStringForUnit(getOwner(), m_woundsPerLevel, DiceRollMode.eDiceRollResult);

			if (healAmountBonus > 0)
			{
				Unit owner = getOwner();
				UnitMetadata metadata = owner.getMetadata();
				int level = metadata.getLevel();
				healAmountBonus *= (level + 1); // So a level 0 unit has a heal mult of 1 (not 0).
			}

			healAmount = diceRoll + healAmountBonus;
			// A target without a get-hit talent receives no healing, but the amount is still
			// reported and the talent, effect and sound still fire.
			UnitTalentGetHit getHit = getTarget().getGetHitTalent();
			if (getHit != null)
			{
				getHit.applyHealing(healAmount, true);
			}
			
			//XGNT-489 The combat manager reports healing to the Stats UI. The skill talent code is not using this. The ItemInstance
			//is not null if we are healing from a spellbook. In that case, the Spellbook call is used and doesn't go through here.
			if(getItemInstance() == null)
			{
				CombatManager.it().reportHealing(getOwner(), getTarget(), healAmount);
			}

			applyTalent();
			
			//fire off an effect at the target (optional)
			if (m_effectOnTarget != null)
			{
				EffectManager.it().triggerTemporaryEffect(m_effectOnTarget, getTarget());
			}
			
			// The sound plays only for a non-empty name, whereas the effect above runs for any
			// non-null name.
			if (m_soundEffectOnTarget != null && m_soundEffectOnTarget.Length > 0)
			{
				AudioManager.it().playSFXAtPosition(m_soundEffectOnTarget, eAudioChannel.eAudioChannelCombat, getTarget().getPosition(), false);
			}
		}

		//spend the power (mana) for this talent
		if (manaCost != 0)
		{
			// If the owner has no power-store talent, nothing is spent.
			UnitTalentPowerStore power = (UnitTalentPowerStore)getOwner().getTalent(UnitTalentPowerStore.getNameStatic());
			if (power != null)
			{
				power.spendPower(manaCost);
			}
		}

		// Marks the heal as done so the next update or animation event pops the state rather than
		// healing twice.
		m_debugDelayToCauseTheHealToTakeAFrameToExecute = true;
	}
}
