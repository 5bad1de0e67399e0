/*
 * Implements a skill that exchanges or evens out maximum wounds between its owner and one chosen
 * unit, keeping each unit's wounds at the same fraction of its new maximum. The editor export and
 * SQL import functions describe and map its seven settings, and the static registrar ties them and
 * create to the name "lifestone". The constructor keeps only the enemy-casting flag; onPush reads
 * the swap and average flags and the two effect names from the stored dictionary each time it
 * runs. All of the work happens inside onPush, which then pops the state.
 */
#region

using System;
using ExtensionMethods;
using UnityEngine;
using Color = UnityEngine.Color;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

#endregion

public class UnitSkillLifestone : IUnitSkillWithTarget
{
	/// <summary>
	/// Lets isValidTarget accept enemy units as well as friendly ones.
	/// </summary>
	private bool m_canCastOnEnemies;

	public UnitSkillLifestone(NSMutableDictionary dict)
		: base(dict)
	{
		this.m_canCastOnEnemies = dict.objectForKey("cancastonenemies").boolValue();
		// Targeting admits every unit here; isValidTarget does the filtering.
		this.setTargettingType(eTargettingType.eTargettingAll);
	}

	/// <summary>
	/// Static initializer that pairs the name "lifestone" with the creation, editor export and SQL
	/// import functions below.
	/// </summary>
	private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(UnitSkillLifestone.getNameStatic(), new IUnitTalentCreationFunction(UnitSkillLifestone.create), new EditorExportFunction(UnitSkillLifestone.getEditorExportDictionary), new EditorImportFunction(UnitSkillLifestone.convertSQLDictionaryToGameDictionary));

	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary nSMutableDictionary = new NSMutableDictionary();
		nSMutableDictionary.setObjectforKey(UnitSkillLifestone.getNameStatic(), "name");
		int num = 0;
		// Entries are keyed by their pindex as a string, "0" to "6"; type 0 is used for the three
		// flags and type 2 for the four effect names.
		NSMutableDictionary nSMutableDictionary2 = new NSMutableDictionary();
		NSMutableDictionary nSMutableDictionary3 = new NSMutableDictionary();
		nSMutableDictionary3.setObjectforKey("target effect", "name");
		nSMutableDictionary3.setObjectforKey(string.Empty, "tooltip");
		nSMutableDictionary3.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary3.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary3.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary3, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary4 = new NSMutableDictionary();
		nSMutableDictionary4.setObjectforKey("selected target effect", "name");
		nSMutableDictionary4.setObjectforKey(string.Empty, "tooltip");
		nSMutableDictionary4.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary4.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary4.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary4, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary5 = new NSMutableDictionary();
		nSMutableDictionary5.setObjectforKey("swap max wounds", "name");
		nSMutableDictionary5.setObjectforKey(string.Empty, "tooltip");
		nSMutableDictionary5.setObjectforKey(NSNumber.numberWithInt(0), "type");
		nSMutableDictionary5.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary5.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary5, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary6 = new NSMutableDictionary();
		nSMutableDictionary6.setObjectforKey("average max wounds", "name");
		nSMutableDictionary6.setObjectforKey(string.Empty, "tooltip");
		nSMutableDictionary6.setObjectforKey(NSNumber.numberWithInt(0), "type");
		nSMutableDictionary6.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary6.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary6, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary7 = new NSMutableDictionary();
		nSMutableDictionary7.setObjectforKey("source trigger effect", "name");
		nSMutableDictionary7.setObjectforKey(string.Empty, "tooltip");
		nSMutableDictionary7.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary7.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary7.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary7, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary8 = new NSMutableDictionary();
		nSMutableDictionary8.setObjectforKey("target trigger effect", "name");
		nSMutableDictionary8.setObjectforKey(string.Empty, "tooltip");
		nSMutableDictionary8.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary8.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary8.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary8, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary9 = new NSMutableDictionary();
		nSMutableDictionary9.setObjectforKey("can cast on enemies", "name");
		nSMutableDictionary9.setObjectforKey(string.Empty, "tooltip");
		nSMutableDictionary9.setObjectforKey(NSNumber.numberWithInt(0), "type");
		nSMutableDictionary9.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary9.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary9, NSNumber.numberWithInt(num).stringValue());
		nSMutableDictionary.setObjectforKey(nSMutableDictionary2, "required");
		NSMutableDictionary nSMutableDictionary10 = new NSMutableDictionary();
		nSMutableDictionary.setObjectforKey(nSMutableDictionary10, "optional");
		return nSMutableDictionary;
	}

	/// <summary>
	/// Copies id and type, then reads columns p1 to p7; editor pindex n maps to column p(n+1), so
	/// "swap max wounds" at pindex 2 becomes "swap_wounds" from p3. Missing columns leave their key
	/// out.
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
			// Stored under "swap_wounds" and "average_wounds", which are the keys onPush reads
			// back through getDictionary.
			nSMutableDictionary.setObjectforKey(nSObject3, "swap_wounds");
		}
		int num4 = num3 + 1;
		NSObject nSObject4 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			num4
		}));
		if (nSObject4 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject4, "average_wounds");
		}
		int num5 = num4 + 1;
		NSObject nSObject5 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			num5
		}));
		if (nSObject5 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject5, "sourcetriggereffect");
		}
		int num6 = num5 + 1;
		NSObject nSObject6 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			num6
		}));
		if (nSObject6 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject6, "targettriggereffect");
		}
		int num7 = num6 + 1;
		NSObject nSObject7 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			num7
		}));
		if (nSObject7 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject7, "cancastonenemies");
		}
		return nSMutableDictionary;
	}

	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitSkillLifestone(dict);
	}

	public static string getNameStatic()
	{
		return "lifestone";
	}

	public override string getNameIUnitTalent()
	{
		return UnitSkillLifestone.getNameStatic();
	}

	public override bool respondsToIUnitTalent(string typeName)
	{
		if (!typeName.Equals(UnitSkillLifestone.getNameStatic()))
		{
			return base.IUnitTalentRespondsToIUnitTalent(typeName);
		}
		return true;
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	public override void onPush()
	{
		base.onPush();
		// With no target chosen, the state is popped without any effect.
		if (this.getTarget() == null)
		{
			this.getOwner().popState(this);
		}
		else
		{
			// Swap: owner max 10 with 5 wounds (0.5) and target max 20 with 20 wounds (1.0) become
			// owner max 20 with 10 wounds and target max 10 with 10 wounds.
			if (this.getDictionary().objectForKey("swap_wounds").intValue() != 0)
			{
				// Uses unmodified maxima, so temporary modifiers do not take part in the swap.
				int unmodifiedProperty = (int)this.getOwner().getUnmodifiedProperty(eCharacterProperty.eMaxWounds);
				int unmodifiedProperty2 = (int)this.getTarget().getUnmodifiedProperty(eCharacterProperty.eMaxWounds);
				// Both ratios are taken before either maximum changes; computing them after the
				// first setProperty would mix old wounds with a new maximum.
				float f = (float)this.getOwner().getWounds() / (float)unmodifiedProperty;
				float f2 = (float)this.getTarget().getWounds() / (float)unmodifiedProperty2;
				this.getOwner().setProperty(eCharacterProperty.eMaxWounds, unmodifiedProperty2);
				// The wound count is only rescaled when the unit has a get-hit talent; otherwise
				// only the maximum changes.
				if (this.getOwner().getGetHitTalent() != null)
				{
					this.getOwner().getGetHitTalent().setWounds(Mathf.RoundToInt(f * (float)unmodifiedProperty2));
				}
				this.getTarget().setProperty(eCharacterProperty.eMaxWounds, unmodifiedProperty);
				if (this.getTarget().getGetHitTalent() != null)
				{
					this.getTarget().getGetHitTalent().setWounds(Mathf.RoundToInt(f2 * (float)unmodifiedProperty));
				}
			}
			// Runs after the swap when both flags are set, so it works on the already swapped
			// maxima and wounds.
			if (this.getDictionary().objectForKey("average_wounds").intValue() != 0)
			{
				int unmodifiedProperty3 = (int)this.getOwner().getUnmodifiedProperty(eCharacterProperty.eMaxWounds);
				int unmodifiedProperty4 = (int)this.getTarget().getUnmodifiedProperty(eCharacterProperty.eMaxWounds);
				float f3 = (float)this.getOwner().getWounds() / (float)unmodifiedProperty3;
				float f4 = (float)this.getTarget().getWounds() / (float)unmodifiedProperty4;
				// Integer average that rounds halves up: maxima 10 and 11 give (10 + 11 + 1) / 2 =
				// 11, while 10 and 20 give 15.
				int num = (unmodifiedProperty3 + unmodifiedProperty4 + 1) / 2;
				// Owner with 4 of 10 wounds (0.4) and a new max of 15 ends with 6 wounds; a full
				// target stays full at 15.
				this.getOwner().setProperty(eCharacterProperty.eMaxWounds, num);
				if (this.getOwner().getGetHitTalent() != null)
				{
					this.getOwner().getGetHitTalent().setWounds(Mathf.RoundToInt(f3 * (float)num));
				}
				this.getTarget().setProperty(eCharacterProperty.eMaxWounds, num);
				if (this.getTarget().getGetHitTalent() != null)
				{
					this.getTarget().getGetHitTalent().setWounds(Mathf.RoundToInt(f4 * (float)num));
				}
			}
			// Each effect name is triggered only when non-empty, on the owner's and the target's
			// transforms respectively.
			string text = (string)this.getDictionary().objectForKey("sourcetriggereffect");
			if (text.Length != 0)
			{
				EffectManager.it().triggerEffect(text, this.getOwner().getTransform());
			}
			string text2 = (string)this.getDictionary().objectForKey("targettriggereffect");
			if (text2.Length != 0)
			{
				EffectManager.it().triggerEffect(text2, this.getTarget().getTransform());
			}
			// Both units show the skill's display name as rising combat text, and one sound plays
			// at the owner's position.
			CombatTextManager.it().triggerCombatTextUp(this.getOwner().getPosition(), 1f, UIColor.whiteColor, 1f, this.getDisplayName());
			CombatTextManager.it().triggerCombatTextUp(this.getTarget().getPosition(), 1f, UIColor.whiteColor, 1f, this.getDisplayName());
			AudioManager.it().playSFXAtPosition("Spell_BlindingLight_1", eAudioChannel.eAudioChannelCombat, this.getOwner().getPosition(), false);
			// Reports the mechanic as done before popping, so the state ends in the same call that
			// applied the effect.
			this.onMechanicPerformed();
			this.getOwner().popState(this);
		}
	}

	protected override bool isValidTarget(Unit target)
	{
		// The owner can never target itself, since swapping or averaging with itself would have no
		// partner.
		if ((object)target == (object)this.getOwner())
		{
			return false;
		}
		// Checks the current, modified max wounds, so units whose value is zero or less are
		// excluded.
		if ((float)target.getProperty(eCharacterProperty.eMaxWounds) <= 0f)
		{
			return false;
		}
		// Friendly units are always allowed; enemies only when the cancastonenemies setting is on.
		return this.m_canCastOnEnemies || !GlobalMembersBoardColourAsset.areEnemies(this.getOwner().getPlayerType(), target.getPlayerType());
	}
}
