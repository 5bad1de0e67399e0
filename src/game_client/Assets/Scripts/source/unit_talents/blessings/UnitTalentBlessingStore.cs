/*
 * Holds a unit's pool of blessings and decides from each winds roll whether the blessings are weak
 * or strong. The constructor reads the "strongroll" threshold and the "blessings" count from the
 * game dictionary, raising the inherited max power to that count. setWindPowerRoll then refills
 * m_blessingsRemaining to max power and sets the strength on every roll.
 * convertSQLDictionaryToGameDictionary fills those keys from columns p1 onward, substituting
 * defaults for missing or empty values, while the editor export lists only the first two
 * parameters.
 */
using System;
using ExtensionMethods;

public class UnitTalentBlessingStore : UnitTalentPowerStore
{
	// Instance
	private int m_strongRollRequired;
	/// <summary>
	/// Count left for the current roll. It is set from max power in the constructor and on every
	/// setWindPowerRoll, and callers change it through setBlessingsRemaining.
	/// </summary>
	private int m_blessingsRemaining;
	private eBlessingStrength m_blessingStrength;

	public UnitTalentBlessingStore(NSMutableDictionary dictionary) : base(dictionary)
	{
		//Setup my specifics
		m_strongRollRequired = dictionary.objectForKey("strongroll").intValue();
		// Strength stays Strong until the first winds roll sets it.
		m_blessingStrength = eBlessingStrength.eBlessingStrong;
		setMagicType(WQMagicType.eWQMagicTypeBlessed);


		// Raises max power only when the blessings count is larger. E.g. a max power of 1 from the
		// base constructor with blessings 4 becomes 4, while blessings 0 (the converter's default)
		// leaves max power unchanged.
		int maxPower = dictionary.objectForKey("blessings").intValue();

		//Assume if 4/1 in blessings then we want 4 blessings
		if(maxPower > getMaxPower())
		{
			setMaxPower(maxPower);
		}

		m_blessingsRemaining = getMaxPower();
	}

	// Statics
	private static IUnitTalentRegistrar s_registrar =
	    new IUnitTalentRegistrar(UnitTalentBlessingStore.getNameStatic(),
	                             new IUnitTalentCreationFunction(UnitTalentBlessingStore.create),
	                             new EditorExportFunction(UnitTalentBlessingStore.getEditorExportDictionary),
	                             new EditorImportFunction(convertSQLDictionaryToGameDictionary));

	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary dict = new NSMutableDictionary();
		dict.setObjectforKey(UnitTalentBlessingStore.getNameStatic(), "name");
		
		int baseIndex = 0;
		
		//required
		NSMutableDictionary requiredDict = new NSMutableDictionary();

		// param 0
		NSMutableDictionary param1 = new NSMutableDictionary();
		// The two descriptors, pindex 0 and 1, are read back from columns p1 and p2 as "blessings"
		// and "strongroll".
		param1.setObjectforKey("Blessings / turn", "name");
		param1.setObjectforKey("", "tooltip");
		param1.setObjectforKey(NSNumber.numberWithInt(0), "type");
		param1.setObjectforKey(NSNumber.numberWithInt(baseIndex), "pindex");
		param1.setObjectforKey("", "sql");
		requiredDict.setObjectforKey(param1, NSNumber.numberWithInt(baseIndex).stringValue());
		++baseIndex;

		// param 1
		NSMutableDictionary param3 = new NSMutableDictionary();
		param3.setObjectforKey("Winds for Strong", "name");
		param3.setObjectforKey("Strong when the winds roll is this or higher", "tooltip");
		param3.setObjectforKey(NSNumber.numberWithInt(0), "type");
		param3.setObjectforKey(NSNumber.numberWithInt(baseIndex), "pindex");
		param3.setObjectforKey("", "sql");
		requiredDict.setObjectforKey(param3, NSNumber.numberWithInt(baseIndex).stringValue());
		++baseIndex;
		

		dict.setObjectforKey(requiredDict, "required");
		
		
		
		// optional
		NSMutableDictionary optionalDict = new NSMutableDictionary();
		dict.setObjectforKey(optionalDict, "optional");
		
