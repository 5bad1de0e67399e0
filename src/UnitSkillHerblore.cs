/*
 * Defines a herb-healing skill that heals or hurts a nearby unit in the owner's group according to
 * a six-sided roll. The constructor reads the dictionary built by
 * convertSQLDictionaryToGameDictionary, whose column order follows the editor export schema.
 * onPush either starts the animation, or heals and pops the state at once; with an animation, the
 * first animation event calls doHealing and the next pops the state. m_performedAction blocks
 * canBeTriggered after one use and is cleared only when the dungeon leaves the player-turn state.
 */
using System;
using UnityEngine;

//Types: HealingHerb

public class UnitSkillHerblore : IUnitSkillWithTarget
{
	/// <summary>
	/// An empty string means no animation. Later tests check Length, and the importer stores an
	/// empty string when the column is blank.
	/// </summary>
	String m_animation;
	/// <summary>
	/// Dice-maths damage dealt to the target on a roll of 1.
	/// </summary>
	String m_failureDamage;
	/// <summary>
	/// Dice-maths heal used on a roll of 4 or 5.
	/// </summary>
	String m_successHeal;
	/// <summary>
	/// Dice-maths heal used on a roll of 6.
	/// </summary>
	String m_perfectHeal;
	/// <summary>
	/// Set by doHealing. It routes the second animation event to popping the state and keeps
	/// canBeTriggered false until the player turn ends.
	/// </summary>
	bool m_performedAction;
	
	public UnitSkillHerblore( NSMutableDictionary dict) : base(dict)
	{
		m_animation = (String)dict.objectForKey("animation");
		m_failureDamage = (String)dict.objectForKey("faildamage");
		m_successHeal = (String)dict.objectForKey("successheal");
		m_perfectHeal = (String)dict.objectForKey("perfectheal");

		m_performedAction = false;

		// Targets come from the owner's group and are further limited by isValidTarget.
		setTargettingType(eTargettingType.eTargettingSameGroup);
	}
	
	// Legacy parser.
	private static IUnitTalentRegistrar s_registrar = 
	new IUnitTalentRegistrar(getNameStatic(), new IUnitTalentCreationFunction(create), new EditorExportFunction(getEditorExportDictionary), new EditorImportFunction(convertSQLDictionaryToGameDictionary));
	
	// Parser.
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary tree = new NSMutableDictionary();
		
