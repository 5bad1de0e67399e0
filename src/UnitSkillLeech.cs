/*
 * Implements a targeted skill that rolls a dice amount, lowers one property of a nearby non-enemy
 * unit by that amount and raises one property of its owner by the same amount. The editor export
 * and SQL import functions describe and map the seven settings the constructor reads, and the
 * static registrar ties them and create to the name "leech". At runtime onPush either runs
 * doAction at once or starts an animation whose first event runs doAction and whose next event
 * pops the state. The m_performedAction and m_addedStatusEffect flags carry state between these
 * calls until onDungeonStateChangedFrom sees the player turn end.
 */
#region

using System;
using ExtensionMethods;
using UnityEngine;
using Color = UnityEngine.Color;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

#endregion

public class UnitSkillLeech : IUnitSkillWithTarget
{
	/// <summary>
	/// An empty string makes onPush run doAction straight away instead of waiting for an animation
	/// event.
	/// </summary>
	private string m_animation;

	/// <summary>
	/// Dice expression that DiceMaths evaluates against the target each time doAction runs, so the
	/// amount is rolled afresh per use.
	/// </summary>
	private string m_leechAmount;

	/// <summary>
	/// Besides naming the property, its integer value picks the slot in the stat-mod array that
	/// receives the negative amount.
	/// </summary>
	private eCharacterProperty m_leechProperty;

	/// <summary>
	/// Its integer value picks the slot in the owner's stat-mod array that receives the positive
	/// amount.
	/// </summary>
	private eCharacterProperty m_boostedProperty;

	/// <summary>
	/// Set once doAction adds this skill as a status effect on the owner, so the end of the player
	/// turn knows to remove it.
	/// </summary>
	private bool m_addedStatusEffect;

	/// <summary>
	/// Stays true from doAction until the player turn ends; it blocks canBeTriggered and makes the
	/// next animation event pop the state instead of acting again.
	/// </summary>
	private bool m_performedAction;

	/// <summary>
	/// Only consulted when the leeched or boosted property is eMaxWounds; it then switches that
	/// side from a stat modifier to direct damage or healing.
	/// </summary>
	private bool m_treatMaxWoundsAsWounds;

	public UnitSkillLeech(NSMutableDictionary dict)
		: base(dict)
	{
		this.m_leechAmount = (string)dict.objectForKey("leech_amount");
		this.m_leechProperty = (eCharacterProperty)dict.objectForKey("leech_property").intValue();
		this.m_boostedProperty = (eCharacterProperty)dict.objectForKey("boosted_property").intValue();
		this.m_treatMaxWoundsAsWounds = dict.objectForKey("maxWoundsAsWounds").boolValue();
		this.m_animation = (string)dict.objectForKey("animation");
		this.m_addedStatusEffect = false;
		this.m_performedAction = false;
		// The skill counts as a positive effect and may only target units in the same group;
		// isValidTarget narrows this further by range.
		this.setStatusEffectType(eStatusEffectType.eStatusEffectPositive);
		this.setTargettingType(eTargettingType.eTargettingSameGroup);
	}

