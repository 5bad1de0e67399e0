/*
 * Keeps a unit's magic power in two pools: a stored reserve limited by a dice-rolled maximum, and
 * a per-roll "wind" power that is spent first. fillWithPower refills the reserve and passes a die
 * roll to setWindPowerRoll. That method applies the roll modifier and any "alter_power_roll"
 * talents, clamps the result at zero and picks a magic type by weighted chance. spendPower drains
 * wind power before the reserve and raises a linked dodge talent's roll modifier. The constructor
 * loads this state from the talent dictionary and prepareForSave writes it back; the static editor
 * hooks describe and import the parameters.
 */
using System;

#region UnitTalentPowerStore
public class UnitTalentPowerStore : IUnitTalent
{
	/// <summary>
	/// Number of weighted magic-type slots. The slot index is cast straight to WQMagicType, so slot
	/// order follows that enum.
	/// </summary>
	private const int c_numMagicTypes = 6;

	public UnitTalentPowerStore(NSMutableDictionary dict) : base(dict)
	{
		m_totalMagicTypeChance = 0;
		m_rollModifier = (string)dict.objectForKey("rollmod");
		m_windPower = 0;
		// The stored maximum is a dice-maths string that is evaluated again on every load;
		// prepareForSave writes the settled number back as a string so that this parse can read
		// it.
		m_maxPower = DiceMaths.it().getResultFromString((string)dict.objectForKey("maxpower_1.1"), DiceRollMode.eDiceRollResult);
		m_currentPower = dict.objectForKey("currentpower").intValue();
		m_wardSaveTalent = null;
		m_wardSaveID = (int)dict.objectForKey("wardsaveid").intValue();
		m_windPowerFailed = dict.objectForKey("windpowerfailed").boolValue();
		m_appearsOnCharacterSheet = true;
		m_appearsDuringPowerPhase = true;
		
		// A "maxpower" dice maths entry replaces the stored max power if it rolls higher
		string maxPowerString = (string)dict.objectForKey("maxpower");
		if(maxPowerString != null)
		{
			int maxPower = DiceMaths.it().getResultFromString(maxPowerString, DiceRollMode.eDiceRollResult);
			if(maxPower > m_maxPower)
			{
				// The winning expression string, not the rolled number, becomes the new stored
				// maximum.
				dict.setObjectforKey(maxPowerString, "maxpower_1.1");
				m_maxPower = maxPower;
			}
			// Removed whether or not it won, so each "maxpower" entry is compared only once.
			dict.removeObjectForKey("maxpower");
		}
		
		// Must come before setWindPower below, which switches the type to failed when the loaded
		// wind power is 0.
		setStatusEffectType(eStatusEffectType.eStatusEffectMagic);
		
		setWindPower(dict.objectForKey("windpower").intValue());
		
		// Weights come from the keys "type0" to "type5"; their sum is the range of the weighted
		// pick in setWindPowerRoll.
		for(int i = 0; i < c_numMagicTypes; i++)
		{
			m_magicTypeChance[i] = dict.objectForKey(NSString.stringWithFormat("type%i", i)).intValue();
			m_totalMagicTypeChance += m_magicTypeChance[i];
		}

		// Restores the type picked at the last roll rather than rolling again.
		WQMagicType magicType = (WQMagicType)dict.objectForKey("magictype").intValue();
		setMagicType(magicType);
	}

#region Editor hooks
	/// <summary>
	/// Static registration that ties the name "powerstore" to the factory, the editor export and
	/// the SQL import functions.
	/// </summary>
	static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(
		getNameStatic(), 
		new IUnitTalentCreationFunction(create), 
		new EditorExportFunction(getEditorExportDictionary),
		new EditorImportFunction(convertSQLDictionaryToGameDictionary)
		);

	/// <summary>
	/// Describes five required editor fields (initial max power, roll modifier and three type
	/// weights) and one optional ward save ID, each keyed by its 0-based index. Index n is read
	/// back as SQL column p(n+1) by convertSQLDictionaryToGameDictionary, so the two lists must
	/// stay in the same order.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary exportDict = new NSMutableDictionary();
		exportDict.setObjectforKey(getNameStatic(), "name");
		
