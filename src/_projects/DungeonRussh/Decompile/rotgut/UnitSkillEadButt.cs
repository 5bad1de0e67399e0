/*
 * Implements a projectile-magic skill that picks a random visible enemy whose power store appears
 * during the power phase, faces it and pushes itself as a state. onPush rolls the hit in advance
 * and keeps the resulting CombatResult. The first animation event applies it, plays the target
 * effect and clears the target; the next event reports the mechanic and pops the skill. The editor
 * export and SQL import functions cover six parameters, and this class's constructor reads two of
 * them.
 */
using System;
using System.Xml.Serialization;
using ExtensionMethods;
using UnityEngine;

public class UnitSkillEadButt : UnitSkillProjectileMagic
{
	private string m_damage;

	private string m_targetEffect;

	/// <summary>
	/// Filled in onPush and applied on the next animation event; passing it by ref lets applyAttack
	/// change the stored value.
	/// </summary>
	private CombatResult m_combatResult;

	private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(UnitSkillEadButt.getNameStatic(), new IUnitTalentCreationFunction(UnitSkillEadButt.create), new EditorExportFunction(UnitSkillEadButt.getEditorExportDictionary), new EditorImportFunction(UnitSkillEadButt.convertSQLDictionaryToGameDictionary));

	/// <summary>
	/// Reads damage and target_effect here; the same dictionary also goes to the base constructor.
	/// </summary>
	public UnitSkillEadButt(NSMutableDictionary dict) : base(dict)
	{
		this.m_damage = (string)dict.objectForKey("damage");
		this.m_targetEffect = (string)dict.objectForKey("target_effect");
		this.m_combatResult = null;
	}