	/// <summary>
	/// Static initializer that pairs the name "leech" with the creation, editor export and SQL
	/// import functions below.
	/// </summary>
	private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(UnitSkillLeech.getNameStatic(), new IUnitTalentCreationFunction(UnitSkillLeech.create), new EditorExportFunction(UnitSkillLeech.getEditorExportDictionary), new EditorImportFunction(UnitSkillLeech.convertSQLDictionaryToGameDictionary));

	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary nSMutableDictionary = new NSMutableDictionary();
		nSMutableDictionary.setObjectforKey(UnitSkillLeech.getNameStatic(), "name");
		int num = 0;
		// Entries are keyed by their pindex as a string, "0" to "6", and each holds a name,
		// tooltip, type, pindex and empty sql field.
		NSMutableDictionary nSMutableDictionary2 = new NSMutableDictionary();
		NSMutableDictionary nSMutableDictionary3 = new NSMutableDictionary();
		nSMutableDictionary3.setObjectforKey("Target effect", "name");
		nSMutableDictionary3.setObjectforKey("eg 'greentarget'", "tooltip");
		nSMutableDictionary3.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary3.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary3.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary3, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary4 = new NSMutableDictionary();
		nSMutableDictionary4.setObjectforKey("Selected target effect", "name");
		nSMutableDictionary4.setObjectforKey("eg 'greentargetbright'", "tooltip");
		nSMutableDictionary4.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary4.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary4.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary4, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary5 = new NSMutableDictionary();
		nSMutableDictionary5.setObjectforKey("Property Leeched", "name");
		nSMutableDictionary5.setObjectforKey("property type", "tooltip");
		nSMutableDictionary5.setObjectforKey(NSNumber.numberWithInt(0), "type");
		nSMutableDictionary5.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary5.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary5, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary6 = new NSMutableDictionary();
		nSMutableDictionary6.setObjectforKey("Property Boosted", "name");
		nSMutableDictionary6.setObjectforKey("property type", "tooltip");
		nSMutableDictionary6.setObjectforKey(NSNumber.numberWithInt(0), "type");
		nSMutableDictionary6.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary6.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary6, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary7 = new NSMutableDictionary();
		nSMutableDictionary7.setObjectforKey("Amount", "name");
		nSMutableDictionary7.setObjectforKey("Dicemaths", "tooltip");
		nSMutableDictionary7.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary7.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary7.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary7, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary8 = new NSMutableDictionary();
		nSMutableDictionary8.setObjectforKey("Max wounds as Wounds", "name");
		nSMutableDictionary8.setObjectforKey(string.Empty, "tooltip");
		nSMutableDictionary8.setObjectforKey(NSNumber.numberWithInt(0), "type");
		nSMutableDictionary8.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary8.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary8, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary9 = new NSMutableDictionary();
		nSMutableDictionary9.setObjectforKey("Animation", "name");
		nSMutableDictionary9.setObjectforKey(string.Empty, "tooltip");
		nSMutableDictionary9.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary9.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary9.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary9, NSNumber.numberWithInt(num).stringValue());
		// All seven settings go under "required"; the "optional" map is left empty.
		nSMutableDictionary.setObjectforKey(nSMutableDictionary2, "required");
		NSMutableDictionary nSMutableDictionary10 = new NSMutableDictionary();
		nSMutableDictionary.setObjectforKey(nSMutableDictionary10, "optional");
		return nSMutableDictionary;
	}

	/// <summary>
	/// Copies id and type, then reads columns p1 to p7 into the keys the constructor reads, so
	/// editor pindex n maps to column p(n+1); for example pindex 4, "Amount", comes from p5 as
	/// "leech_amount". Missing columns leave their key out.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary nSMutableDictionary = new NSMutableDictionary();
		object obj = sql.objectForKey("id");
		if (obj != null)
		{
			nSMutableDictionary.setObjectforKey(obj, "id");
		}
		object obj2 = sql.objectForKey(typeIdentifier);
		if (obj2 != null)
		{
			nSMutableDictionary.setObjectforKey(obj2, "type");
		}
		const int num = 1;
		NSObject nSObject = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			1
		}));
		if (nSObject != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject, "targeteffect");
		}
		int num2 = num + 1;
		NSObject nSObject2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			num2
		}));
		if (nSObject2 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject2, "selectedtargeteffect");
		}
		int num3 = num2 + 1;
		NSObject nSObject3 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			num3
		}));
		if (nSObject3 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject3, "leech_property");
		}
		int num4 = num3 + 1;
		NSObject nSObject4 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			num4
		}));
		if (nSObject4 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject4, "boosted_property");
		}
		int num5 = num4 + 1;
		NSObject nSObject5 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			num5
		}));
		if (nSObject5 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject5, "leech_amount");
		}
		int num6 = num5 + 1;
		NSObject nSObject6 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			num6
		}));
		if (nSObject6 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject6, "maxWoundsAsWounds");
		}
		int num7 = num6 + 1;
		NSObject nSObject7 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			num7
		}));
		if (nSObject7 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject7, "animation");
		}
		return nSMutableDictionary;
	}

	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitSkillLeech(dict);
	}

	public static string getNameStatic()
	{
		return "leech";
	}

	public override string getNameIUnitTalent()
	{
		return UnitSkillLeech.getNameStatic();
	}

	public override bool respondsToIUnitTalent(string typeName)
	{
		// Answers true for its own name and defers every other name to the base class.
		if (!typeName.Equals(UnitSkillLeech.getNameStatic()))
		{
			return base.IUnitTalentRespondsToIUnitTalent(typeName);
		}
		return true;
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	public override void startDisplayingOptions()
	{
		// Caches the animation while targets are shown so it is ready when onPush requests it.
		if (this.m_animation.Length != 0)
		{
			this.getOwner().cacheAnimation(this.m_animation);
		}
		base.startDisplayingOptions();
	}

	public override float getPercentageChanceToHitTarget()
	{
		// The leech always lands on a chosen target; there is no hit roll.
		return 100;
	}

	public override void onPush()
	{
		base.onPush();
		if (this.m_animation.Length != 0)
		{
			this.getOwner().requestAnimation(this.m_animation, false, 1);
		}
		else
		{
			this.doAction();
			this.onMechanicPerformed();
		}
	}

	public override void onAnimationEvent(AnimationEvent eventVar)
	{
		// The first animation event performs the leech; the next one, arriving after
		// m_performedAction is set, ends this state.
		if (this.m_performedAction)
		{
			this.getOwner().popState(this);
		}
		else
		{
			this.doAction();
		}
	}

	public override void onDungeonStateChangedFrom(string stateName)
	{
		// Only the end of the player turn resets the skill, so it can be used once per player
		// turn.
		if (stateName != DungeonStatePlayerTurn.getNameStatic())
		{
			return;
		}
		if (this.m_addedStatusEffect)
		{
			this.getOwner().removeStatusEffect(this);
		}
		this.m_performedAction = false;
	}

	public override bool canBeTriggered()
	{
		// Needs the dungeon idle and not in its idling step, a standing owner with a nonzero
		// eAttacks value, no earlier use this turn and no spent one-time use.
		return !this.m_performedAction && Dungeon.it().isIdle() && !Dungeon.it().isIdling() && this.getOwner().isStanding() && this.getOwner().getProperty(eCharacterProperty.eAttacks) != 0 && !this.getHasBeenOneTimeUsed();
	}

	protected override bool isValidTarget(Unit target)
	{
		float num = VectorMathHelpers.Vector4Distance(target.getPosition(), this.getOwner().getPosition());
		// A target must be within a distance of 1.5 of the owner, not the owner itself, alive, and
		// not an enemy by player type.
		return num <= 1.5f && (object)target != (object)this.getOwner() && target.isAlive() && !GlobalMembersBoardColourAsset.areEnemies(this.getOwner().getPlayerType(), target.getPlayerType());
	}

	private void doAction()
	{
		// The roll is made against the target, and the same result is both subtracted and added
		// below.
		int resultFromStringForUnit = DiceMaths.it().getResultFromStringForUnit(this.getTarget(), this.m_leechAmount, DiceRollMode.eDiceRollResult);
		CombatTextManager.it().triggerCombatTextUp(this.getTarget().getPosition(), 0f, UIColor.whiteColor, 1f, this.getDisplayName());
		// With the max-wounds flag, leeching max wounds becomes real damage, dealt only when the
		// target's get-hit talent reports nonzero wounds.
		if (this.m_leechProperty == eCharacterProperty.eMaxWounds && this.m_treatMaxWoundsAsWounds)
		{
			UnitTalentGetHit getHitTalent = this.getTarget().getGetHitTalent();
			if (getHitTalent.getWounds() != 0)
			{
				getHitTalent.takeDamage(resultFromStringForUnit, this.getOwner().getPosition(), true);
			}
		}
		else
		{
			// Builds one string per index 0 to 16, all "0" except the leeched property's slot; a
			// roll of 3 on property index 5 puts "-3" in slot 5.
			NSMutableArray nSMutableArray = new NSMutableArray().initWithCapacity(17);
			for (int i = 0; i < 17; i++)
			{
				if (i == (int)this.m_leechProperty)
				{
					string value = NSString.stringWithFormat("%i", new object[]
					{
						-resultFromStringForUnit
					});
					nSMutableArray.addObject(value);
				}
				else
				{
					nSMutableArray.addObject("0");
				}
			}
			// The modifier is temporary and tied to the player turn state name, so it lasts until
			// that state ends.
			GlobalMembersDungeonHelper.createAndAddStatModTalentToUnitTemporary(this.getTarget(), DungeonStatePlayerTurn.getNameStatic(), 1, nSMutableArray);
		}
		if (this.m_boostedProperty == eCharacterProperty.eMaxWounds && this.m_treatMaxWoundsAsWounds)
		{
			UnitTalentGetHit getHitTalent2 = this.getOwner().getGetHitTalent();
			// With the max-wounds flag, boosting max wounds heals the owner by the rolled amount
			// instead of adding a modifier.
			getHitTalent2.applyHealing(resultFromStringForUnit, true);
		}
		else
		{
			NSMutableArray nSMutableArray2 = new NSMutableArray().initWithCapacity(17);
			for (int j = 0; j < 17; j++)
			{
				if (j == (int)this.m_boostedProperty)
				{
					string value2 = NSString.stringWithFormat("%i", new object[]
					{
						resultFromStringForUnit
					});
					nSMutableArray2.addObject(value2);
				}
				else
				{
					nSMutableArray2.addObject("0");
				}
			}
			// The owner carries this skill as a status effect while its boost lasts;
			// onDungeonStateChangedFrom removes it when the player turn ends.
			this.m_addedStatusEffect = true;
			this.getOwner().addStatusEffect(this);
			GlobalMembersDungeonHelper.createAndAddStatModTalentToUnitTemporary(this.getOwner(), DungeonStatePlayerTurn.getNameStatic(), 1, nSMutableArray2);
		}
		// Set last so both halves run before the skill counts as used.
		this.m_performedAction = true;
	}
}
