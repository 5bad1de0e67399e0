/*
 * Defines a self-targeted group skill that, if it passes a d6 roll, gives one or two other talents
 * to every placed unit in the caster's group for a limited time. The static registrar links the
 * type name to the factory method, the editor field description and the SQL-to-game dictionary
 * conversion. The editor fields and the p1–p8 conversion must stay in the same order, because the
 * constructor reads the game keys that the conversion produces. Each use runs in this order:
 * onPush starts the animation, the first animation event applies the effect, and the next
 * animation event pops the state.
 */
using System;
using ExtensionMethods;

public class UnitSkillGroupApplyTalent : IUnitSkillWithTarget
{
	private string m_animation;

	private string m_endState;

	private int m_appliedTalentID1;

	/// <summary>
	/// A value of zero means there is no second talent, and onAnimationEvent only looks this ID up
	/// when it is nonzero.
	/// </summary>
	private int m_appliedTalentID2;

	/// <summary>
	/// This is the lowest d6 result that succeeds, checked with "&lt;". With a value of 4, a roll
	/// of 3 fails and a roll of 4 succeeds.
	/// </summary>
	private int m_hitRollRequired;

	private int m_duration;

	/// <summary>
	/// Stays false until the first animation event of a use. onPush clears it, so every use applies
	/// the effect once before the finishing event.
	/// </summary>
	private bool m_triggered;

	/// <summary>
	/// Built during static initialisation, so the type name, the factory method and both dictionary
	/// callbacks are handed to the registrar before any instance exists.
	/// </summary>
	private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

	/// <summary>
	/// Reads the keys that convertSQLDictionaryToGameDictionary writes. Fields of editor type 2 are
	/// read by string cast and fields of type 0 through intValue. The target effect keys are not
	/// read here, but they remain in the dictionary given to the base.
	/// </summary>
	public UnitSkillGroupApplyTalent(NSMutableDictionary dict)
		: base(dict)
	{
		m_animation = (string)dict.objectForKey("animation");
		m_endState = (string)dict.objectForKey("endstate");
		m_appliedTalentID1 = dict.objectForKey("appliedid1").intValue();
		m_appliedTalentID2 = dict.objectForKey("appliedid2").intValue();
		m_hitRollRequired = dict.objectForKey("hitrollrequired").intValue();
		m_duration = dict.objectForKey("duration").intValue();
		m_triggered = false;
		// The skill picks no individual target and works on the owner's whole group instead.
		setTargettingType(eTargettingType.eTargettingSelf);
	}

