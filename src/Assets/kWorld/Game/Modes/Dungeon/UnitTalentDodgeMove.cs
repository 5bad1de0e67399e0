using UnityEngine;
using System;
using ExtensionMethods;
using ELROREL;
    
public class UnitTalentDodgeMove : UnitTalentDodge
{
	private string m_visualEffectName;

	public UnitTalentDodgeMove(NSMutableDictionary dict):base(dict)
	{
		// Filled from column p9 by convertSQLDictionaryToGameDictionary. A null or empty name
		// means performMechanic plays no effect.
		m_visualEffectName = (string)dict.objectForKey("visual_effect");
	}
	
	/// <summary>
	/// Registers "dodge_move" with its factory, editor export and SQL converter when the class's
	/// static fields are initialised.
	/// </summary>
	private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

    public static NSDictionary getEditorExportDictionary()
	{
		// This function should return an NSDictionary describing your custom type along with the properties 
		// that it expects. This dictionary will allow you to define and use your custom types in The WorldForge's
		// asset editor for Dungeon WQA XML exports. You should design it to closely match the structure of your
		// database entries so you can use the same conversion function for both WQA XML import, and editor XML export
		NSMutableDictionary exportDict = new NSMutableDictionary();
		exportDict.setObjectforKey(getNameStatic(), "name");
		int pindex = 0;

		// Required properties (i.e. those that will always be saved as attributes inside the <unit>.dungeonData node)
		NSMutableDictionary required = new NSMutableDictionary();

		NSMutableDictionary param = new NSMutableDictionary();
		param.setObjectforKey("Dodge roll", "name");
		param.setObjectforKey("Roll this on 1D6 to dodge", "tooltip");
		param.setObjectforKey(NSNumber.numberWithInt((int)eTalentParameterTypes.eTalentParameterTypeInteger), "type");
		param.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		param.setObjectforKey("", "sql");
		// Each parameter is stored under its pindex as a string, "0" through "8".
		required.setObjectforKey(param, NSNumber.numberWithInt(pindex).stringValue());
		++pindex;

		param = new NSMutableDictionary();
		param.setObjectforKey("Per turn limit", "name");
		param.setObjectforKey("How many times this can trigger per turn", "tooltip");
		param.setObjectforKey(NSNumber.numberWithInt((int)eTalentParameterTypes.eTalentParameterTypeChoice), "type");
		param.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		param.setObjectforKey("", "sql");
		required.setObjectforKey(param, NSNumber.numberWithInt(pindex).stringValue());
		++pindex;

		param = new NSMutableDictionary();
		param.setObjectforKey("Damage dodged", "name");
		param.setObjectforKey("How much damage is dodged (blank for all)", "tooltip");
		param.setObjectforKey(NSNumber.numberWithInt((int)eTalentParameterTypes.eTalentParameterTypeInteger), "type");
		param.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		param.setObjectforKey("", "sql");
		required.setObjectforKey(param, NSNumber.numberWithInt(pindex).stringValue());
		++pindex;

		param = new NSMutableDictionary();
		param.setObjectforKey("Hit by ranged", "name");
		param.setObjectforKey("", "tooltip");
		param.setObjectforKey(NSNumber.numberWithInt((int)eTalentParameterTypes.eTalentParameterTypeInteger), "type");
		param.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		param.setObjectforKey("", "sql");
		required.setObjectforKey(param, NSNumber.numberWithInt(pindex).stringValue());
		++pindex;

		param = new NSMutableDictionary();
		param.setObjectforKey("Hit by melee", "name");
		param.setObjectforKey("", "tooltip");
		param.setObjectforKey(NSNumber.numberWithInt((int)eTalentParameterTypes.eTalentParameterTypeInteger), "type");
		param.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		param.setObjectforKey("", "sql");
		required.setObjectforKey(param, NSNumber.numberWithInt(pindex).stringValue());
		++pindex;

		param = new NSMutableDictionary();
		param.setObjectforKey("Status type", "name");
		param.setObjectforKey("None, pos, neg, magic", "tooltip");
		param.setObjectforKey(NSNumber.numberWithInt((int)eTalentParameterTypes.eTalentParameterTypeInteger), "type");
		param.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		param.setObjectforKey("", "sql");
		required.setObjectforKey(param, NSNumber.numberWithInt(pindex).stringValue());
		++pindex;

		param = new NSMutableDictionary();
		param.setObjectforKey("Sound Effect", "name");
		param.setObjectforKey("sound effect to play", "tooltip");
		param.setObjectforKey(NSNumber.numberWithInt((int)eTalentParameterTypes.eTalentParameterTypeChoice), "type");
		param.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		param.setObjectforKey("", "sql");
		required.setObjectforKey(param, NSNumber.numberWithInt(pindex).stringValue());
		++pindex;

		param = new NSMutableDictionary();
		param.setObjectforKey("Hit by slayer", "name");
		param.setObjectforKey("", "tooltip");
		param.setObjectforKey(NSNumber.numberWithInt((int)eTalentParameterTypes.eTalentParameterTypeInteger), "type");
		param.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		param.setObjectforKey("", "sql");
		required.setObjectforKey(param, NSNumber.numberWithInt(pindex).stringValue());
		++pindex;

		param = new NSMutableDictionary();
		param.setObjectforKey("Visual Effect", "name");
		param.setObjectforKey("visual effect to play", "tooltip");
		param.setObjectforKey(NSNumber.numberWithInt((int)eTalentParameterTypes.eTalentParameterTypeChoice), "type");
		param.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		param.setObjectforKey("", "sql");
		required.setObjectforKey(param, NSNumber.numberWithInt(pindex).stringValue());
		++pindex;

		exportDict.setObjectforKey(required, "required");
		NSMutableDictionary optional = new NSMutableDictionary();
		exportDict.setObjectforKey(optional, "optional");
		return exportDict;
	}

