/*
 * Defines a multi-target blessing that replays a full round of dungeon-state callbacks on each
 * target when cast. The round runs from leaving the player turn, through player turn end, enemy
 * turn and power phase, and back into the player turn. The registrar ties the talent name to three
 * static hooks. create builds an instance from a game dictionary, getEditorExportDictionary
 * describes thirteen editor parameters, and convertSQLDictionaryToGameDictionary maps the database
 * columns p1 to p13 onto game keys. Editor parameter pindex n is read back from column p(n+1), so
 * the export order and the conversion order must change together.
 */
using System;
using ExtensionMethods;

public class UnitBlessingTimeFreeze : IUnitBlessing
{
	/// <summary>
	/// Flagged as a multi-blessing; the behaviour of this talent lives in the performMultiBlessing
	/// override, which acts on a whole UnitList rather than a single unit.
	/// </summary>
	public UnitBlessingTimeFreeze(NSMutableDictionary dictionary) : base(dictionary)
	{
		setIsMultiBlessing(true);
	}

	// Statics
	private static IUnitTalentRegistrar s_registrar =
	    new IUnitTalentRegistrar(UnitBlessingTimeFreeze.getNameStatic(),
	                             new IUnitTalentCreationFunction(UnitBlessingTimeFreeze.create),
	                             new EditorExportFunction(UnitBlessingTimeFreeze.getEditorExportDictionary),
	                             new EditorImportFunction(convertSQLDictionaryToGameDictionary));

	/// <summary>
	/// Returns a dictionary with the talent name under "name" and, under "required", one descriptor
	/// per parameter keyed by its index as a string, "0" to "12". Each descriptor carries a display
	/// name, tooltip, type code, pindex and an empty sql field. The name-like fields use type 2 and
	/// the eight percentage fields use type 0.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary dict = new NSMutableDictionary();
		dict.setObjectforKey(UnitBlessingTimeFreeze.getNameStatic(), "name");
		
		// baseIndex supplies both the pindex and the dictionary key of each descriptor and is
		// incremented after each one. Inserting a parameter therefore shifts every later index,
		// and the change must be mirrored in convertSQLDictionaryToGameDictionary.
		int baseIndex = 0;
		
		//required
		NSMutableDictionary requiredDict = new NSMutableDictionary();

		// param 0 animation
		NSMutableDictionary param1 = new NSMutableDictionary();
		param1.setObjectforKey("Animation", "name");
		param1.setObjectforKey("", "tooltip");
		param1.setObjectforKey(NSNumber.numberWithInt(2), "type");
		param1.setObjectforKey(NSNumber.numberWithInt(baseIndex), "pindex");
		param1.setObjectforKey("", "sql");
		requiredDict.setObjectforKey(param1, NSNumber.numberWithInt(baseIndex).stringValue());
		++baseIndex;
		
		// param 1 target effect
		NSMutableDictionary paramTargetEffect = new NSMutableDictionary();
		paramTargetEffect.setObjectforKey("Target effect", "name");
		paramTargetEffect.setObjectforKey("eg 'target'", "tooltip");
		paramTargetEffect.setObjectforKey(NSNumber.numberWithInt(2), "type");
		paramTargetEffect.setObjectforKey(NSNumber.numberWithInt(baseIndex), "pindex");
		paramTargetEffect.setObjectforKey("", "sql");
		requiredDict.setObjectforKey(paramTargetEffect, NSNumber.numberWithInt(baseIndex).stringValue());
		++baseIndex;
			
		// param 2 selected target effect
		NSMutableDictionary paramSelectedTargetEffect = new NSMutableDictionary();
		paramSelectedTargetEffect.setObjectforKey("Selected target effect", "name");
		paramSelectedTargetEffect.setObjectforKey("eg 'targetbright'", "tooltip");
		paramSelectedTargetEffect.setObjectforKey(NSNumber.numberWithInt(2), "type");
		paramSelectedTargetEffect.setObjectforKey(NSNumber.numberWithInt(baseIndex), "pindex");
		paramSelectedTargetEffect.setObjectforKey("", "sql");
		requiredDict.setObjectforKey(paramSelectedTargetEffect, NSNumber.numberWithInt(baseIndex).stringValue());
		++baseIndex;

