/*
 * Defines a self-targeted group skill that heals every placed, wounded unit in the caster's group,
 * rolling its dice expression separately for each unit. Like the other group skills, it registers
 * its name, factory, editor fields and SQL conversion through a static registrar, and the editor
 * fields and the p1–p4 columns share one order. canBeTriggered requires power and at least one
 * wounded group member. Each use runs in this order: onPush starts the animation, the first
 * animation event heals, and the next animation event pops the state.
 */
using System;
using ExtensionMethods;

public class UnitSkillGroupHeal : IUnitSkillWithTarget
{
	private string m_animation;

	/// <summary>
	/// Holds a dice expression string rather than a number, and DiceMaths evaluates it once for
	/// each healed unit.
	/// </summary>
	private string m_healAmount;

	private bool m_triggered;

	private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

	/// <summary>
	/// Reads the keys written by convertSQLDictionaryToGameDictionary. The target effect keys stay
	/// in the dictionary given to the base.
	/// </summary>
	public UnitSkillGroupHeal(NSMutableDictionary dict)
		: base(dict)
	{
		m_animation = (string)dict.objectForKey("animation");
		m_healAmount = (string)dict.objectForKey("healamount");
		m_triggered = false;
		setTargettingType(eTargettingType.eTargettingSelf);
	}

	/// <summary>
	/// Lists four editor fields under "required". Field pindex n becomes SQL column p(n+1), so
	/// "Heal Amount" at pindex 1 is read from p2.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary nSMutableDictionary = new NSMutableDictionary();
		nSMutableDictionary.setObjectforKey(getNameStatic(), "name");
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
		nSMutableDictionary4.setObjectforKey("Heal Amount", "name");
		nSMutableDictionary4.setObjectforKey(string.Empty, "tooltip");
		nSMutableDictionary4.setObjectforKey(NSNumber.numberWithInt(0), "type");
		nSMutableDictionary4.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary4.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary4, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary5 = new NSMutableDictionary();
		nSMutableDictionary5.setObjectforKey("Target effect", "name");
		nSMutableDictionary5.setObjectforKey("eg 'target'", "tooltip");
		nSMutableDictionary5.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary5.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary5.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary5, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary6 = new NSMutableDictionary();
		nSMutableDictionary6.setObjectforKey("Selected target effect", "name");
		nSMutableDictionary6.setObjectforKey("eg 'targetbright'", "tooltip");
		nSMutableDictionary6.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary6.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary6.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary6, NSNumber.numberWithInt(num).stringValue());
		num++;
		nSMutableDictionary.setObjectforKey(nSMutableDictionary2, "required");
		NSMutableDictionary nSMutableDictionary7 = new NSMutableDictionary();
		nSMutableDictionary.setObjectforKey(nSMutableDictionary7, "optional");
		return nSMutableDictionary;
	}

	/// <summary>
	/// Copies id and the type column, then maps p1 to p4 in the editor's field order. Missing
	/// columns are left out.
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
		NSObject nSObject = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", num));
		if (nSObject != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject, "animation");
		}
		num++;
		NSObject nSObject2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", num));
		if (nSObject2 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject2, "healamount");
		}
		num++;
		NSObject nSObject3 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", num));
		if (nSObject3 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject3, "targeteffect");
		}
		num++;
		NSObject nSObject4 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", num));
		if (nSObject4 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject4, "selectedtargeteffect");
		}
		num++;
		return nSMutableDictionary;
	}

	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitSkillGroupHeal(dict);
	}

	public static string getNameStatic()
	{
		return "group_heal";
	}

	public override string targetActionString()
	{
		return "LOC_ACTION_HEAL";
	}

	public override string getNameIUnitTalent()
	{
		return getNameStatic();
	}

	public override bool respondsToIUnitTalent(string typeName)
	{
		if (!typeName.Equals(getNameStatic()))
		{
			return base.IUnitTalentRespondsToIUnitTalent(typeName);
		}
		return true;
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	public override float getPercentageChanceToHitTarget()
	{
		return 100f;
	}

	/// <summary>
	/// The first animation event spends power and heals. The next event pops this state and reports
	/// the mechanic as performed.
	/// </summary>
	public override void onAnimationEvent(AnimationEvent eventVar)
	{
		if (m_triggered)
		{
			getOwner().popState(this);
			onMechanicPerformed();
			return;
		}
		m_triggered = true;
		UnitTalentPowerStore unitTalentPowerStore = (UnitTalentPowerStore)getOwner().getTalent(UnitTalentPowerStore.getNameStatic());
		if (unitTalentPowerStore != null)
		{
			unitTalentPowerStore.spendPower(GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID()));
		}
		// Power is spent before this check, so an owner without a group still pays the cost and
		// heals no one.
		UnitGroup owner = getOwner().getOwner();
		if (owner == null)
		{
			return;
		}
		int i = 0;
		for (int unitCount = owner.getUnitCount(); i < unitCount; i++)
		{
			Unit unit = owner.getUnit(i);
			// Skips units that are already at maximum wounds or are not placed, so they get no
			// roll and no report.
			if (unit.getWounds() == unit.getProperty(eCharacterProperty.eMaxWounds) || !unit.isPlaced())
			{
				continue;
			}
			// Rolled separately for each unit. For example, with two wounded units each gets its
			// own result from the same expression.
			int num = DiceMaths.it().getResultFromStringForUnit(getOwner(), m_healAmount, DiceRollMode.eDiceRollResult);
			unit.getGetHitTalent().applyHealing(num, true);
			// Healing is reported to the combat manager only when the skill is not used through an
			// item instance.
			if (getItemInstance() == null)
			{
				CombatManager.it().reportHealing(getOwner(), getTarget(), num);
			}
		}
	}

	/// <summary>
	/// Needs enough power and a passing base check, and then returns true as soon as any unit in
	/// the group, placed or not, has fewer wounds than its maximum.
	/// </summary>
	public override bool canBeTriggered()
	{
		if (!GlobalMembersDungeonHelper.unitHasPower(getOwner(), GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID())) || !base.canBeTriggered())
		{
			return false;
		}
		UnitGroup owner = getOwner().getOwner();
		if (owner == null)
		{
			return false;
		}
		int i = 0;
		for (int unitCount = owner.getUnitCount(); i < unitCount; i++)
		{
			Unit unit = owner.getUnit(i);
			if (unit.getWounds() < unit.getProperty(eCharacterProperty.eMaxWounds))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Requests the animation that raises the heal events, and clears m_triggered so that each new
	/// use starts with the heal pass.
	/// </summary>
	public override void onPush()
	{
		base.onPush();
		getOwner().requestAnimation(m_animation, false, 1f);
		m_triggered = false;
	}

	/// <summary>
	/// Caches the animation before the base call, so that onPush can request it.
	/// </summary>
	public override void startDisplayingOptions()
	{
		getOwner().cacheAnimation(m_animation);
		base.startDisplayingOptions();
	}

	/// <summary>
	/// Every unit counts as valid, because the skill targets self and heals the whole group.
	/// </summary>
	protected override bool isValidTarget(Unit target)
	{
		return true;
	}
}