	/// <summary>
	/// Reads columns p1 to p9 in the same order as the nine parameters in getEditorExportDictionary
	/// (pindex 0 to 8). Reordering one list without the other hands values to the wrong keys. A
	/// missing column leaves its key out of the result.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		// This function should convert the database entry into a structure usable by the customType constructor
		
		NSMutableDictionary dict = new NSMutableDictionary();
		
		// We're assigning the database ID and the type (converted string -> enum in import code) so that we can extract the
		// type of this object straight from the RawDataForSave dict at reconstitution time. This is so we can count
		// how many custom objects of each type we created and re-associate the saved id with the newly recreated ID when
		// loading our game from the db.
		object val;
		val = sql.objectForKey("id");
		if(val != null)
		{
			dict.setObjectforKey(val, "id");
		}
		val = sql.objectForKey(typeIdentifier);
		if(val != null)
		{
			dict.setObjectforKey(val, "type");
		}
		 // loop index
		int i = 1;
		
		// Custom talent properties
		NSObject oval = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i));
		if(oval != null)
		{
			dict.setObjectforKey(oval, "dodgeroll");
		}
		++i;
		oval = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i));
		if(oval != null)
		{
			dict.setObjectforKey(oval, "perturnlimit");
		}
		++i;
		oval = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i));
		if(oval != null)
		{
			dict.setObjectforKey(oval, "damagedodged");
		}
		++i;
		oval = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i));
		if(oval != null)
		{
			dict.setObjectforKey(oval, "hitbyranged");
		}
		++i;
		oval = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i));
		if(oval != null)
		{
			dict.setObjectforKey(oval, "hitbymelee");
		}
		++i;
		oval = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i));
		if(oval != null)
		{
			dict.setObjectforKey(oval, "statustype");
		}
		++i;
		oval = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i));
		if(oval != null)
		{
			dict.setObjectforKey(oval, "sound_effect");
		}
		++i;
		oval = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i));
		if(oval != null)
		{
			dict.setObjectforKey(oval, "hitbyslayer");
		}
		++i;
		oval = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i));
		if(oval != null)
		{
			dict.setObjectforKey(oval, "visual_effect");
		}
		++i;
		return dict;
	}

	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitTalentDodgeMove(dict);
	}

	public static string getNameStatic()
    {
        // unique typename of this behavior and is the name passed into the constructor above.
        return "dodge_move";
    }

    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }

    /// <summary>
    /// Matches its own name and otherwise defers to UnitTalentDodge, so it also answers to the
    /// names its base answers to.
    /// </summary>
    public override bool respondsToIUnitTalent(string typeName)
    {
        if (typeName.Equals(getNameStatic()))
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

	/// <summary>
	/// A moving dodge is only rolled when at least one adjacent tile is empty. Otherwise it fails
	/// without calling the base roll.
	/// </summary>
	public override bool rollForMechanic()
	{
		if(!getOwner().hasAdjacentEmptyTile())
		{
			return false;	
		}
		return base.rollForMechanic();
	}
	
	/// <summary>
	/// Runs the base dodge first and only then plays the effect and moves the owner. Nothing after
	/// the base call happens if the owner died during it.
	/// </summary>
	public override void performMechanic()
	{
		base.performMechanic();
		
		if(!getOwner().isAlive())
		{
			return;
		}
		
		if(!string.IsNullOrEmpty(m_visualEffectName))
		{
			Matrix4x4 mat = Matrix4x4.identity;
			// Column 3 is the translation, so the effect plays where the owner stands before it
			// moves.
			mat.SetColumn(3, getOwner().getPosition());
			EffectManager.it().triggerTemporaryEffect(m_visualEffectName, mat);
		}
		// The tile can still be null here. In that case the base mechanic has already run but the
		// unit stays where it is.
		DungeonTile t = getOwner().getRandomAdjacentEmptyTile();
		// The cast throws if the stand is not a StandST. A null stand skips the move.
		StandST stand = (StandST)getOwner().getStand();
		if(stand != null && t != null)
		{
			// The stand is taken off its current tile before it is placed on the new one.
			stand.removeFromBoard();
			stand.placeOnBoard(t);
		}
		// Facing is set after the move, so the owner turns toward the attacker from its new tile.
		if(getAttacker() != null)
		{
			getOwner().setTargetFacing(GlobalMembersDungeonHelper.getFacing(getOwner(), getAttacker()));
		}
	}
}
