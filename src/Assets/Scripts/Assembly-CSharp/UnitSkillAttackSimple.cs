/*
 * Defines a basic attack skill that units use as a talent: it rolls to hit, works out the damage,
 * and may apply a follow-up talent and an effect to the target. Setup data flows in three steps:
 * the SQL converter maps columns p1 to p14 into named keys, the constructor reads those keys into
 * fields, and the editor export lists the same parameters in the same order. The static registrar
 * links the skill name to the factory, the export method and the converter. At run time,
 * initialiseCombatResult fills the CombatResult, applyCombatResult uses up an attack, and
 * onAnimationEvent acts on that result and ends the skill's state.
 */
using System;

public class UnitSkillAttackSimple : IUnitSkillAttack
{
	/// <summary>
	/// Dice-maths modifier text added to damage against targets with high toughness; the
	/// constructor turns an empty value into null, so a null check alone turns the bonus off.
	/// </summary>
	private string m_highToughnessBonus;

	private string m_hitEffectName;

	/// <summary>
	/// Zero turns the bonus off; the test is strictly greater than, so a trigger of 6 applies to a
	/// toughness of 7 or more.
	/// </summary>
	private int m_highToughnessTrigger;

	/// <summary>
	/// Talent added to a target that is hit; zero means none, which the converter also uses when
	/// the column is missing or empty.
	/// </summary>
	private uint m_appliedTalentID;

	/// <summary>
	/// Zero adds the talent permanently; any other value adds it as temporary, tied to the
	/// player-turn-end state name.
	/// </summary>
	private int m_appliedTalentDuration;

	/// <summary>
	/// Passed by reference to performAttackLogic, and reset on every push, so that when an event
	/// arrives with no combat result the skill can wait for one more event before popping its
	/// state.
	/// </summary>
	private bool m_waitingForAdditionalAnimEvent;

	/// <summary>
	/// Static initialisation registers the skill name together with the factory, the editor export
	/// and the SQL converter.
	/// </summary>
	private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

	public UnitSkillAttackSimple(NSMutableDictionary dict)
		: base(dict)
	{
		// These keys are the ones convertSQLDictionaryToGameDictionary writes; the converter
		// always supplies the last four, with defaults.
		m_appliedTalentID = dict.objectForKey("appliedtalentid").unsignedIntValue();
		m_appliedTalentDuration = dict.objectForKey("appliedtalentduration").intValue();
		m_hitEffectName = dict.objectForKey("hiteffect").stringValue();
		m_highToughnessTrigger = dict.objectForKey("hightoughtrigger").intValue();
		// Read with a direct string cast instead of stringValue, so the empty-string check below
		// applies to the raw stored value.
		m_highToughnessBonus = (string)dict.objectForKey("hightoughbonus");
		setIgnoresToughness(dict.objectForKey("ignoretoughness").intValue());
		if (m_highToughnessBonus.Length == 0)
		{
			m_highToughnessBonus = null;
		}
		// The stored integer is cast straight to the enum, so its numbering must match
		// eStatusEffectType.
		setStatusEffectType((eStatusEffectType)dict.objectForKey("statustype").intValue());
	}