	/// <summary>
	/// Lists eight editor fields under "required", each keyed by its pindex as a string, and leaves
	/// "optional" empty. Field pindex n is stored as SQL column p(n+1). For example, "Applied
	/// Talent ID 2" at pindex 7 comes back as p8.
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
		nSMutableDictionary4.setObjectforKey("Applied Talent ID 1", "name");
		nSMutableDictionary4.setObjectforKey(string.Empty, "tooltip");
		nSMutableDictionary4.setObjectforKey(NSNumber.numberWithInt(0), "type");
		nSMutableDictionary4.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary4.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary4, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary5 = new NSMutableDictionary();
		nSMutableDictionary5.setObjectforKey("Hit roll required", "name");
		nSMutableDictionary5.setObjectforKey(string.Empty, "tooltip");
		nSMutableDictionary5.setObjectforKey(NSNumber.numberWithInt(0), "type");
		nSMutableDictionary5.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary5.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary5, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary6 = new NSMutableDictionary();
		nSMutableDictionary6.setObjectforKey("Duration", "name");
		nSMutableDictionary6.setObjectforKey(string.Empty, "tooltip");
		nSMutableDictionary6.setObjectforKey(NSNumber.numberWithInt(0), "type");
		nSMutableDictionary6.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary6.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary6, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary7 = new NSMutableDictionary();
		nSMutableDictionary7.setObjectforKey("End state", "name");
		nSMutableDictionary7.setObjectforKey("on exit", "tooltip");
		nSMutableDictionary7.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary7.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary7.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary7, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary8 = new NSMutableDictionary();
		nSMutableDictionary8.setObjectforKey("Target effect", "name");
		nSMutableDictionary8.setObjectforKey("eg 'target'", "tooltip");
		nSMutableDictionary8.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary8.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary8.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary8, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary9 = new NSMutableDictionary();
		nSMutableDictionary9.setObjectforKey("Selected target effect", "name");
		nSMutableDictionary9.setObjectforKey("eg 'targetbright'", "tooltip");
		nSMutableDictionary9.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary9.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary9.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary9, NSNumber.numberWithInt(num).stringValue());
		num++;
		// Added last, so its column is p8, after the target effect fields, even though it pairs
		// with ID 1 at p2.
		NSMutableDictionary nSMutableDictionary10 = new NSMutableDictionary();
		nSMutableDictionary10.setObjectforKey("Applied Talent ID 2", "name");
		nSMutableDictionary10.setObjectforKey(string.Empty, "tooltip");
		nSMutableDictionary10.setObjectforKey(NSNumber.numberWithInt(0), "type");
		nSMutableDictionary10.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary10.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary10, NSNumber.numberWithInt(num).stringValue());
		num++;
		nSMutableDictionary.setObjectforKey(nSMutableDictionary2, "required");
		NSMutableDictionary nSMutableDictionary11 = new NSMutableDictionary();
		nSMutableDictionary.setObjectforKey(nSMutableDictionary11, "optional");
		return nSMutableDictionary;
	}

	/// <summary>
	/// Copies id and the type column, then maps p1 to p8 onto game keys in the editor's field
	/// order. A missing column leaves its key out of the result.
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
			nSMutableDictionary.setObjectforKey(nSObject2, "appliedid1");
		}
		num++;
		NSObject nSObject3 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", num));
		if (nSObject3 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject3, "hitrollrequired");
		}
		num++;
		NSObject nSObject4 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", num));
		if (nSObject4 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject4, "duration");
		}
		num++;
		NSObject nSObject5 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", num));
		if (nSObject5 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject5, "endstate");
		}
		num++;
		NSObject nSObject6 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", num));
		if (nSObject6 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject6, "targeteffect");
		}
		num++;
		NSObject nSObject7 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", num));
		if (nSObject7 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject7, "selectedtargeteffect");
		}
		num++;
		NSObject nSObject8 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", num));
		if (nSObject8 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject8, "appliedid2");
		}
		num++;
		return nSMutableDictionary;
	}

	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitSkillGroupApplyTalent(dict);
	}

	public static string getNameStatic()
	{
		return "group_apply_talent";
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

	/// <summary>
	/// Always 100, because success is decided by the d6 check in onAnimationEvent.
	/// </summary>
	public override float getPercentageChanceToHitTarget()
	{
		return 100f;
	}

	/// <summary>
	/// Handles two animation events per use. The first spends power, rolls and applies the talents.
	/// The next pops this state from the owner and reports the mechanic as performed.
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
		// Power has already been spent at this point, so a failed roll still costs the mana and
		// only shows the failure text over the caster.
		int num = Dungeon.it().rollD6();
		if (num < m_hitRollRequired)
		{
			CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 0f, UIColor.redColor, 1f, Localisation.GetLocalisedString("LOC_FAILED"));
			return;
		}
		// Talent dictionaries are looked up once, outside the loop. Each unit then gets its own
		// deep copy, so no two created talents share one dictionary.
		NSDictionary dictionaryForTalentWithID = TalentManager.it().getDictionaryForTalentWithID(m_appliedTalentID1);
		NSDictionary nSDictionary = null;
		if (m_appliedTalentID2 != 0)
		{
			nSDictionary = TalentManager.it().getDictionaryForTalentWithID(m_appliedTalentID2);
		}
		// The caster's group. Every unit in it that is placed receives the talents, with no check
		// on range or wounds.
		UnitGroup owner = getOwner().getOwner();
		int i = 0;
		for (int unitCount = owner.getUnitCount(); i < unitCount; i++)
		{
			Unit unit = owner.getUnit(i);
			if (!unit.isPlaced())
			{
				continue;
			}
			NSMutableDictionary dict = dictionaryForTalentWithID.copyMutableDeep();
			IUnitTalent iUnitTalent = UnitTalentFactory.it().createObject(dict);
			// Both talents share the configured end state and duration, so they are applied and
			// expire together.
			iUnitTalent.addToUnitTemporary(unit, m_endState, m_duration);
			if (nSDictionary != null)
			{
				NSMutableDictionary dict2 = nSDictionary.copyMutableDeep();
				IUnitTalent iUnitTalent2 = UnitTalentFactory.it().createObject(dict2);
				iUnitTalent2.addToUnitTemporary(unit, m_endState, m_duration);
			}
			// Shows this skill's display name over each unit that received the talents.
			CombatTextManager.it().triggerCombatTextUp(unit.getPosition(), 1f, UIColor.whiteColor, 1f, getDisplayName());
		}
	}

	/// <summary>
	/// Allowed only when the owner has enough power for this talent's mana cost and the base checks
	/// also pass.
	/// </summary>
	public override bool canBeTriggered()
	{
		if (!GlobalMembersDungeonHelper.unitHasPower(getOwner(), GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID())) || !base.canBeTriggered())
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Caches the animation before the base call, so that onPush can request it later.
	/// </summary>
	public override void startDisplayingOptions()
	{
		getOwner().cacheAnimation(m_animation);
		base.startDisplayingOptions();
	}

	/// <summary>
	/// Requests the animation that raises the events above, and resets m_triggered so that each new
	/// use starts with the effect pass.
	/// </summary>
	public override void onPush()
	{
		base.onPush();
		getOwner().requestAnimation(m_animation, false, 1f);
		m_triggered = false;
	}

	/// <summary>
	/// Every unit counts as valid, because targeting is self and the effect covers the group.
	/// </summary>
	protected override bool isValidTarget(Unit target)
	{
		return true;
	}
}