		// param 3 weak 1%
		NSMutableDictionary param4 = new NSMutableDictionary();
		// The four weak and four strong percentages occupy pindex 3 to 6 and 7 to 10, and are read
		// back from columns p4 to p7 and p8 to p11.
		param4.setObjectforKey("Weak 1 %", "name");
		param4.setObjectforKey("", "tooltip");
		param4.setObjectforKey(NSNumber.numberWithInt(0), "type");
		param4.setObjectforKey(NSNumber.numberWithInt(baseIndex), "pindex");
		param4.setObjectforKey("", "sql");
		requiredDict.setObjectforKey(param4, NSNumber.numberWithInt(baseIndex).stringValue());
		++baseIndex;
		
		// param 4 weak 2%
		NSMutableDictionary param5 = new NSMutableDictionary();
		param5.setObjectforKey("Weak 2 %", "name");
		param5.setObjectforKey("", "tooltip");
		param5.setObjectforKey(NSNumber.numberWithInt(0), "type");
		param5.setObjectforKey(NSNumber.numberWithInt(baseIndex), "pindex");
		param5.setObjectforKey("", "sql");
		requiredDict.setObjectforKey(param5, NSNumber.numberWithInt(baseIndex).stringValue());
		++baseIndex;
		
		// param 5 weak 3%
		NSMutableDictionary param6 = new NSMutableDictionary();
		param6.setObjectforKey("Weak 3 %", "name");
		param6.setObjectforKey("", "tooltip");
		param6.setObjectforKey(NSNumber.numberWithInt(0), "type");
		param6.setObjectforKey(NSNumber.numberWithInt(baseIndex), "pindex");
		param6.setObjectforKey("", "sql");
		requiredDict.setObjectforKey(param6, NSNumber.numberWithInt(baseIndex).stringValue());
		++baseIndex;
		
		// param 6 weak 4%
		NSMutableDictionary param7 = new NSMutableDictionary();
		param7.setObjectforKey("Weak 4 %", "name");
		param7.setObjectforKey("", "tooltip");
		param7.setObjectforKey(NSNumber.numberWithInt(0), "type");
		param7.setObjectforKey(NSNumber.numberWithInt(baseIndex), "pindex");
		param7.setObjectforKey("", "sql");
		requiredDict.setObjectforKey(param7, NSNumber.numberWithInt(baseIndex).stringValue());
		++baseIndex;

		
		// param 7 strong 1%
		NSMutableDictionary param8 = new NSMutableDictionary();
		param8.setObjectforKey("Strong 1 %", "name");
		param8.setObjectforKey("", "tooltip");
		param8.setObjectforKey(NSNumber.numberWithInt(0), "type");
		param8.setObjectforKey(NSNumber.numberWithInt(baseIndex), "pindex");
		param8.setObjectforKey("", "sql");
		requiredDict.setObjectforKey(param8, NSNumber.numberWithInt(baseIndex).stringValue());
		++baseIndex;
		
		// param 8 strong 2%
		NSMutableDictionary param9 = new NSMutableDictionary();
		param9.setObjectforKey("Strong 2 %", "name");
		param9.setObjectforKey("", "tooltip");
		param9.setObjectforKey(NSNumber.numberWithInt(0), "type");
		param9.setObjectforKey(NSNumber.numberWithInt(baseIndex), "pindex");
		param9.setObjectforKey("", "sql");
		requiredDict.setObjectforKey(param9, NSNumber.numberWithInt(baseIndex).stringValue());
		++baseIndex;
		
		// param 9 strong 3%
		NSMutableDictionary param10 = new NSMutableDictionary();
		param10.setObjectforKey("Strong 3 %", "name");
		param10.setObjectforKey("", "tooltip");
		param10.setObjectforKey(NSNumber.numberWithInt(0), "type");
		param10.setObjectforKey(NSNumber.numberWithInt(baseIndex), "pindex");
		param10.setObjectforKey("", "sql");
		requiredDict.setObjectforKey(param10, NSNumber.numberWithInt(baseIndex).stringValue());
		++baseIndex;
		
		// param 10 strong 4%
		NSMutableDictionary param11 = new NSMutableDictionary();
		param11.setObjectforKey("Strong 4 %", "name");
		param11.setObjectforKey("", "tooltip");
		param11.setObjectforKey(NSNumber.numberWithInt(0), "type");
		param11.setObjectforKey(NSNumber.numberWithInt(baseIndex), "pindex");
		param11.setObjectforKey("", "sql");
		requiredDict.setObjectforKey(param11, NSNumber.numberWithInt(baseIndex).stringValue());
		++baseIndex;