	/// <summary>
	/// Builds the editor description: a name, a "required" group and an "optional" group, each
	/// entry keyed by its pindex as a string.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary nSMutableDictionary = new NSMutableDictionary();
		nSMutableDictionary.setObjectforKey((object)getNameStatic(), "name");
		// The counter carries on across both groups, so the required entries use pindex 0 to 6 and
		// the optional entries 7 to 10; pindex n matches SQL column p(n+1) in the converter.
		int num = 0;
		NSMutableDictionary nSMutableDictionary2 = new NSMutableDictionary();
		NSMutableDictionary nSMutableDictionary3 = new NSMutableDictionary();
		nSMutableDictionary3.setObjectforKey((object)"Animation", "name");
		nSMutableDictionary3.setObjectforKey((object)"eg 'shoot_bow'", "tooltip");
		nSMutableDictionary3.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary3.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary3.setObjectforKey((object)string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary3, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary4 = new NSMutableDictionary();
		nSMutableDictionary4.setObjectforKey((object)"Damage", "name");
		nSMutableDictionary4.setObjectforKey((object)"dice maths", "tooltip");
		nSMutableDictionary4.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary4.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary4.setObjectforKey((object)string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary4, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary5 = new NSMutableDictionary();
		nSMutableDictionary5.setObjectforKey((object)"Target effect", "name");
		nSMutableDictionary5.setObjectforKey((object)"eg 'target'", "tooltip");
		nSMutableDictionary5.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary5.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary5.setObjectforKey((object)string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary5, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary6 = new NSMutableDictionary();
		nSMutableDictionary6.setObjectforKey((object)"Selected target effect", "name");
		nSMutableDictionary6.setObjectforKey((object)"eg 'targetbright'", "tooltip");
		nSMutableDictionary6.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary6.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary6.setObjectforKey((object)string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary6, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary7 = new NSMutableDictionary();
		nSMutableDictionary7.setObjectforKey((object)"High toughness trigger", "name");
		nSMutableDictionary7.setObjectforKey((object)"eg 6 = bonus damage against enemies with 6+ toughness", "tooltip");
		nSMutableDictionary7.setObjectforKey(NSNumber.numberWithInt(0), "type");
		nSMutableDictionary7.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary7.setObjectforKey((object)string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary7, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary8 = new NSMutableDictionary();
		nSMutableDictionary8.setObjectforKey((object)"High toughness bonus damage", "name");
		nSMutableDictionary8.setObjectforKey((object)"Bonus damage caused by the high armour enemies (dicemaths modifier)", "tooltip");
		nSMutableDictionary8.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary8.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary8.setObjectforKey((object)string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary8, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary9 = new NSMutableDictionary();
		nSMutableDictionary9.setObjectforKey((object)"Ignore toughness Amount", "name");
		nSMutableDictionary9.setObjectforKey((object)"Amount of Toughness to ignore", "tooltip");
		nSMutableDictionary9.setObjectforKey(NSNumber.numberWithInt(0), "type");
		nSMutableDictionary9.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary9.setObjectforKey((object)string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary9, NSNumber.numberWithInt(num).stringValue());
		num++;
		// The counter is not reset here, which is why the first optional entry, Applied talent ID,
		// gets pindex 7 and lines up with column p8.
		nSMutableDictionary.setObjectforKey(nSMutableDictionary2, "required");
		NSMutableDictionary nSMutableDictionary10 = new NSMutableDictionary();
		NSMutableDictionary nSMutableDictionary11 = new NSMutableDictionary();
		nSMutableDictionary11.setObjectforKey((object)"Applied talent ID", "name");
		nSMutableDictionary11.setObjectforKey((object)string.Empty, "tooltip");
		nSMutableDictionary11.setObjectforKey(NSNumber.numberWithInt(0), "type");
		nSMutableDictionary11.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary11.setObjectforKey((object)string.Empty, "sql");
		nSMutableDictionary10.setObjectforKey(nSMutableDictionary11, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary12 = new NSMutableDictionary();
		nSMutableDictionary12.setObjectforKey((object)"Hit effect", "name");
		nSMutableDictionary12.setObjectforKey((object)string.Empty, "tooltip");
		nSMutableDictionary12.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary12.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary12.setObjectforKey((object)string.Empty, "sql");
		nSMutableDictionary10.setObjectforKey(nSMutableDictionary12, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary13 = new NSMutableDictionary();
		nSMutableDictionary13.setObjectforKey((object)"Applied talent duration", "name");
		nSMutableDictionary13.setObjectforKey((object)string.Empty, "tooltip");
		nSMutableDictionary13.setObjectforKey(NSNumber.numberWithInt(0), "type");
		nSMutableDictionary13.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary13.setObjectforKey((object)string.Empty, "sql");
		nSMutableDictionary10.setObjectforKey(nSMutableDictionary13, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary14 = new NSMutableDictionary();
		nSMutableDictionary14.setObjectforKey((object)"Status type", "name");
		nSMutableDictionary14.setObjectforKey((object)"None, pos, neg, magic", "tooltip");
		nSMutableDictionary14.setObjectforKey(NSNumber.numberWithInt(0), "type");
		nSMutableDictionary14.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary14.setObjectforKey((object)string.Empty, "sql");
		nSMutableDictionary10.setObjectforKey(nSMutableDictionary14, NSNumber.numberWithInt(num).stringValue());
		num++;
		nSMutableDictionary.setObjectforKey(nSMutableDictionary10, "optional");
		return nSMutableDictionary;
	}

	/// <summary>
	/// Copies id and type, then reads columns p1 to p14 in a fixed order. The first seven are
	/// copied only when present. From p8 on, a missing value or an empty string is replaced with a
	/// default: 0 for talent id, duration and status type, an empty string for the hit effect, and
	/// 1 for the three multipliers. So those seven keys are always in the result. For example, an
	/// empty p8 gives appliedtalentid 0, and the skill then adds no talent.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary nSMutableDictionary = new NSMutableDictionary();
		object obj = sql.objectForKey("id");
		if (obj != null)
		{
			nSMutableDictionary.setObjectforKey(obj, "id");
		}
		// The type value is stored under whatever column name the caller gives, not under a fixed
		// key.
		object obj2 = sql.objectForKey(typeIdentifier);
		if (obj2 != null)
		{
			nSMutableDictionary.setObjectforKey(obj2, "type");
		}
		// Columns are numbered from 1, while editor pindex values start at 0.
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
			nSMutableDictionary.setObjectforKey(nSObject2, "damage");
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
		NSObject nSObject5 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", num));
		if (nSObject5 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject5, "hightoughtrigger");
		}
		num++;
		NSObject nSObject6 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", num));
		if (nSObject6 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject6, "hightoughbonus");
		}
		num++;
		NSObject nSObject7 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", num));
		if (nSObject7 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject7, "ignoretoughness");
		}
		num++;
		NSObject nSObject8 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", num));
		// A null value and an empty string are both treated as missing.
		if (nSObject8 == null || (nSObject8.GetObject() is string && nSObject8.GetObject().Equals(string.Empty)))
		{
			nSObject8 = NSNumber.numberWithFloat(0f);
		}
		nSMutableDictionary.setObjectforKey(nSObject8, "appliedtalentid");
		num++;
		NSObject nSObject9 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", num));
		if (nSObject9 == null || (nSObject9.GetObject() is string && nSObject9.GetObject().Equals(string.Empty)))
		{
			nSObject9 = new NSObject(string.Empty);
		}
		nSMutableDictionary.setObjectforKey(nSObject9, "hiteffect");
		num++;
		NSObject nSObject10 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", num));
		if (nSObject10 == null || (nSObject10.GetObject() is string && nSObject10.GetObject().Equals(string.Empty)))
		{
			nSObject10 = NSNumber.numberWithFloat(0f);
		}
		nSMutableDictionary.setObjectforKey(nSObject10, "appliedtalentduration");
		num++;
		NSObject nSObject11 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", num));
		if (nSObject11 == null || (nSObject11.GetObject() is string && nSObject11.GetObject().Equals(string.Empty)))
		{
			nSObject11 = NSNumber.numberWithFloat(0f);
		}
		nSMutableDictionary.setObjectforKey(nSObject11, "statustype");
		num++;
		NSObject nSObject12 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", num));
		if (nSObject12 == null || (nSObject12.GetObject() is string && nSObject12.GetObject().Equals(string.Empty)))
		{
			nSObject12 = NSNumber.numberWithFloat(1f);
		}
		nSMutableDictionary.setObjectforKey(nSObject12, "damagedicemultiplier");
		num++;
		NSObject nSObject13 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", num));
		if (nSObject13 == null || (nSObject13.GetObject() is string && nSObject13.GetObject().Equals(string.Empty)))
		{
			nSObject13 = NSNumber.numberWithFloat(1f);
		}
		nSMutableDictionary.setObjectforKey(nSObject13, "goldmultiplier");
		num++;
		NSObject nSObject14 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", num));
		if (nSObject14 == null || (nSObject14.GetObject() is string && nSObject14.GetObject().Equals(string.Empty)))
		{
			nSObject14 = NSNumber.numberWithFloat(1f);
		}
		nSMutableDictionary.setObjectforKey(nSObject14, "strength");
		num++;
		return nSMutableDictionary;
	}

	/// <summary>
	/// Factory the registrar calls to build a skill from a converted dictionary.
	/// </summary>
	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitSkillAttackSimple(dict);
	}

	public static string getNameStatic()
	{
		return "attack_simple";
	}

	public override string getNameIUnitTalent()
	{
		return getNameStatic();
	}

	/// <summary>
	/// Matches its own name and passes any other name up the base chain, so a single instance can
	/// answer to several talent types.
	/// </summary>
	public override bool respondsToIUnitTalent(string typeName)
	{
		if (!typeName.Equals(getNameStatic()))
		{
			return base.respondsToIUnitTalent(typeName);
		}
		return true;
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	/// <summary>
	/// Clears the wait flag so a value left over from an earlier use cannot stop the state from
	/// popping.
	/// </summary>
	public override void onPush()
	{
		base.onPush();
		m_waitingForAdditionalAnimEvent = false;
	}

	public override void onAnimationEvent(AnimationEvent eventVar)
	{
		// Whether there is a result, whether it hit, and the target are all read before
		// performAttackLogic, so the branches below use the state from before that call.
		bool flag = m_combatResult != null;
		bool flag2 = flag && m_combatResult.getHit();
		Unit target = getTarget();
		performAttackLogic(ref m_waitingForAdditionalAnimEvent);
		if (flag)
		{
			if (target != null && flag2)
			{
				// The talent is added only when the target does not already have one with this ID,
				// so repeated hits do not stack copies.
				if (m_appliedTalentID != 0u && target.getTalentWithID((int)m_appliedTalentID) == null)
				{
					IUnitTalent iUnitTalent = null;
					iUnitTalent = ((m_appliedTalentDuration != 0) ? GlobalMembersDungeonHelper.createAndAddTalentToUnitTemporary(target, (int)m_appliedTalentID, DungeonStatePlayerTurnEnd.getNameStatic(), m_appliedTalentDuration) : GlobalMembersDungeonHelper.createAndAddTalentToUnit(target, (int)m_appliedTalentID));
					// When the new talent is a damage-on-event talent and the attacking side has
					// no AI controller, the caster's warrior type is recorded on it.
					if (iUnitTalent != null && iUnitTalent.getNameIUnitTalent() == UnitTalentDamageOnEvent.getNameStatic() && getOwner().getOwner().getAIController() == null)
					{
						((UnitTalentDamageOnEvent)iUnitTalent).setCasterWarriorType(getOwner().getWarriorTypeID());
					}
				}
				// The hit effect plays only on a hit with a live target and a non-empty effect
				// name.
				if (!string.IsNullOrEmpty(m_hitEffectName))
				{
					EffectManager.it().triggerTemporaryEffect(m_hitEffectName, target);
				}
			}
		}
		else if (!m_waitingForAdditionalAnimEvent)
		{
			// With no combat result and no further event pending, the skill removes itself from
			// the owner's state stack and reports that the mechanic was performed.
			getOwner().popState(this);
			onMechanicPerformed();
		}
		else
		{
			// Uses up the single pending wait, so the next event with no result pops the state.
			m_waitingForAdditionalAnimEvent = false;
		}
	}

	public override void startDisplayingOptions()
	{
		// A unit with no attacks left shows no options for this skill.
		if (getOwner().getAttacksRemaining() <= 0)
		{
			return;
		}
		base.startDisplayingOptions();
	}

	public override void applyCombatResult(CombatResult combat)
	{
		// Bonus attacks do not use up an attack, and a count of zero is left as it is.
		if (!isBonusAttack() && getOwner().getAttacksRemaining() != 0)
		{
			getOwner().setAttacksRemaining(getOwner().getAttacksRemaining() - 1);
		}
		base.applyCombatResult(combat);
	}

	/// <summary>
	/// Uses weapon skill by default; a "switch_to_hit_property" bonus talent swaps in the property
	/// whose enum value it holds. Both units' values go to CombatResult.getHitRollRequired, and
	/// then the attacker's hit modifier and the target's attacker modifier are taken away. For
	/// example, a base of 4 with an attacker modifier of 1 and a target modifier of 0 needs a 3.
	/// </summary>
	public override int getHitRollRequired(Unit target)
	{
		eCharacterProperty eCharacterProperty = eCharacterProperty.eWeaponSkill;
		UnitTalentWithValue unitTalentWithValue = (UnitTalentWithValue)getBonusTalent("switch_to_hit_property");
		if (unitTalentWithValue != null)
		{
			eCharacterProperty = (eCharacterProperty)(int)unitTalentWithValue.getValue();
		}
		int property = getOwner().getProperty(eCharacterProperty);
		int property2 = target.getProperty(eCharacterProperty);
		return CombatResult.getHitRollRequired(property, property2) - getOwner().getPropertyModifier(eCharacterProperty.eHitModifier) - target.getAttackerPropertyModifier(eCharacterProperty.eHitModifier);
	}

	public override void initialiseCombatResult(CombatResult res, UnitTalentGetHit target)
	{
		// Starts from the skill's own gold multiplier; a gold-finder talent rolls and then
		// multiplies it further.
		res.m_goldMultiplier = getGoldFromKillsMultiplier();
		UnitTalentGoldFinder unitTalentGoldFinder = (UnitTalentGoldFinder)getOwner().getTalent(UnitTalentGoldFinder.getNameStatic());
		if (unitTalentGoldFinder != null)
		{
			unitTalentGoldFinder.rollForMechanic();
			res.m_goldMultiplier *= unitTalentGoldFinder.getGoldMultiplier();
		}
		res.m_hitRollRequired = getHitRollRequired(target.getOwner());
		res.m_hitRoll = Dungeon.it().rollD6();
		res.m_critical = false;
		res.m_heartseekerTriggered = false;
		// A guaranteed hit, or a target with status effect 663, hits whatever the roll, and this
		// is checked first, so a 6 in this case is not marked as critical.
		if (isGuaranteedHit() || target.getOwner().getStatusEffectWithID(663) != null)
		{
			res.m_hit = true;
		}
		else if (res.m_hitRoll == 1)
		{
			res.m_hit = false;
		}
		else if (res.m_hitRoll == 6)
		{
			res.m_critical = true;
			res.m_hit = true;
		}
		else
		{
			res.m_hit = res.m_hitRoll >= res.m_hitRollRequired;
		}
		// On a miss, wounds, kill, dodge and critical-death are left as they were.
		if (!res.m_hit)
		{
			return;
		}
		Unit owner = target.getOwner();
		int num = owner.getToughnessIncludingArmour();
		// The base damage string is rolled through DiceMaths, and the flat bonus damage is added
		// to it.
		int num2 = DiceMaths.it().getResultFromString(getBaseDamage(), DiceRollMode.eDiceRollResult) + getBonusDamage();
		if (res.m_critical)
		{
			// On a critical, each crit-damage talent on the owner, plus one granted as a bonus
			// talent, adjusts the damage in turn.
			UnitTalentList unitTalentList = new UnitTalentList();
			getOwner().getTalentList(UnitTalentBonusCritDamage.getNameStatic(), unitTalentList);
			IUnitTalent bonusTalent = getBonusTalent(UnitTalentBonusCritDamage.getNameStatic());
			if (bonusTalent != null)
			{
				unitTalentList.Add(bonusTalent);
			}
			foreach (UnitTalentBonusCritDamage item in unitTalentList)
			{
				item.applyBonus(ref num2);
			}
		}
		// Strength adds the owner's strength times the strength multiplier, unless the target has
		// "nullify_attacker_strength", in which case it adds nothing.
		int num3 = ((owner.getTalent("nullify_attacker_strength") != null) ? 0 : (getOwner().getProperty(eCharacterProperty.eStrength) * getStrengthMultiplier()));
		num2 += num3;
		if (m_highToughnessBonus != null && m_highToughnessTrigger != 0 && num > m_highToughnessTrigger)
		{
			// Combines the current damage and the bonus text into a dice-maths expression, and
			// rolls that expression to replace the damage.
			string aString = NSString.stringWithFormat("%i%", num2, m_highToughnessBonus);
			num2 = DiceMaths.it().getResultFromString(aString, DiceRollMode.eDiceRollResult);
		}
		res.m_wounds = num2;
		// Ignored toughness lowers the effective toughness, with a floor of zero.
		num -= getIgnoresToughness();
		if (num < 0)
		{
			num = 0;
		}
		// Each point of toughness removes 5% of the damage, and the result is truncated. For
		// example, 10 damage against toughness 4 gives a factor of 0.8 and 8 wounds. At toughness
		// 30 the factor is -0.5, giving -5, which is raised to 0.
		float num4 = 1f - (float)num * 0.05f;
		res.m_wounds = (int)((float)res.m_wounds * num4);
		if (res.m_wounds < 0)
		{
			// The clamped case is an else-if branch, so zero wounds never set the killed flag.
			res.m_wounds = 0;
		}
		else if (res.m_wounds >= target.getWounds())
		{
			// The target counts as killed once the wounds reach its current wounds.
			res.m_targetKilled = true;
		}
		// The dodge and critical-death checks run only on a hit, after the final wounds are set.
		res.rollForDodge();
		res.checkForCriticalDeath();
	}
}