		int index = 0;
		
		NSMutableDictionary requiredDictionary = new NSMutableDictionary();
		
		NSMutableDictionary startingPower = new NSMutableDictionary();
		startingPower.setObjectforKey("Initial power stored", "name");
		startingPower.setObjectforKey("Use dice maths: eg 1D6+2", "tooltip");
		// Type 2 is used here for both dice-maths fields, and type 0 for the other fields.
		startingPower.setObjectforKey(NSNumber.numberWithInt(2), "type");
		startingPower.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		startingPower.setObjectforKey(string.Empty, "sql");
		requiredDictionary.setObjectforKey(startingPower, NSNumber.numberWithInt(index).stringValue());
		++index;

		NSMutableDictionary powerRoll = new NSMutableDictionary();
		powerRoll.setObjectforKey("Power roll mod", "name");
		powerRoll.setObjectforKey("Dice maths with an initial number set (*2+1)", "tooltip");
		powerRoll.setObjectforKey(NSNumber.numberWithInt(2), "type");
		powerRoll.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		powerRoll.setObjectforKey(string.Empty, "sql");
		requiredDictionary.setObjectforKey(powerRoll, NSNumber.numberWithInt(index).stringValue());
		++index;
		
		NSMutableDictionary neutralChance = new NSMutableDictionary();
		neutralChance.setObjectforKey("Neutral chance", "name");
		neutralChance.setObjectforKey(string.Empty, "tooltip");
		neutralChance.setObjectforKey(NSNumber.numberWithInt(0), "type");
		neutralChance.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		neutralChance.setObjectforKey(string.Empty, "sql");
		requiredDictionary.setObjectforKey(neutralChance, NSNumber.numberWithInt(index).stringValue());
		++index;
		
		NSMutableDictionary offensiveChance = new NSMutableDictionary();
		offensiveChance.setObjectforKey("Offensive chance", "name");
		offensiveChance.setObjectforKey(string.Empty, "tooltip");
		offensiveChance.setObjectforKey(NSNumber.numberWithInt(0), "type");
		offensiveChance.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		offensiveChance.setObjectforKey(string.Empty, "sql");
		requiredDictionary.setObjectforKey(offensiveChance, NSNumber.numberWithInt(index).stringValue());
		++index;
		
		NSMutableDictionary defensiveChance = new NSMutableDictionary();
		defensiveChance.setObjectforKey("Defensive chance", "name");
		defensiveChance.setObjectforKey(string.Empty, "tooltip");
		defensiveChance.setObjectforKey(NSNumber.numberWithInt(0), "type");
		defensiveChance.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		defensiveChance.setObjectforKey(string.Empty, "sql");
		requiredDictionary.setObjectforKey(defensiveChance, NSNumber.numberWithInt(index).stringValue());
		++index;
		
		exportDict.setObjectforKey(requiredDictionary, "required");
		
		NSMutableDictionary optionalDictionary = new NSMutableDictionary();
		
		NSMutableDictionary wardSaveId = new NSMutableDictionary();
		wardSaveId.setObjectforKey("Ward save ID", "name");
		wardSaveId.setObjectforKey(string.Empty, "tooltip");
		wardSaveId.setObjectforKey(NSNumber.numberWithInt(0), "type");
		wardSaveId.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		wardSaveId.setObjectforKey(string.Empty, "sql");
		// The index continues from the required fields at 5, so this field comes back from p6.
		optionalDictionary.setObjectforKey(wardSaveId, NSNumber.numberWithInt(index).stringValue());
		++index;
		
		exportDict.setObjectforKey(optionalDictionary, "optional");
		
