/*
 * Implements a self-targeted skill that damages every visible, standing enemy holding a spell-pool
 * talent when its animation fires; each such enemy may resist. onPush starts the configured
 * animation and clears the completion flag. The first animation event plays the caster effect and
 * resolves each hit through CombatManager, and the next event pops the skill and reports the
 * mechanic. canBeTriggered allows use only while some visible enemy has a spell pool. The editor
 * export and SQL import functions translate seven parameters between database columns and the
 * constructor's keys.
 */
using System;
using System.Xml.Serialization;
using ExtensionMethods;
using UnityEngine;

public class UnitSkillDamageMagicUsers : IUnitSkillWithTarget
{
	private string m_animation;

	private string m_casterEffect;

	/// <summary>
	/// Dice-maths string for damage, rolled for the owner separately for each enemy that fails to
	/// resist.
	/// </summary>
	private string m_damageDice;

	/// <summary>
	/// Resist roll string, also rolled for the owner; a result at or above m_resistValue counts as
	/// a resist.
	/// </summary>
	private string m_resistDice;

	private int m_resistValue;

	/// <summary>
	/// Set once the first animation event has resolved the hits, so the next event ends the skill;
	/// onPush clears it for each use.
	/// </summary>
	private bool m_completedEvent;

	/// <summary>
	/// Registers the name, factory, editor export and SQL import functions during type
	/// initialisation.
	/// </summary>
	private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(UnitSkillDamageMagicUsers.getNameStatic(), new IUnitTalentCreationFunction(UnitSkillDamageMagicUsers.create), new EditorExportFunction(UnitSkillDamageMagicUsers.getEditorExportDictionary), new EditorImportFunction(UnitSkillDamageMagicUsers.convertSQLDictionaryToGameDictionary));

	public UnitSkillDamageMagicUsers(NSMutableDictionary dict) : base(dict)
	{
		// Strings are read with direct casts, so each of these keys must be absent or hold a
		// string.
		this.m_animation = (string)dict.objectForKey("animation");
		this.m_casterEffect = (string)dict.objectForKey("caster_effect");
		this.m_damageDice = (string)dict.objectForKey("damage");
		this.m_resistDice = (string)dict.objectForKey("resist_dice");
		this.m_resistValue = dict.objectForKey("resist_value").intValue();
		this.m_completedEvent = false;
		this.setTargettingType(eTargettingType.eTargettingSelf);
	}