		//base
		tree.setObjectforKey(getNameStatic(), "name");
		// paramIndex runs on across both dictionaries: the required entries take pindex 0 to 4 and
		// the optional animation takes 5, read back from SQL columns p1 to p6.
		int paramIndex = 0;
		// Required
		NSMutableDictionary requiredDictionary = new NSMutableDictionary();
		{			
			{
				NSMutableDictionary subDict = new NSMutableDictionary();
				subDict.setObjectforKey("Failure damage", "name");
				subDict.setObjectforKey("Dicemaths", "tooltip");
				subDict.setObjectforKey((NSNumber.numberWithInt((int)eOptionType.eOptionTypeString)), "type");
				
				subDict.setObjectforKey((NSNumber.numberWithInt(paramIndex)), "pindex");
				
				subDict.setObjectforKey(string.Empty, "sql");
				
				requiredDictionary.setObjectforKey(subDict, NSNumber.numberWithInt(paramIndex).stringValue());
				paramIndex += 1;
			}
			
			{
				NSMutableDictionary subDict = new NSMutableDictionary();
				subDict.setObjectforKey("Success healing", "name");
				subDict.setObjectforKey("Dicemaths", "tooltip");
				subDict.setObjectforKey((NSNumber.numberWithInt((int)eOptionType.eOptionTypeString)), "type");
				
				subDict.setObjectforKey((NSNumber.numberWithInt(paramIndex)), "pindex");
				
				subDict.setObjectforKey(string.Empty, "sql");
				
				requiredDictionary.setObjectforKey(subDict, NSNumber.numberWithInt(paramIndex).stringValue());
				paramIndex += 1;
			}
			
			{
				NSMutableDictionary subDict = new NSMutableDictionary();
				subDict.setObjectforKey("Amazing healing", "name");
				subDict.setObjectforKey("", "tooltip");
				subDict.setObjectforKey((NSNumber.numberWithInt((int)eOptionType.eOptionTypeNumber)), "type");
				
				subDict.setObjectforKey((NSNumber.numberWithInt(paramIndex)), "pindex");
				
				subDict.setObjectforKey(string.Empty, "sql");
				
				requiredDictionary.setObjectforKey(subDict, NSNumber.numberWithInt(paramIndex).stringValue());
				paramIndex += 1;
			}

			{
				NSMutableDictionary subDict = new NSMutableDictionary();
				subDict.setObjectforKey("Target effect", "name");
				subDict.setObjectforKey("eg 'greentarget'", "tooltip");
				subDict.setObjectforKey((NSNumber.numberWithInt((int)eOptionType.eOptionTypeString)), "type");
				
				subDict.setObjectforKey((NSNumber.numberWithInt(paramIndex)), "pindex");
				
				subDict.setObjectforKey(string.Empty, "sql");
				
				requiredDictionary.setObjectforKey(subDict, NSNumber.numberWithInt(paramIndex).stringValue());
				paramIndex += 1;
			}
			
			{
				NSMutableDictionary subDict = new NSMutableDictionary();
				subDict.setObjectforKey("Selected target effect", "name");
				subDict.setObjectforKey("eg 'greentargetbright'", "tooltip");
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
				NSMutableDictionary subDict = new NSMutableDictionary();
				subDict.setObjectforKey("Animation", "name");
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
	/// Copies p1 to p5 only when present, while the animation in p6 defaults to an empty string so
	/// that key is always set.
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
		// Column numbers are 1-based, one above the export pindex.
		int paramIndex = 1;
		
		//required
		NSObject failDamage = (NSObject)sql.objectForKey("p" + paramIndex);
		if (failDamage != null)
		{
			tree.setObjectforKey(failDamage, "faildamage");
		}
		paramIndex += 1;
		
		NSObject successHeal = (NSObject)sql.objectForKey("p" + paramIndex);
		if (successHeal != null)
		{
			tree.setObjectforKey(successHeal, "successheal");
		}
		paramIndex += 1;

		NSObject perfectHeal = (NSObject)sql.objectForKey("p" + paramIndex);
		if (perfectHeal != null)
		{
			tree.setObjectforKey(perfectHeal, "perfectheal");
		}
		paramIndex += 1;

		//XGNT-368: target effects
		NSObject targetEffect = (NSObject)sql.objectForKey("p" + paramIndex);
		if (targetEffect != null)
		{
			tree.setObjectforKey(targetEffect, "targeteffect");
		}
		paramIndex += 1;
		
		NSObject selectedTargetEffect = (NSObject)sql.objectForKey("p" + paramIndex);
		if (selectedTargetEffect != null)
		{
			tree.setObjectforKey(selectedTargetEffect, "selectedtargeteffect");
		}
		paramIndex += 1;
		
		//optional
		NSObject animation = (NSObject)sql.objectForKey("p" + paramIndex);
		if (animation == null || (typeof(System.String).IsInstanceOfType(animation.GetObject()) && animation.GetObject().Equals(System.String.Empty)))
		{//default
			animation = new NSObject(string.Empty);
		}
		tree.setObjectforKey(animation, "animation");
		paramIndex += 1;
		
		return tree;
	}

	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitSkillHerblore(dict);
	}

	public static string getNameStatic()
	{
		return "herblore";
	}

	public override string getNameIUnitTalent() { return (getNameStatic()); }
	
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
	/// Caches the animation during target selection so onPush can request it.
	/// </summary>
	public override void startDisplayingOptions()
	{
		if (m_animation.Length != 0)
		{
			getOwner().cacheAnimation(m_animation);
		}
		base.startDisplayingOptions();
	}

	public override float getPercentageChanceToHitTarget()
	{
		return 100f;
	}

	public override void onPush()
	{
		base.onPush();
		// Without an animation the heal happens at once, and the state pops itself only if it is
		// still on top.
		if (m_animation.Length != 0)
		{
			getOwner().requestAnimation(m_animation, false, 1.0f);
		}
		else
		{
			doHealing();
			onMechanicPerformed();

			if (getOwner().isTopState(this))
			{
				getOwner().popState(this);
			}
		}
	}
	