		return exportDict;
	}
	
	/// <summary>
	/// Maps the numbered SQL columns to game keys: p1 max power, p2 roll modifier, p3 "type4", p4
	/// "type1", p5 "type2", p6 ward save ID, p7 "noupdate". Only those three weight keys are filled
	/// by this import; type0, type3 and type5 are not set here.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary gameDict = new NSMutableDictionary();
		object id = sql.objectForKey("id");
		if(id != null)
		{
			gameDict.setObjectforKey(id, "id");
		}
		
		object typeVal = sql.objectForKey(typeIdentifier);
		if(typeVal != null)
		{
			gameDict.setObjectforKey(typeVal, "type");
		}

		
		int pIndex = 1; // parameters can be alphanumeric, so we need to know
		// the index. For this item, it is just 1 based. P1

		NSObject p1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
		if(p1 != null)
		{
			gameDict.setObjectforKey(p1, "maxpower_1.1");
		}
		++pIndex;
		
		NSObject p2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
		if(p2 != null)
		{
			gameDict.setObjectforKey(p2, "rollmod");
		}
		++pIndex;

		NSObject p3 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
		if(p3 != null)
		{
			gameDict.setObjectforKey(p3, "type4");
		}
		++pIndex;

		NSObject p4 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
		if(p4 != null)
		{
			gameDict.setObjectforKey(p4, "type1");
		}
		++pIndex;
		
		NSObject p5 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
		if(p5 != null)
		{
			gameDict.setObjectforKey(p5, "type2");
		}
		++pIndex;
		
		NSObject p6 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));

		// A missing or empty ward save ID becomes 0, which spendPower treats as having no ward
		// save.
		if(p6 == null || (p6.GetObject() is string && ((string)(p6.GetObject())).Equals(string.Empty)) )
		{
			p6 = (NSObject)new DictionaryValueItem(NSNumber.numberWithFloat(0)); // we need to use float, as this is always a float in the dictionary loaded from the db
		}
		gameDict.setObjectforKey(p6, "wardsaveid");
		++pIndex;
		
		NSObject p7 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", pIndex));
		if(p7 == null || (p7.GetObject() is string && ((string)(p7.GetObject())).Equals(string.Empty)))
		{
			p7 = new NSObject(string.Empty);
		}
		// Stored even when empty; prepareForSave later overwrites it with true.
		gameDict.setObjectforKey(p7, "noupdate");
		++pIndex;
		
		return gameDict;
	}
