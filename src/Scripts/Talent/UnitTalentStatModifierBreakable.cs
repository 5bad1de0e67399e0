/*
 * Gives a unit a stat-modifier talent that it can break free of, and lets the level editor export
 * and import its settings. The editor field list, the SQL-to-game conversion and the constructor
 * must agree: each editor field's pindex k is read back from SQL column p(k+1) and stored under
 * the game key the constructor or base class reads. Once attached, the talent can start a visual
 * effect at the unit. A roll action is queued when the dungeon enters the configured state, when
 * combat completes, or when the unit is knocked down. A passed roll restores the unit's attacks
 * and steps, shows the break-free text and removes the talent for good.
 */
using ExtensionMethods;

public class UnitTalentStatModifierBreakable : UnitTalentStatModifier
{
	/// <summary>
	/// Dungeon state name that triggers a break-free attempt; onDungeonStateChangedTo compares it
	/// by value.
	/// </summary>
	private string m_breakStateName;
	/// <summary>
	/// Dice expression that DiceMaths evaluates for the owner in rollForMechanic.
	/// </summary>
	private string m_breakFreeRoll;
	private string m_breakFreeText;
	/// <summary>
	/// Handle of the effect started in addToUnit, held so removeFromUnit can stop it; it stays null
	/// when no effect name is configured.
	/// </summary>
	private EffectInstance m_effect;
	/// <summary>
	/// Stays null unless the "effect" entry is a non-empty string, which is what lets addToUnit
	/// skip starting an effect.
	/// </summary>
	private string m_effectName;
	/// <summary>
	/// Minimum roll needed to break free. onKnockDown and the combat-complete branch overwrite it
	/// with -1000 so that the next roll passes.
	/// </summary>
	private int m_breakFreeRollRequired;

	/// <summary>
	/// Reads the keys written by convertSQLDictionaryToGameDictionary ("freestate", "roll",
	/// "freetext", "rollrequired", "effect"), after the base constructor has processed the same
	/// dictionary.
	/// </summary>
	public UnitTalentStatModifierBreakable(NSMutableDictionary dict) : base(dict)
	{
		m_breakStateName = (string)dict.objectForKey("freestate");
		m_breakFreeRoll = (string)dict.objectForKey("roll");
		m_breakFreeText = (string)dict.objectForKey("freetext");
		m_effect = null;
		m_effectName = null;
		m_breakFreeRollRequired = dict.objectForKey("rollrequired").intValue();
		var effectName = (string)dict.objectForKey("effect");
		// The importer turns a missing or empty effect value into an empty string, so this length
		// check is how "no effect" is recognised.
		if (effectName.Length > 0)
		{
			m_effectName = effectName;
		}
	}

	/// <summary>
	/// Registers this talent type under "stat_modifier_breakable" with its factory, its editor
	/// export function and its SQL import function.
	/// </summary>
	static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(UnitTalentStatModifierBreakable.getNameStatic(), new IUnitTalentCreationFunction(create), new EditorExportFunction(UnitTalentStatModifierBreakable.getEditorExportDictionary), new EditorImportFunction(UnitTalentStatModifierBreakable.convertSQLDictionaryToGameDictionary));