	/// <summary>
	/// Lists seven editor parameters keyed "0" to "6". Type 2 is used for the six strings and type
	/// 0 for the resist value; optional is empty.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary nSMutableDictionary = new NSMutableDictionary();
		nSMutableDictionary.setObjectforKey(UnitSkillDamageMagicUsers.getNameStatic(), "name");
		int num = 0;
		NSMutableDictionary nSMutableDictionary2 = new NSMutableDictionary();
		NSMutableDictionary nSMutableDictionary3 = new NSMutableDictionary();
		nSMutableDictionary3.setObjectforKey("Target effect", "name");
		nSMutableDictionary3.setObjectforKey("eg 'target'", "tooltip");
		nSMutableDictionary3.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary3.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary3.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary3, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary4 = new NSMutableDictionary();
		nSMutableDictionary4.setObjectforKey("Selected target effect", "name");
		nSMutableDictionary4.setObjectforKey("eg 'targetbright'", "tooltip");
		nSMutableDictionary4.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary4.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary4.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary4, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary5 = new NSMutableDictionary();
		nSMutableDictionary5.setObjectforKey("Animation", "name");
		nSMutableDictionary5.setObjectforKey(string.Empty, "tooltip");
		nSMutableDictionary5.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary5.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary5.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary5, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary6 = new NSMutableDictionary();
		nSMutableDictionary6.setObjectforKey("Caster Effect", "name");
		nSMutableDictionary6.setObjectforKey(string.Empty, "tooltip");
		nSMutableDictionary6.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary6.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary6.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary6, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary7 = new NSMutableDictionary();
		nSMutableDictionary7.setObjectforKey("Damage Dice", "name");
		nSMutableDictionary7.setObjectforKey(string.Empty, "tooltip");
		nSMutableDictionary7.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary7.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary7.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary7, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary8 = new NSMutableDictionary();
		nSMutableDictionary8.setObjectforKey("Resist Dice", "name");
		nSMutableDictionary8.setObjectforKey("dice to roll for resist", "tooltip");
		nSMutableDictionary8.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary8.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary8.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary8, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary9 = new NSMutableDictionary();
		nSMutableDictionary9.setObjectforKey("Resist Value", "name");
		nSMutableDictionary9.setObjectforKey("value needed or higher to resist", "tooltip");
		nSMutableDictionary9.setObjectforKey(NSNumber.numberWithInt(0), "type");
		nSMutableDictionary9.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary9.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary9, NSNumber.numberWithInt(num).stringValue());
		num++;
		nSMutableDictionary.setObjectforKey(nSMutableDictionary2, "required");
		NSMutableDictionary nSMutableDictionary10 = new NSMutableDictionary();
		nSMutableDictionary.setObjectforKey(nSMutableDictionary10, "optional");
		return nSMutableDictionary;
	}

	/// <summary>
	/// Reads p1 to p7 in pindex order into targeteffect, selectedtargeteffect, animation,
	/// caster_effect, damage, resist_dice and resist_value. A missing column leaves its key out.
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
		int num = 1;
		NSObject nSObject = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			num
		}));
		if (nSObject != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject, "targeteffect");
		}
		num++;
		NSObject nSObject2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			num
		}));
		if (nSObject2 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject2, "selectedtargeteffect");
		}
		num++;
		NSObject nSObject3 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			num
		}));
		if (nSObject3 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject3, "animation");
		}
		num++;
		NSObject nSObject4 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			num
		}));
		if (nSObject4 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject4, "caster_effect");
		}
		num++;
		NSObject nSObject5 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			num
		}));
		if (nSObject5 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject5, "damage");
		}
		num++;
		NSObject nSObject6 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			num
		}));
		if (nSObject6 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject6, "resist_dice");
		}
		num++;
		NSObject nSObject7 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			num
		}));
		if (nSObject7 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject7, "resist_value");
		}
		num++;
		return nSMutableDictionary;
	}

	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitSkillDamageMagicUsers(dict);
	}

	public static string getNameStatic()
	{
		return "damage_magic_users";
	}

	public override string getNameIUnitTalent()
	{
		return UnitSkillDamageMagicUsers.getNameStatic();
	}

	public override bool respondsToIUnitTalent(string typeName)
	{
		return typeName.Equals(UnitSkillDamageMagicUsers.getNameStatic()) || base.IUnitTalentRespondsToIUnitTalent(typeName);
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	/// <summary>
	/// Always reports 100; whether an enemy resists is decided separately in onAnimationEvent.
	/// </summary>
	public override float getPercentageChanceToHitTarget()
	{
		return 100f;
	}

	/// <summary>
	/// Caches the configured animation on the owner while options are shown, and skips a null or
	/// empty name.
	/// </summary>
	public override void startDisplayingOptions()
	{
		if (this.m_animation != null && this.m_animation.Length > 0)
		{
			this.getOwner().cacheAnimation(this.m_animation);
		}
		base.startDisplayingOptions();
	}

	/// <summary>
	/// Works in two phases. The first event applies all hits and sets m_completedEvent. The next
	/// event pops the skill and then reports the mechanic, so the animation needs a second event to
	/// finish the skill.
	/// </summary>
	public override void onAnimationEvent(AnimationEvent eventVar)
	{
		if (this.m_completedEvent)
		{
			this.getOwner().popState(this);
			this.onMechanicPerformed();
			return;
		}
		if (this.m_casterEffect != null && this.m_casterEffect.Length > 0)
		{
			// Places the caster effect with an identity matrix whose translation column is set to
			// the owner's position.
			Matrix4x4 identity = Matrix4x4.identity;
			identity.SetColumn(3, this.getOwner().getPosition());
			EffectManager.it().triggerTemporaryEffect(this.m_casterEffect, identity);
		}
		UnitList unitList = new UnitList();
		this.getOwner().getListOfVisibleEnemies(unitList, true);
		foreach (Unit unit in unitList)
		{
			// Only standing enemies that hold a spell-pool talent are hit; the rest of the list is
			// ignored.
			if (unit.isStanding())
			{
				IUnitTalent talent = unit.getTalent(UnitTalentSpellPool.getNameStatic());
				if (talent != null)
				{
					CombatResult combatResult = null;
					// Both rolls are evaluated for the owner, not the enemy. With a resist value
					// of 4, a roll of 4 or more registers a localised resist miss in white, and a
					// roll of 3 rolls damage and registers a magic attack.
					int resultFromStringForUnit = DiceMaths.it().getResultFromStringForUnit(this.getOwner(), this.m_resistDice, DiceRollMode.eDiceRollResult);
					if (resultFromStringForUnit >= this.m_resistValue)
					{
						combatResult = CombatManager.it().registerMagicMiss(this, unit.getGetHitTalent(), Localisation.GetLocalisedString("LOC_RESIST"), UIColor.whiteColor);
					}
					else
					{
						int resultFromStringForUnit2 = DiceMaths.it().getResultFromStringForUnit(this.getOwner(), this.m_damageDice, DiceRollMode.eDiceRollResult);
						combatResult = CombatManager.it().registerMagicAttack(this, unit.getGetHitTalent(), resultFromStringForUnit2);
					}
					// Only a non-null result is passed to applyAttack.
					if (combatResult != null)
					{
						CombatManager.it().applyAttack(ref combatResult);
					}
				}
			}
		}
		// Set even when no enemy was hit, so the next animation event ends the skill.
		this.m_completedEvent = true;
	}

	/// <summary>
	/// Needs the base conditions plus a visible enemy with a spell-pool talent. Unlike the hit
	/// loop, this check does not require the enemy to be standing.
	/// </summary>
	public override bool canBeTriggered()
	{
		if (!base.canBeTriggered())
		{
			return false;
		}
		UnitList unitList = new UnitList();
		this.getOwner().getListOfVisibleEnemies(unitList, true);
		foreach (Unit unit in unitList)
		{
			IUnitTalent talent = unit.getTalent(UnitTalentSpellPool.getNameStatic());
			if (talent != null)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Starts the animation at speed 1 and clears the flag so each use runs through both
	/// animation-event phases again.
	/// </summary>
	public override void onPush()
	{
		base.onPush();
		if (this.m_animation != null && this.m_animation.Length > 0)
		{
			this.getOwner().requestAnimation(this.m_animation, false, 1f);
		}
		this.m_completedEvent = false;
	}

	/// <summary>
	/// Returns the unrolled dice string.
	/// </summary>
	public string getDamageDice()
	{
		return this.m_damageDice;
	}

	/// <summary>
	/// Any living, placed unit passes, but the hits are taken from the visible-enemy list, not from
	/// this target.
	/// </summary>
	protected override bool isValidTarget(Unit target)
	{
		return target.isAlive() && target.isPlaced();
	}
}