	public override void onAnimationEvent(AnimationEvent eventVar)
	{
		//when performing a herb healing, we need two animation events
		//one for the actual healing and once for during the start of the action, as we need to play an animation after that animation has ended
		if (m_performedAction)
		{
			// Second event: the heal has already run, so the state is popped.
			getOwner().popState(this);
		}
		else
		{
			// First event: roll and heal, which sets m_performedAction for the next event.
			doHealing();
		}
	}

	public override void onDungeonStateChangedFrom(string stateName)
	{
		//this is a player action, it can only have occurred if it is the player's turn
		if (stateName != DungeonStatePlayerTurn.getNameStatic())
		{
			// Only leaving the player-turn state clears the flag, so the skill can be used once
			// per player turn.
			return;
		}

		//tidy up
		m_performedAction = false;
	}

	public override bool canBeTriggered()
	{
		// Blocks reuse after one herb action until the flag is cleared.
		return !m_performedAction && base.canBeTriggered();
	}

	protected override bool isValidTarget(Unit target)
	{
		// Targets must be within 1.5 units of the owner, measured with Vector4Distance.
		float distance = VectorMathHelpers.Vector4Distance(target.getPosition(), getOwner().getPosition());
		if (distance > 1.5f)
		{
			return false;
		}
		UnitTalentGetHit getHit = target.getGetHitTalent();
		// Beyond range, only units whose getUnitWounds is below 1.0 qualify.
		return (getHit.getUnitWounds() < 1.0f);
	}

	private void doHealing()
	{
		// Fetched once before the roll and shared by every branch that changes wounds; the skill
		// name above the owner is shown whatever the outcome.
		UnitTalentGetHit getHit = getTarget().getGetHitTalent();
		
		//display the name of the ability above the herbalist to add some context
		CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(),
		                                           0.0f,
		                                           UIColor.whiteColor,
		                                           1.0f,
		                                           getDisplayName());
		
		// If rollD6 returns 1 to 6 evenly, the target takes damage 1 time in 6, gets nothing 2 in
		// 6, gets the normal heal 2 in 6 and the perfect heal 1 in 6.
		int roll = Dungeon.it().rollD6();
		switch (roll)
		{
		case 1:
			//deal damage to the target
			if (getHit.getWounds() != 0)
			{
				// Damage is dealt only to a target with non-zero wounds, and the achievement fires
				// when that damage leaves it at zero or below.
				getHit.takeDamage(DiceMaths.it().getResultFromStringForUnit(getOwner(), m_failureDamage, DiceRollMode.eDiceRollResult),
				                  getOwner().getPosition(),
				                  true);
				//killed instead of healing slept party, special achievement
				if (getHit.getWounds() <= 0)
				{
					AchievementManager.it().eventTriggered(eAchievementEvent.eSpecialKillInsteadOfHeal);
				}
			}
			break;
			
		case 2:
		case 3:
			// Rolls 2 and 3 only show the localised failure text above the target.
			CombatTextManager.it().triggerCombatTextUp(getTarget().getPosition(),
			                                           0.0f,
			                                           UIColor.redColor,
			                                           1.0f,
			                                           Localisation.GetLocalisedString("LOC_FAILED"));
			break;
			
		case 4:
		case 5:
			// Unlike UnitSkillHealUnit, no level bonus is added, and the healing is always
			// reported to CombatManager.
			int healAmount = DiceMaths.it().getResultFromStringForUnit(getOwner(), m_successHeal, DiceRollMode.eDiceRollResult);
			getHit.applyHealing(healAmount, true);
			CombatManager.it().reportHealing(getOwner(), getTarget(), healAmount);
			break;

		case 6:
			// Roll 6 uses the perfect-heal expression the same way.
			int perfectHealAmount = DiceMaths.it().getResultFromStringForUnit(getOwner(), m_perfectHeal, DiceRollMode.eDiceRollResult);
			getHit.applyHealing(perfectHealAmount, true);
			CombatManager.it().reportHealing(getOwner(), getTarget(), perfectHealAmount);
			break;
		}

		//tidy up
		m_performedAction = true;
	}
}