	// Editor serialization code
	public static NSDictionary getEditorExportDictionary()
	{
		var dictionary = new NSMutableDictionary();
		dictionary.setObjectforKey(UnitTalentStatModifierBreakable.getNameStatic(), "name");
		int index = 0;
		var requirements = new NSMutableDictionary();
		{
			var jsonOut = new NSMutableDictionary();
			jsonOut.setObjectforKey("Break free state", "name");
			jsonOut.setObjectforKey("When the dungeon changes *to* the state", "tooltip");
			// Every field uses type 2 except "Roll required", which uses type 0 and carries the
			// tooltip "int".
			jsonOut.setObjectforKey(NSNumber.numberWithInt(2), "type");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
			jsonOut.setObjectforKey(string.Empty, "sql");
			// The key is the pindex as text. This entry goes in as "0" and becomes SQL column p1,
			// which the importer maps to "freestate".
			requirements.setObjectforKey(jsonOut, NSNumber.numberWithInt(index).stringValue());
			index++;
		}
		{
			var jsonOut = new NSMutableDictionary();
			jsonOut.setObjectforKey("Break free roll", "name");
			jsonOut.setObjectforKey("Dicemaths on target", "tooltip");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(2), "type");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
			jsonOut.setObjectforKey(string.Empty, "sql");
			requirements.setObjectforKey(jsonOut, NSNumber.numberWithInt(index).stringValue());
			index++;
		}
		{
			var jsonOut = new NSMutableDictionary();
			jsonOut.setObjectforKey("Roll required", "name");
			jsonOut.setObjectforKey("int", "tooltip");
			// Type 0 marks the only numeric field. The constructor reads its value through
			// intValue() as m_breakFreeRollRequired.
			jsonOut.setObjectforKey(NSNumber.numberWithInt(0), "type");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
			jsonOut.setObjectforKey(string.Empty, "sql");
			requirements.setObjectforKey(jsonOut, NSNumber.numberWithInt(index).stringValue());
			index++;
		}
		{
			var jsonOut = new NSMutableDictionary();
			jsonOut.setObjectforKey("Break free text", "name");
			jsonOut.setObjectforKey(string.Empty, "tooltip");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(2), "type");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
			jsonOut.setObjectforKey(string.Empty, "sql");
			requirements.setObjectforKey(jsonOut, NSNumber.numberWithInt(index).stringValue());
			index++;
		}
		// At this point index is 4, so the first optional field (Movement) gets pindex 4. The
		// importer reads it from p5 and stores it under game key "0".
		dictionary.setObjectforKey(requirements, "required");

		var optionals = new NSMutableDictionary();
		{
			// The optional stat fields run from Movement (pindex 4) to Hit Modifier (pindex 18).
			// The importer stores them in this same order under game keys "0" to "14".
			var jsonOut = new NSMutableDictionary();
			jsonOut.setObjectforKey("Movement", "name");
			jsonOut.setObjectforKey(string.Empty, "tooltip");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(2), "type");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
			jsonOut.setObjectforKey(string.Empty, "sql");
			optionals.setObjectforKey(jsonOut, NSNumber.numberWithInt(index).stringValue());
			index++;
		}
		{
			var jsonOut = new NSMutableDictionary();
			jsonOut.setObjectforKey("Weapon Skill", "name");
			jsonOut.setObjectforKey(string.Empty, "tooltip");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(2), "type");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
			jsonOut.setObjectforKey(string.Empty, "sql");
			optionals.setObjectforKey(jsonOut, NSNumber.numberWithInt(index).stringValue());
			index++;
		}
		{
			var jsonOut = new NSMutableDictionary();
			jsonOut.setObjectforKey("Ballistic Skill", "name");
			jsonOut.setObjectforKey(string.Empty, "tooltip");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(2), "type");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
			jsonOut.setObjectforKey(string.Empty, "sql");
			optionals.setObjectforKey(jsonOut, NSNumber.numberWithInt(index).stringValue());
			index++;
		}
		{
			var jsonOut = new NSMutableDictionary();
			jsonOut.setObjectforKey("Strength", "name");
			jsonOut.setObjectforKey(string.Empty, "tooltip");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(2), "type");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
			jsonOut.setObjectforKey(string.Empty, "sql");
			optionals.setObjectforKey(jsonOut, NSNumber.numberWithInt(index).stringValue());
			index++;
		}
		{
			var jsonOut = new NSMutableDictionary();
			jsonOut.setObjectforKey("Damage Dice", "name");
			jsonOut.setObjectforKey(string.Empty, "tooltip");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(2), "type");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
			jsonOut.setObjectforKey(string.Empty, "sql");
			optionals.setObjectforKey(jsonOut, NSNumber.numberWithInt(index).stringValue());
			index++;
		}
		{
			var jsonOut = new NSMutableDictionary();
			jsonOut.setObjectforKey("Toughness", "name");
			jsonOut.setObjectforKey(string.Empty, "tooltip");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(2), "type");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
			jsonOut.setObjectforKey(string.Empty, "sql");
			optionals.setObjectforKey(jsonOut, NSNumber.numberWithInt(index).stringValue());
			index++;
		}
		{
			var jsonOut = new NSMutableDictionary();
			jsonOut.setObjectforKey("Max Wounds", "name");
			jsonOut.setObjectforKey(string.Empty, "tooltip");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(2), "type");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
			jsonOut.setObjectforKey(string.Empty, "sql");
			optionals.setObjectforKey(jsonOut, NSNumber.numberWithInt(index).stringValue());
			index++;
		}
		{
			var jsonOut = new NSMutableDictionary();
			jsonOut.setObjectforKey("Initiative", "name");
			jsonOut.setObjectforKey(string.Empty, "tooltip");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(2), "type");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
			jsonOut.setObjectforKey(string.Empty, "sql");
			optionals.setObjectforKey(jsonOut, NSNumber.numberWithInt(index).stringValue());
			index++;
		}
		{
			var jsonOut = new NSMutableDictionary();
			jsonOut.setObjectforKey("Attacks", "name");
			jsonOut.setObjectforKey(string.Empty, "tooltip");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(2), "type");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
			jsonOut.setObjectforKey(string.Empty, "sql");
			optionals.setObjectforKey(jsonOut, NSNumber.numberWithInt(index).stringValue());
			index++;
		}
		{
			var jsonOut = new NSMutableDictionary();
			jsonOut.setObjectforKey("Luck", "name");
			jsonOut.setObjectforKey(string.Empty, "tooltip");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(2), "type");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
			jsonOut.setObjectforKey(string.Empty, "sql");
			optionals.setObjectforKey(jsonOut, NSNumber.numberWithInt(index).stringValue());
			index++;
		}
		{
			var jsonOut = new NSMutableDictionary();
			jsonOut.setObjectforKey("Willpower", "name");
			jsonOut.setObjectforKey(string.Empty, "tooltip");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(2), "type");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
			jsonOut.setObjectforKey(string.Empty, "sql");
			optionals.setObjectforKey(jsonOut, NSNumber.numberWithInt(index).stringValue());
			index++;
		}
		{
			var jsonOut = new NSMutableDictionary();
			jsonOut.setObjectforKey("Wisdom", "name");
			jsonOut.setObjectforKey(string.Empty, "tooltip");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(2), "type");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
			jsonOut.setObjectforKey(string.Empty, "sql");
			optionals.setObjectforKey(jsonOut, NSNumber.numberWithInt(index).stringValue());
			index++;
		}
		{
			var jsonOut = new NSMutableDictionary();
			jsonOut.setObjectforKey("Unpin", "name");
			jsonOut.setObjectforKey(string.Empty, "tooltip");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(2), "type");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
			jsonOut.setObjectforKey(string.Empty, "sql");
			optionals.setObjectforKey(jsonOut, NSNumber.numberWithInt(index).stringValue());
			index++;
		}
		{
			var jsonOut = new NSMutableDictionary();
			jsonOut.setObjectforKey("Ranged Attacks", "name");
			jsonOut.setObjectforKey(string.Empty, "tooltip");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(2), "type");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
			jsonOut.setObjectforKey(string.Empty, "sql");
			optionals.setObjectforKey(jsonOut, NSNumber.numberWithInt(index).stringValue());
			index++;
		}
		{
			var jsonOut = new NSMutableDictionary();
			jsonOut.setObjectforKey("Hit Modifier", "name");
			jsonOut.setObjectforKey(string.Empty, "tooltip");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(2), "type");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
			jsonOut.setObjectforKey(string.Empty, "sql");
			optionals.setObjectforKey(jsonOut, NSNumber.numberWithInt(index).stringValue());
			index++;
		}
		{
			// Effect is the last field, pindex 19. The importer reads it from p20, and the
			// constructor treats its value as the effect name to trigger.
			var jsonOut = new NSMutableDictionary();
			jsonOut.setObjectforKey("Effect", "name");
			jsonOut.setObjectforKey("webbed", "tooltip");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(2), "type");
			jsonOut.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
			jsonOut.setObjectforKey(string.Empty, "sql");
			optionals.setObjectforKey(jsonOut, NSNumber.numberWithInt(index).stringValue());
			index++;
		}
		dictionary.setObjectforKey(optionals, "optional");

		return dictionary;
	}

	/// <summary>
	/// Converts an editor SQL row into the dictionary the constructor expects. Columns are read in
	/// order p1..p20, so column p(n) holds the field with pindex n-1. "id" and the value under
	/// typeIdentifier are copied only when present. The four required fields are copied only when
	/// non-null, so their keys can be absent. The fifteen option keys and "effect" are always
	/// written, with empty strings standing in for missing values.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary dictionary = new NSMutableDictionary();
		object id = sql.objectForKey("id");
		if (id != null)
		{
			dictionary.setObjectforKey(id, "id");
		}

		object type = sql.objectForKey(typeIdentifier);
		if (type != null)
		{
			dictionary.setObjectforKey(type, "type");
		}

		// Starts at 1 because the SQL columns are numbered from p1 while editor pindex starts at
		// 0.
		int index = 1;
		// p1 holds "Break free state" (pindex 0).
		NSObject freestate = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(freestate != null)
		{
			dictionary.setObjectforKey(freestate, "freestate");
		}
		index++;

		// p2 holds the dice expression (pindex 1).
		NSObject roll = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(roll != null)
		{
			dictionary.setObjectforKey(roll, "roll");
		}
		index++;

		// p3 holds the numeric threshold (pindex 2), stored as is; the constructor converts it
		// with intValue().
		NSObject rollrequired = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(rollrequired != null)
		{
			dictionary.setObjectforKey(rollrequired, "rollrequired");
		}
		index++;

		// p4 holds the localisation key for the text shown on breaking free (pindex 3).
		NSObject freetext = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(freetext != null)
		{
			dictionary.setObjectforKey(freetext, "freetext");
		}
		index++;

		// p5 is the first option, Movement (pindex 4), stored under game key "0". The following
		// blocks keep the offset: column p(n) maps to key n-5.
		NSObject optionOne = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		// A missing column and a column wrapping an empty string are both replaced by a fresh
		// empty-string NSObject. Non-string values such as numbers pass through unchanged.
		if(optionOne == null || (typeof(string).IsInstanceOfType(optionOne.GetObject()) && optionOne.GetObject().Equals(string.Empty)))
		{
			optionOne = new NSObject(string.Empty);
		}
		// Game keys "0".."14" are always present after import, even when the editor left the stat
		// blank.
		dictionary.setObjectforKey(optionOne, "0");
		index++;

		NSObject optionTwo = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(optionTwo == null || (typeof(string).IsInstanceOfType(optionTwo.GetObject()) && optionTwo.GetObject().Equals(string.Empty)))
		{
			optionTwo = new NSObject(string.Empty);
		}
		dictionary.setObjectforKey(optionTwo, "1");
		index++;

		NSObject optionThree = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(optionThree == null || (typeof(string).IsInstanceOfType(optionThree.GetObject()) && optionThree.GetObject().Equals(string.Empty)))
		{
			optionThree = new NSObject(string.Empty);
		}
		dictionary.setObjectforKey(optionThree, "2");
		index++;

		NSObject optionFour = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(optionFour == null || (typeof(string).IsInstanceOfType(optionFour.GetObject()) && optionFour.GetObject().Equals(string.Empty)))
		{
			optionFour = new NSObject(string.Empty);
		}
		dictionary.setObjectforKey(optionFour, "3");
		index++;

		NSObject optionFive = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(optionFive == null || (typeof(string).IsInstanceOfType(optionFive.GetObject()) && optionFive.GetObject().Equals(string.Empty)))
		{
			optionFive = new NSObject(string.Empty);
		}
		dictionary.setObjectforKey(optionFive, "4");
		index++;

		NSObject optionSix = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(optionSix == null || (typeof(string).IsInstanceOfType(optionSix.GetObject()) && optionSix.GetObject().Equals(string.Empty)))
		{
			optionSix = new NSObject(string.Empty);
		}
		dictionary.setObjectforKey(optionSix, "5");
		index++;

		NSObject optionSeven = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(optionSeven == null || (typeof(string).IsInstanceOfType(optionSeven.GetObject()) && optionSeven.GetObject().Equals(string.Empty)))
		{
			optionSeven = new NSObject(string.Empty);
		}
		dictionary.setObjectforKey(optionSeven, "6");
		index++;

		NSObject optionEight = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(optionEight == null || (typeof(string).IsInstanceOfType(optionEight.GetObject()) && optionEight.GetObject().Equals(string.Empty)))
		{
			optionEight = new NSObject(string.Empty);
		}
		dictionary.setObjectforKey(optionEight, "7");
		index++;

		NSObject optionNine = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(optionNine == null || (typeof(string).IsInstanceOfType(optionNine.GetObject()) && optionNine.GetObject().Equals(string.Empty)))
		{
			optionNine = new NSObject(string.Empty);
		}
		dictionary.setObjectforKey(optionNine, "8");
		index++;

		NSObject optionTen = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(optionTen == null || (typeof(string).IsInstanceOfType(optionTen.GetObject()) && optionTen.GetObject().Equals(string.Empty)))
		{
			optionTen = new NSObject(string.Empty);
		}
		dictionary.setObjectforKey(optionTen, "9");
		index++;

		NSObject optionEleven = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(optionEleven == null || (typeof(string).IsInstanceOfType(optionEleven.GetObject()) && optionEleven.GetObject().Equals(string.Empty)))
		{
			optionEleven = new NSObject(string.Empty);
		}
		dictionary.setObjectforKey(optionEleven, "10");
		index++;

		NSObject optionTwelve = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(optionTwelve == null || (typeof(string).IsInstanceOfType(optionTwelve.GetObject()) && optionTwelve.GetObject().Equals(string.Empty)))
		{
			optionTwelve = new NSObject(string.Empty);
		}
		dictionary.setObjectforKey(optionTwelve, "11");
		index++;

		NSObject optionThirteen = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(optionThirteen == null || (typeof(string).IsInstanceOfType(optionThirteen.GetObject()) && optionThirteen.GetObject().Equals(string.Empty)))
		{
			optionThirteen = new NSObject(string.Empty);
		}
		dictionary.setObjectforKey(optionThirteen, "12");
		index++;

		NSObject optionFourteen = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(optionFourteen == null || (typeof(string).IsInstanceOfType(optionFourteen.GetObject()) && optionFourteen.GetObject().Equals(string.Empty)))
		{
			optionFourteen = new NSObject(string.Empty);
		}
		dictionary.setObjectforKey(optionFourteen, "13");
		index++;

		// p19 is the last option, Hit Modifier (pindex 18), stored under key "14".
		NSObject optionFifteen = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(optionFifteen == null || (typeof(string).IsInstanceOfType(optionFifteen.GetObject()) && optionFifteen.GetObject().Equals(string.Empty)))
		{
			optionFifteen = new NSObject(string.Empty);
		}
		dictionary.setObjectforKey(optionFifteen, "14");
		index++;

		// p20 is the Effect field (pindex 19). It is normalised like the options, so the
		// constructor's Length check on "effect" sees an empty string rather than a missing value.
		NSObject effect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if(effect == null || (typeof(string).IsInstanceOfType(effect.GetObject()) && effect.GetObject().Equals(string.Empty)))
		{
			effect = new NSObject(string.Empty);
		}
		dictionary.setObjectforKey(effect, "effect");
		index++;

		return dictionary;
	}

	/// <summary>
	/// Factory handed to the registrar, which builds the talent from an imported game dictionary.
	/// </summary>
	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitTalentStatModifierBreakable(dict);
	}

	public static string getNameStatic()
	{
		return "stat_modifier_breakable";
	}
	public override string getNameIUnitTalent()
	{
		return UnitTalentStatModifierBreakable.getNameStatic();
	}
	/// <summary>
	/// Returns true for this talent's own name and asks the base class for any other name, so
	/// queries for base talent types also match.
	/// </summary>
	public override bool respondsToIUnitTalent(string typeName)
	{
		if (typeName.Equals(UnitTalentStatModifierBreakable.getNameStatic()))
		{
			return true;
		}
		return base.respondsToIUnitTalent(typeName);
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	/// <summary>
	/// The base class attaches first. When an effect name is set, the effect is then started at the
	/// owner's current position through a translation matrix.
	/// </summary>
	public override void addToUnit(Unit owner)
	{
		base.addToUnit(owner);
		if (m_effectName != null)
		{
			var position = owner.getPosition();
			m_effect = EffectManager.it().triggerEffect(m_effectName, MathsUtils.Matrix4x4MakeTranslation(position.x, position.y, position.z));
		}
	}

	/// <summary>
	/// Stops the effect before the base detaches. The handle is passed by reference so
	/// EffectManager can update the stored field.
	/// </summary>
	public override void removeFromUnit()
	{
		if (m_effect != null)
		{
			EffectManager.it().stopEffect(ref m_effect);
		}
		base.removeFromUnit();
	}

	/// <summary>
	/// Evaluates the m_breakFreeRoll expression for the owner in result mode and passes when the
	/// result is at least the threshold. For example, with a threshold of 4, a result of 5 passes
	/// and 3 fails; after the threshold is forced to -1000, a result of 3 passes.
	/// </summary>
	public override bool rollForMechanic()
	{
		var result = DiceMaths.it().getResultFromStringForUnit(getOwner(), m_breakFreeRoll, DiceRollMode.eDiceRollResult);
		return (result >= m_breakFreeRollRequired);
	}

	/// <summary>
	/// On breaking free, refills the owner's attacks, ranged attacks and steps from its current
	/// property values. It then floats the localised break-free text above the owner and finally
	/// removes the talent permanently and disposes it.
	/// </summary>
	public override void performMechanic()
	{
		getOwner().setAttacksRemaining(getOwner().getProperty(eCharacterProperty.eAttacks));
		getOwner().setRangedAttacksRemaining(getOwner().getProperty(eCharacterProperty.eRangedAttacks));
		getOwner().setStepsRemaining(getOwner().getProperty(eCharacterProperty.eMovement));

		// The text rises from the owner's position in white. The freetext value is a localisation
		// key, not literal display text.
		CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1.0f, UIColor.whiteColor, 1.0f, Localisation.GetLocalisedString(m_breakFreeText));
		// Permanent removal comes after the owner has been updated through getOwner(), which this
		// method calls throughout.
		this.removeFromUnitPermanent();
		if (this != null)
			this.Dispose();
	}

	/// <summary>
	/// Knock-down forces the next roll to pass by dropping the threshold to -1000. The roll action
	/// is then queued through the Choreographer with camera control enabled.
	/// </summary>
	public override void onKnockDown()
	{
		base.onKnockDown();
		m_breakFreeRollRequired = -1000;
		var actionPointsMod = new CATalentRoll(this);
		actionPointsMod.setEnableCameraControl(true);
		Choreographer.it().queueChoreographedAction(actionPointsMod);
	}

	/// <summary>
	/// Queues a break-free roll in two cases. When combat completes, the threshold is first forced
	/// to -1000 so the roll passes. When the new state matches m_breakStateName, the configured
	/// threshold is kept. Any other state returns without queuing.
	/// </summary>
	public override void onDungeonStateChangedTo(string stateName)
	{
		base.onDungeonStateChangedTo(stateName);
		if (stateName == DungeonStateCombatComplete.getNameStatic())
		{
			m_breakFreeRollRequired = -1000;
		}
		else
		{
			// Compared by value, so only an exact name match continues. A null m_breakStateName
			// never matches.
			if (!stateName.Equals(m_breakStateName))
			{
				return;
			}
		}

		// Both the combat-complete and the matching-state paths reach this point. The queued
		// action receives this talent and has camera control enabled, the same as in onKnockDown.
		var actionPointsMod = new CATalentRoll(this);
		actionPointsMod.setEnableCameraControl(true);
		Choreographer.it().queueChoreographedAction(actionPointsMod);
	}

}