		//apply effect
		NSMutableDictionary paramEffect = new NSMutableDictionary();
		// The applied effect and sound come last at pindex 11 and 12, so they are read from
		// columns p12 and p13.
		paramEffect.setObjectforKey("Applied talent effect", "name");
		paramEffect.setObjectforKey("", "tooltip");
		paramEffect.setObjectforKey(NSNumber.numberWithInt(2), "type");
		paramEffect.setObjectforKey(NSNumber.numberWithInt(baseIndex), "pindex");
		paramEffect.setObjectforKey("", "sql");
		requiredDict.setObjectforKey(paramEffect, NSNumber.numberWithInt(baseIndex).stringValue());
		++baseIndex;

		// sound
		NSMutableDictionary paramSound = new NSMutableDictionary();
		paramSound.setObjectforKey("Applied talent sound", "name");
		paramSound.setObjectforKey("", "tooltip");
		paramSound.setObjectforKey(NSNumber.numberWithInt(2), "type");
		paramSound.setObjectforKey(NSNumber.numberWithInt(baseIndex), "pindex");
		paramSound.setObjectforKey("", "sql");
		requiredDict.setObjectforKey(paramSound, NSNumber.numberWithInt(baseIndex).stringValue());
		++baseIndex;

		
		
		// Unlike UnitTalentBlessingStore, no "optional" entry is added; only "name" and "required"
		// are set.
		dict.setObjectforKey(requiredDict, "required");
		return dict;
	}
	
	/// <summary>
	/// Builds the game dictionary from a database row. id and type are copied when present, with
	/// type read from the column named by typeIdentifier. Parameter columns are read in order
	/// starting at p1. Each is stored only if it is present and is an NSObject, so a missing column
	/// leaves its game key absent rather than defaulted.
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

		// index starts at 1 because editor pindex 0 is stored in column p1; e.g. the Weak 1 %
		// field (pindex 3) is read from p4.
		int index = 1;
		NSObject objAnimation = sql.objectForKey(NSString.stringWithFormat("p%i", index)) as NSObject;
		if(objAnimation != null)
		{
			dict.setObjectforKey(objAnimation, "animation");
		}
		++index;

		NSObject objTargetEffect = sql.objectForKey(NSString.stringWithFormat("p%i", index)) as NSObject;
		if(objTargetEffect != null)
		{
			dict.setObjectforKey(objTargetEffect, "targeteffect");
		}
		++index;

		NSObject objSelectedTargetEffect = sql.objectForKey(NSString.stringWithFormat("p%i", index)) as NSObject;
		if(objSelectedTargetEffect != null)
		{
			dict.setObjectforKey(objSelectedTargetEffect, "selectedtargeteffect");
		}
		++index;

		
		NSObject objWeak1 = sql.objectForKey(NSString.stringWithFormat("p%i", index)) as NSObject;
		if(objWeak1 != null)
		{
			// The weak and strong game keys are zero-based: the fields labelled 1 to 4 become
			// weak0 to weak3 and strong0 to strong3.
			dict.setObjectforKey(objWeak1, "weak0");
		}
		++index;
		
		NSObject objWeak2 = sql.objectForKey(NSString.stringWithFormat("p%i", index)) as NSObject;
		if(objWeak2  != null)
		{
			dict.setObjectforKey(objWeak2, "weak1");
		}
		++index;
		
		NSObject objWeak3 = sql.objectForKey(NSString.stringWithFormat("p%i", index)) as NSObject;
		if(objWeak3  != null)
		{
			dict.setObjectforKey(objWeak3, "weak2");
		}
		++index;
		
		NSObject objWeak4 = sql.objectForKey(NSString.stringWithFormat("p%i", index)) as NSObject;
		if(objWeak4  != null)
		{
			dict.setObjectforKey(objWeak4, "weak3");
		}
		++index;

		
		NSObject objStrong1 = sql.objectForKey(NSString.stringWithFormat("p%i", index)) as NSObject;
		if(objStrong1  != null)
		{
			dict.setObjectforKey(objStrong1, "strong0");
		}
		++index;
		
		NSObject objStrong2 = sql.objectForKey(NSString.stringWithFormat("p%i", index)) as NSObject;
		if(objStrong2 != null)
		{
			dict.setObjectforKey(objStrong2, "strong1");
		}
		++index;
		
		NSObject objStrong3 = sql.objectForKey(NSString.stringWithFormat("p%i", index)) as NSObject;
		if(objStrong3  != null)
		{
			dict.setObjectforKey(objStrong3, "strong2");
		}
		++index;
		
		NSObject objStrong4 = sql.objectForKey(NSString.stringWithFormat("p%i", index)) as NSObject;
		if(objStrong4 != null)
		{
			dict.setObjectforKey(objStrong4, "strong3");
		}
		++index;

		NSObject objEffect = sql.objectForKey(NSString.stringWithFormat("p%i", index)) as NSObject;
		if(objEffect != null)
		{
			dict.setObjectforKey(objEffect, "appliedeffect");
		}
		++index;

		NSObject objSound = sql.objectForKey(NSString.stringWithFormat("p%i", index)) as NSObject;
		if(objSound != null)
		{
			dict.setObjectforKey(objSound, "appliedsound");
		}
		++index;
		
		// return
		return dict;
	}

	
	// Static Functions
	public static IUnitTalent create(NSMutableDictionary dict)
	{
		// Creation hook handed to the registrar; it only forwards the game dictionary to the
		// constructor.
		return new UnitBlessingTimeFreeze(dict);
	}
	
	public static string getNameStatic()
	{
		return "blessing_time_freeze";
	}
	
	public override string getNameIUnitTalent()
	{
		return UnitBlessingTimeFreeze.getNameStatic();
	}

	/// <summary>
	/// Matches this talent's own name with an exact, case-sensitive string Equals, and otherwise
	/// leaves the answer to the base class.
	/// </summary>
	public override bool respondsToIUnitTalent(string typeName)
	{
		if(typeName.Equals(UnitBlessingTimeFreeze.getNameStatic()))
		{
			return true;
		}
		else
		{
			return base.IUnitTalentRespondsToIUnitTalent(typeName);
		}
	}

	public override void Dispose()
	{
		base.Dispose();
	}
	
	// IUnitBlessing
	protected override void performMultiBlessing(UnitList targets)
	{
		// The base behaviour runs first, then every target receives the replayed state callbacks.
		base.performMultiBlessing (targets);
		
		//Unfreeze turn effect
		foreach(Unit target in targets)
		{
			// Each transition is replayed as a From call on the state being left, followed by a To
			// call on the state entered. The order is player turn, player turn end, enemy turn,
			// power phase, then player turn again, so the targets see one full round of state
			// changes.
			target.onDungeonStateChangedFrom(DungeonStatePlayerTurn.getNameStatic());
		}

		//player turn -> player turn end
		foreach(Unit target in targets)
		{
			target.onDungeonStateChangedTo(DungeonStatePlayerTurnEnd.getNameStatic());
		}

		// Each notification goes to all targets before the next one starts, so no target sees a
		// later state while another is still on an earlier one. Merging the loops into one pass
		// per target would change that ordering.
		foreach(Unit target in targets)
		{
			target.onDungeonStateChangedFrom(DungeonStatePlayerTurnEnd.getNameStatic());
		}

		//player turn end -> enemy turn
		foreach(Unit target in targets)
		{
			target.onDungeonStateChangedTo(DungeonStateEnemyTurn.getNameStatic());
		}

		foreach(Unit target in targets)
		{
			target.onDungeonStateChangedFrom(DungeonStateEnemyTurn.getNameStatic());
		}
		//enemy turn -> power phase
		foreach(Unit target in targets)
		{
			target.onDungeonStateChangedTo(DungeonStatePowerPhase.getNameStatic());
		}

		foreach(Unit target in targets)
		{
			target.onDungeonStateChangedFrom(DungeonStatePowerPhase.getNameStatic());
		}
		//power phase -> player turn
		foreach(Unit target in targets)
		{
			// The cycle ends with the To call for the player turn, matching the From call at the
			// start, so targets finish in the state the cast began in.
			target.onDungeonStateChangedTo(DungeonStatePlayerTurn.getNameStatic());
		}
	}
}