		return dict;
	}
	
	/// <summary>
	/// Every output key is always written: a missing column or an empty string gets a default, such
	/// as 0 blessings and a strong threshold of 4. The defaults mix NSNumber floats and string
	/// NSObjects; the constructor reads "blessings" and "strongroll" with intValue.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary dict = new NSMutableDictionary();
		
		// name and id
		object objId = sql.objectForKey("id");
		if(objId != null)
		{
			dict.setObjectforKey(objId, "id");
		}
		
		object objType = sql.objectForKey(typeIdentifier);
		if(objType != null)
		{
			dict.setObjectforKey(objType, "type");
		}
		
		
		int index = 1;
		NSObject objBlessings = sql.objectForKey(NSString.stringWithFormat("p%i", index)) as NSObject;
		if(objBlessings == null || (objBlessings.GetObject() is string && objBlessings.GetObject().Equals(string.Empty)))
		{
			objBlessings = NSNumber.numberWithFloat(0.0f);
		}
		dict.setObjectforKey(objBlessings, "blessings");
		++index;
		
		NSObject objStrongWinds = sql.objectForKey(NSString.stringWithFormat("p%i", index)) as NSObject;
		if(objStrongWinds == null || (objStrongWinds.GetObject() is string && objStrongWinds.GetObject().Equals(string.Empty)))
		{
			objStrongWinds = NSNumber.numberWithFloat(4.0f);
		}
		dict.setObjectforKey(objStrongWinds, "strongroll");
		++index;

		// Columns p3 to p9 have no descriptor in getEditorExportDictionary, so their values come
		// only from the row or from these defaults.
		NSObject objMaxPower = sql.objectForKey(NSString.stringWithFormat("p%i", index)) as NSObject;
		if(objMaxPower == null || (objMaxPower.GetObject() is string && objMaxPower.GetObject().Equals(string.Empty)))
		{
			objMaxPower = new NSObject("0");
		}
		dict.setObjectforKey(objMaxPower, "maxpower");
		++index;
		
		NSObject objMaxPower_1_1 = sql.objectForKey(NSString.stringWithFormat("p%i", index)) as NSObject;
		if(objMaxPower_1_1 == null || (objMaxPower_1_1.GetObject() is string && objMaxPower_1_1.GetObject().Equals(string.Empty)))
		{
			objMaxPower_1_1 = new NSObject("1");
		}
		dict.setObjectforKey(objMaxPower_1_1, "maxpower_1.1");
		++index;
		
		// STANDARD
		NSObject objPower = sql.objectForKey(NSString.stringWithFormat("p%i", index)) as NSObject;
		if(objPower == null || (objPower.GetObject() is string && objPower.GetObject().Equals(string.Empty)))
		{
			objPower = new NSObject("0");
		}
		dict.setObjectforKey(objPower, "rollmod");
		++index;
		
		NSObject objType0 = sql.objectForKey(NSString.stringWithFormat("p%i", index)) as NSObject;
		if(objType0 == null || (objType0.GetObject() is string && objType0.GetObject().Equals(string.Empty)))
		{
			objType0 = NSNumber.numberWithFloat(1.0f);
		}
		dict.setObjectforKey(objType0, "type0");
		++index;
		
		NSObject objType1 = sql.objectForKey(NSString.stringWithFormat("p%i", index)) as NSObject;
		if(objType1 == null || (objType1.GetObject() is string && objType1.GetObject().Equals(string.Empty)))
		{
			objType1 = NSNumber.numberWithFloat(0.0f);
		}
		dict.setObjectforKey(objType1, "type1");
		++index;
		
		NSObject objType2 = sql.objectForKey(NSString.stringWithFormat("p%i", index)) as NSObject;
		if(objType2 == null || (objType2.GetObject() is string && objType2.GetObject().Equals(string.Empty)))
		{
			objType2 = NSNumber.numberWithFloat(0.0f);
		}
		dict.setObjectforKey(objType2, "type2");
		++index;
		
		NSObject objWardSaveId = sql.objectForKey(NSString.stringWithFormat("p%i", index)) as NSObject;
		if(objWardSaveId == null || (objWardSaveId.GetObject() is string && objWardSaveId.GetObject().Equals(string.Empty)))
		{
			objWardSaveId = NSNumber.numberWithFloat(0.0f);
		}
		dict.setObjectforKey(objWardSaveId, "wardsaveid");
		++index;
		
		
		// return
		return dict;
	}

	
	// Static Functions
	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitTalentBlessingStore(dict);
	}

	public static string getNameStatic()
	{
		return "blessing_store";
	}

	public override string getNameIUnitTalent()
	{
		return UnitTalentBlessingStore.getNameStatic();
	}

	public override bool respondsToIUnitTalent(string typeName)
	{
		if(typeName.Equals(UnitTalentBlessingStore.getNameStatic()))
		{
			return true;
		}
		else
		{
			return base.respondsToIUnitTalent(typeName);
		}
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	public override string getDisplayName()
	{
		// Only the display name depends on strength. It is WEAK_MAGIC when the last roll was below
		// the threshold, and STRONG_MAGIC otherwise, including before any roll.
		if(m_blessingStrength == eBlessingStrength.eBlessingWeak)
		{
			return Localisation.GetLocalisedString("WEAK_MAGIC");
		}
		return Localisation.GetLocalisedString("STRONG_MAGIC");
	}

	public int getBlessingsRemaining()
	{
		return m_blessingsRemaining;
	}

	/// <summary>
	/// Stores any value as given; the next setWindPowerRoll overwrites it with max power.
	/// </summary>
	public void setBlessingsRemaining(int blessings)
	{
		m_blessingsRemaining = blessings;
	}

	public eBlessingStrength getBlessingStrength()
	{
		return m_blessingStrength;
	}

	// override the basic use of winds
	public override void setWindPowerRoll(int power)
	{
		// A roll of 0 is treated as 1 before it is stored.
		if(power == 0)
		{
			power = 1;
		}

		this.setWindPower(power);

		// Each roll refills the blessings to max power, discarding whatever was left from the
		// previous roll.
		m_blessingsRemaining = getMaxPower();

		// Compares the stored wind power, not the raw argument, with the threshold. With
		// strongroll 4, rolls 1 to 3 give weak and 4 or more give strong. A roll of 0 counts as 1,
		// so it is weak unless the threshold is 1 or less.
		if(this.getWindPower() < m_strongRollRequired)
		{
			m_blessingStrength = eBlessingStrength.eBlessingWeak;
		}
		else
		{
			m_blessingStrength = eBlessingStrength.eBlessingStrong;
		}
	}
}