	/// <summary>
	/// Lists six editor parameters keyed "0" to "5", with type 2 for the three strings and type 0
	/// for the numbers. No optional entry is added.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary nSMutableDictionary = new NSMutableDictionary();
		nSMutableDictionary.setObjectforKey(UnitSkillEadButt.getNameStatic(), "name");
		int num = 0;
		NSMutableDictionary nSMutableDictionary2 = new NSMutableDictionary();
		NSMutableDictionary nSMutableDictionary3 = new NSMutableDictionary();
		nSMutableDictionary3.setObjectforKey("Animation", "name");
		nSMutableDictionary3.setObjectforKey(string.Empty, "tooltip");
		nSMutableDictionary3.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary3.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary3.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary3, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary4 = new NSMutableDictionary();
		nSMutableDictionary4.setObjectforKey("Damage", "name");
		nSMutableDictionary4.setObjectforKey("Dicemaths relative to target", "tooltip");
		nSMutableDictionary4.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary4.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary4.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary4, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary5 = new NSMutableDictionary();
		nSMutableDictionary5.setObjectforKey("Target VFX", "name");
		nSMutableDictionary5.setObjectforKey("visual effect to play on target", "tooltip");
		nSMutableDictionary5.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary5.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary5.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary5, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary6 = new NSMutableDictionary();
		nSMutableDictionary6.setObjectforKey("Shot count", "name");
		nSMutableDictionary6.setObjectforKey(string.Empty, "tooltip");
		nSMutableDictionary6.setObjectforKey(NSNumber.numberWithInt(0), "type");
		nSMutableDictionary6.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary6.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary6, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary7 = new NSMutableDictionary();
		nSMutableDictionary7.setObjectforKey("Hit chance", "name");
		nSMutableDictionary7.setObjectforKey("Roll this or higher on 1D6", "tooltip");
		nSMutableDictionary7.setObjectforKey(NSNumber.numberWithInt(0), "type");
		nSMutableDictionary7.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary7.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary7, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary8 = new NSMutableDictionary();
		nSMutableDictionary8.setObjectforKey("Can target enemies", "name");
		nSMutableDictionary8.setObjectforKey("Defaults to 1", "tooltip");
		nSMutableDictionary8.setObjectforKey(NSNumber.numberWithInt(0), "type");
		nSMutableDictionary8.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary8.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary8, NSNumber.numberWithInt(num).stringValue());
		num++;
		nSMutableDictionary.setObjectforKey(nSMutableDictionary2, "required");
		return nSMutableDictionary;
	}

	/// <summary>
	/// Reads p1 to p6 in pindex order into animation, damage, target_effect, shotcount, hitchance
	/// and targetenemies. A missing column leaves its key out.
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
			nSMutableDictionary.setObjectforKey(nSObject, "animation");
		}
		num++;
		NSObject nSObject2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			num
		}));
		if (nSObject2 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject2, "damage");
		}
		num++;
		NSObject nSObject3 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			num
		}));
		if (nSObject3 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject3, "target_effect");
		}
		num++;
		NSObject nSObject4 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			num
		}));
		if (nSObject4 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject4, "shotcount");
		}
		num++;
		NSObject nSObject5 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			num
		}));
		if (nSObject5 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject5, "hitchance");
		}
		num++;
		NSObject nSObject6 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			num
		}));
		if (nSObject6 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject6, "targetenemies");
		}
		num++;
		return nSMutableDictionary;
	}

	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitSkillEadButt(dict);
	}

	public static string getNameStatic()
	{
		return "ead_butt";
	}

	public override string getNameIUnitTalent()
	{
		return UnitSkillEadButt.getNameStatic();
	}

	public override bool respondsToIUnitTalent(string typeName)
	{
		return typeName.Equals(UnitSkillEadButt.getNameStatic()) || base.IUnitTalentRespondsToIUnitTalent(typeName);
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	/// <summary>
	/// Works in two phases. While a target is set, the stored result is applied, the effect plays
	/// and the target is cleared; the following event, with no target, ends the skill.
	/// </summary>
	public override void onAnimationEvent(AnimationEvent eventVar)
	{
		if (this.getTarget() != null)
		{
			CombatManager.it().applyAttack(ref this.m_combatResult);
			if (this.m_targetEffect != null)
			{
				EffectManager.it().triggerTemporaryEffect(this.m_targetEffect, this.getTarget());
			}
			this.setTarget(null);
		}
		else
		{
			// Reports the mechanic before popping, the reverse of the order used in the
			// magic-users skill.
			this.onMechanicPerformed();
			this.getOwner().popState(this);
		}
	}

	public override void onPush()
	{
		base.onPush();
		// The null check and animation caching use the owner's current target, while the roll
		// below uses this skill's own target from performMechanic.
		Unit target = this.getOwner().getTarget();
		if (target == null)
		{
			return;
		}
		target.cacheAnimation("gethit");
		UnitTalentGetHit getHitTalent = this.getTarget().getGetHitTalent();
		// Hits when rollDice(2, 6) reaches the target's level plus one, so a level 4 target needs
		// 5 or more. The damage string is evaluated against the target.
		int num = this.getTarget().getLevel() + 1;
		int num2 = Dungeon.it().rollDice(2, 6);
		if (num2 >= num)
		{
			int resultFromStringForUnit = DiceMaths.it().getResultFromStringForUnit(this.getTarget(), this.m_damage, DiceRollMode.eDiceRollResult);
			this.m_combatResult = CombatManager.it().registerMagicAttack(this, getHitTalent, resultFromStringForUnit);
		}
		else
		{
			// A miss is registered with the localised miss text in white.
			this.m_combatResult = CombatManager.it().registerMagicMiss(this, getHitTalent, Localisation.GetLocalisedString("LOC_MISS"), UIColor.whiteColor);
		}
	}

	/// <summary>
	/// Chooses a random eligible enemy. An enemy is eligible when it is standing and its power
	/// store appears during the power phase. With no visible enemies, nothing happens and the skill
	/// is not pushed.
	/// </summary>
	public override void performMechanic()
	{
		UnitList unitList = new UnitList();
		this.getOwner().getListOfVisibleEnemies(unitList, true);
		int num = unitList.size();
		if (num == 0)
		{
			return;
		}
		// A random index over every visible enemy, ineligible ones included.
		long num2 = (long)(Dungeon.it().rand() % (uint)num);
		Unit unit = null;
		// Every enemy lowers the counter, and the first eligible one reached at zero or below is
		// taken. For example, with [A ineligible, B eligible, C ineligible, D eligible] and index
		// 2: A gives 1, B gives 0, C gives -1, and D is picked.
		foreach (Unit unit2 in unitList)
		{
			if (!unit2.isStanding() || unit2.getPowerStore() == null || !unit2.getPowerStore().getAppearsDuringPowerPhase())
			{
				num2 -= 1L;
			}
			else
			{
				unit = unit2;
				if (num2 <= 0L)
				{
					this.setTarget(unit);
					break;
				}
				num2 -= 1L;
			}
		}
		// If the index passes every eligible enemy, the last eligible one seen is used.
		if (this.getTarget() == null && unit != null)
		{
			this.setTarget(unit);
		}
		if (this.getTarget() != null)
		{
			this.getOwner().setTargetFacing(GlobalMembersDungeonHelper.getFacing(this.getOwner(), this.getTarget()));
			this.getOwner().pushState(this);
		}
	}

	/// <summary>
	/// Valid only for units of an opposing player type that hold a power-store talent.
	/// </summary>
	protected override bool isValidTarget(Unit target)
	{
		return GlobalMembersBoardColourAsset.areEnemies(target.getPlayerType(), this.getOwner().getPlayerType()) && target.getTalent(UnitTalentPowerStore.getNameStatic()) != null;
	}
}