#endregion
	
	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitTalentPowerStore(dict);
	}

	public static string getNameStatic()
	{
		return "powerstore";
	}

	public override string getNameIUnitTalent()
	{
		return getNameStatic();
	}

	public override bool respondsToIUnitTalent(string typeName)
	{
		if(typeName.Equals(getNameStatic()))
		{
			return true;
		}
		return IUnitTalentRespondsToIUnitTalent(typeName);
	}

	public override void Dispose()
	{
		base.Dispose();
	}
	
	/// <summary>
	/// Gives access to the inherited name, because getDisplayName below is overridden to show the
	/// power value.
	/// </summary>
	public string getBaseDisplayName()
	{
		return base.getDisplayName();
	}
	
	/// <summary>
	/// Each of the three handled types is labelled with the current wind power; any other magic
	/// type returns null.
	/// </summary>
	public override string getDisplayName()
	{
		switch(this.getMagicType())
		{
		case WQMagicType.eWQMagicTypeWinds:
			return NSString.stringWithFormat("%: %i", Localisation.GetLocalisedString("WIND_MAGIC"), m_windPower);
		case WQMagicType.eWQMagicTypeDefensive:
			return NSString.stringWithFormat("%: %i", Localisation.GetLocalisedString("DEFENSIVE_MAGIC"), m_windPower);
		case WQMagicType.eWQMagicTypeOffensive:
			return NSString.stringWithFormat("%: %i", Localisation.GetLocalisedString("OFFENSIVE_MAGIC"), m_windPower);
		default:
			break;
		}
		return null;
	}

	/// <summary>
	/// Registers as a status effect after the base attach; removeFromUnit undoes the two steps in
	/// reverse order.
	/// </summary>
	public override void addToUnit(Unit owner)
	{
		base.addToUnit(owner);
		owner.addStatusEffect(this);
	}

	public override void removeFromUnit()
	{
		getOwner().removeStatusEffect(this);
		base.removeFromUnit();
	}

	/// <summary>
	/// Copies the runtime values into the dictionary. Max power is stored as a string so that the
	/// constructor's string parse of "maxpower_1.1" can read it.
	/// </summary>
	public override void prepareForSave()
	{
		getDictionary().setObjectforKey(NSNumber.numberWithInt(m_maxPower).stringValue(), "maxpower_1.1");
		getDictionary().setObjectforKey(NSNumber.numberWithInt(m_currentPower), "currentpower");
		getDictionary().setObjectforKey(NSNumber.numberWithInt(m_windPower), "windpower");
		getDictionary().setObjectforKey(NSNumber.numberWithBool(m_windPowerFailed), "windpowerfailed");
		getDictionary().setObjectforKey(NSNumber.numberWithInt((int)this.getMagicType()), "magictype");
		getDictionary().setObjectforKey(true, "noupdate");
	}
	
	/// <summary>
	/// Unlike prepareForSave, this stores the maximum as a number, and it marks the owner dirty
	/// only when the talent is attached.
	/// </summary>
	public void setMaxPower(int amount)
	{
		getDictionary().setObjectforKey(NSNumber.numberWithInt(amount), "maxpower_1.1");
		this.m_maxPower = amount;
		if(getOwner() != null)
		{
			getOwner().setDirty();
		}
	}
	
	public int getMaxPower()
	{
		return this.m_maxPower;
	}
	
	/// <summary>
	/// Turns a raw die result into wind power and always picks the magic type again. The expression
	/// joins the roll with the modifier text, for example 4 with "*2+1". Each "alter_power_roll"
	/// talent then adds its value, so one with value -2 lowers the result by 2.
	/// </summary>
	public virtual void setWindPowerRoll(int power)
	{
		// A roll of 0 is a failed spell, ignore modifiers
		if(power != 0)
		{
			int windPower = DiceMaths.it().getResultFromStringForUnit(this.getOwner(), NSString.stringWithFormat("%i%", power, m_rollModifier), DiceRollMode.eDiceRollResult);
			
			// Alter this wind power roll with further talents and items
			UnitTalentList talentList = new UnitTalentList();
			getOwner().getTalentList("alter_power_roll", talentList);
			foreach(IUnitTalent currentTalent in talentList)
			{
				// Every "alter_power_roll" talent is cast to UnitTalentWithValue, and its value is
				// truncated to int before it is added.
				UnitTalentWithValue alterFortuneTalent = (UnitTalentWithValue)currentTalent;
				windPower += (int)(alterFortuneTalent.getValue());
			}
			
			// A clamp to 0 here still shows as failed through setWindPower, but m_windPowerFailed
			// stays false in this case.
			if(windPower < 0)
			{
				windPower = 0;
			}
			
			setWindPower(windPower);
			m_windPowerFailed = false;
		}
		else
		{
			setWindPower(0);
			m_windPowerFailed = true;
		}
	
		// Work out the magic type whether the spell fails or not 
		int d100Roll = Dungeon.it().rollDice(1, m_totalMagicTypeChance) - 1;
		int i = 0;
		for(; i < c_numMagicTypes; ++i)
		{
			if(d100Roll < m_magicTypeChance[i])
			{
				break;
			}
			d100Roll -= m_magicTypeChance[i];
		}
		setMagicType((WQMagicType)i);
	}
	
	/// <summary>
	/// The status type follows the value: 0 shows as failed magic and any other value as magic.
	/// </summary>
	public void setWindPower(int power)
	{
		setStatusEffectType(power == 0?eStatusEffectType.eStatusEffectMagicFailed:eStatusEffectType.eStatusEffectMagic);
		this.m_windPower = power;
	}
	
	public int getWindPower()
	{
		return this.m_windPower;
	}
	
	/// <summary>
	/// Adds to the reserve without capping it at m_maxPower.
	/// </summary>
	public void addPower(int power)
	{
		this.m_currentPower += power;
	}
	
	/// <summary>
	/// Spending uses wind power first and takes only the remainder from the reserve. Example: with
	/// wind 3 and reserve 5, spending 6 leaves wind 0 and reserve 2. Spending 10 empties both,
	/// leaves the last 2 unpaid and marks the owner dirty.
	/// </summary>
	public virtual void spendPower(int power) // We have spent MagicalPower MP to generate this talent, whether we actually put thatpower into generating the talent, or use it up on something else
	{
		// Each spend raises the ward save's dodge roll modifier, up to 3.
		if(m_wardSaveID != 0)
		{
			// The dodge talent is looked up by ID once and then cached; a failed lookup is tried
			// again on the next spend. The cast requires that ID to name a UnitTalentDodge.
			if(m_wardSaveTalent == null)
			{
				m_wardSaveTalent = (UnitTalentDodge)getOwner().getTalentWithID(m_wardSaveID);
			}
			// This increase runs on every call, including calls with a power of 0 or less.
			if(m_wardSaveTalent != null && m_wardSaveTalent.getRollModifer() < 3)
			{
				m_wardSaveTalent.setRollModifer(m_wardSaveTalent.getRollModifer() + 1);
			}
		}


		if(power > 0)
		{
			if(this.m_windPower >= power)
			{
				// Writes the field directly, so the status type set by setWindPower does not
				// change when wind power reaches 0 here.
				this.m_windPower -= power;
			}
			else
			{
				power -= this.m_windPower;
				this.m_windPower = 0;
				if(this.m_currentPower >= power)
				{
					this.m_currentPower -= power;
				}
				else
				{
					this.m_currentPower = 0;
					// The owner is marked dirty only when the reserve runs out; partial spends do
					// not mark it.
					getOwner().setDirty();
				}
			}
		}
	}
	
	public int getAdditionalPower() // Power that I have lying around doing nothing.
	{
		return this.m_currentPower;
	}
	
	public bool getAppearsOnCharacterSheet()
	{
		return m_appearsOnCharacterSheet;
	}
	
	public bool getAppearsDuringPowerPhase()
	{
		return m_appearsDuringPowerPhase;
	}
	
	/// <summary>
	/// Refills the reserve to the maximum, then rolls a new wind power and magic type from rollD6.
	/// </summary>
	public virtual void fillWithPower()
	{
		this.m_currentPower = getMaxPower();
		setWindPowerRoll(Dungeon.it().rollD6());
		
		getOwner().setDirty();
	}
	
	protected void setAppearsOnCharacterSheet(bool on)
	{
		m_appearsOnCharacterSheet = on;
	}
	
	protected void setAppearsDuringPowerPhase(bool on)
	{
		m_appearsDuringPowerPhase = on;
	}

	private int m_totalMagicTypeChance;
	/// <summary>
	/// Weight for each magic-type slot, read from "type0" to "type5".
	/// </summary>
	int[] m_magicTypeChance = new int[c_numMagicTypes];
	
	/// <summary>
	/// Dice-maths suffix added after the wind power roll.
	/// </summary>
	private string m_rollModifier;
	private int m_windPower;
	private int m_maxPower;
	/// <summary>
	/// Reserve spent after wind power; fillWithPower resets it to m_maxPower.
	/// </summary>
	private int m_currentPower;
	
	/// <summary>
	/// Cache for the dodge talent named by m_wardSaveID; an ID of 0 turns off the ward save
	/// increase.
	/// </summary>
	private UnitTalentDodge m_wardSaveTalent;
	private int m_wardSaveID;
	/// <summary>
	/// Set when the raw roll was 0, not when modifiers clamp the result to 0; prepareForSave saves
	/// it.
	/// </summary>
	private bool m_windPowerFailed;
	private bool m_appearsOnCharacterSheet;
	private bool m_appearsDuringPowerPhase;
}
#endregion
