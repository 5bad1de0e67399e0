using UnityEngine;
using ExtensionMethods;
using ELROREL;

public class UnitTalentFrenzy : IUnitTalent
{
	private int m_frenziedEffectID; 
    public UnitTalentFrenzy(NSMutableDictionary dict):base(dict)
    {
        // The ID of the talent to add later. It is read from "frenzy_talent_id", which
        // convertSQLDictionaryToGameDictionary fills from column p1.
        m_frenziedEffectID = dict.objectForKey("frenzy_talent_id").intValue();
    }
    
    /// <summary>
    /// Registered under "frenzy" with both the editor export and the SQL converter.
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
		param.setObjectforKey("Frenzy Talent ID", "name");
		param.setObjectforKey("", "tooltip");
		param.setObjectforKey(NSNumber.numberWithInt((int)eTalentParameterTypes.eTalentParameterTypeInteger), "type");
		param.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		param.setObjectforKey("", "sql");
		required.setObjectforKey(param, NSNumber.numberWithInt(pindex).stringValue());
		++pindex;

		exportDict.setObjectforKey(required, "required");
		NSMutableDictionary optional = new NSMutableDictionary();
		exportDict.setObjectforKey(optional, "optional");
		return exportDict;
	}

	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		// This function should convert the database entry into a structure usable by the customType constructor
		
		NSMutableDictionary dict = new NSMutableDictionary();
		
		object val;
		// We're assigning the database ID and the type (converted string -> enum in import code) so that we can extract the
		// type of this object straight from the RawDataForSave dict at reconstitution time. This is so we can count
		// how many custom objects of each type we created and re-associate the saved id with the newly recreated ID when
		// loading our game from the db.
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
			dict.setObjectforKey(oval, "frenzy_talent_id");
		}
		++i;
		return dict;
	}

    public static IUnitTalent create(NSMutableDictionary dict)
	{
		IUnitTalent talent = new UnitTalentFrenzy(dict);
		return talent;
	}

	public static string getNameStatic()
    {
        // unique typename of this behavior and is the name passed into the constructor above.
        return "frenzy";
    }

    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }

    public override bool respondsToIUnitTalent(string typeName)
    {
        if (typeName.Equals(getNameStatic()))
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
	/// On each switch to the enemy turn, the owner gains the frenzy talent if any dead unit of its
	/// own race is in an AI group.
	/// </summary>
	public override void onDungeonStateChangedTo(string stateName)
    {
		base.onDungeonStateChangedTo(stateName);

		if(stateName != DungeonStateEnemyTurn.getNameStatic())
		{
			return;
		}

		// An owner that already has the talent is skipped, so the talent is not added again every
		// enemy turn.
		if(getOwner().getTalentWithID(m_frenziedEffectID) != null)
		{
			return;
		}

		int groupCount = Dungeon.it().getUnitGroupCount();
		for(int i = 0; i < groupCount; ++i)
		{
			UnitGroup g = Dungeon.it().getUnitGroup(i);
			// Empty groups are skipped because the group's side is judged from unit 0 alone.
			if(g.getUnitCount() < 1)
			{
				continue;
			}

			Unit u = g.getUnit(0);
			bool isAI = (u.getPlayerType() == ePlayerType.ePlayerAI);
			if(!isAI)
			{
				continue;
			}
			
			for(int j = 0; j < g.getUnitCount(); ++j)
			{
				Unit curUnit = g.getUnit(j);
				if(curUnit.isAlive())
				{
					continue;
				}
				if(curUnit.getRace() == getOwner().getRace())
				{
					// Returns after the first match, so only one talent is added however many
					// same-race units have died.
					GlobalMembersDungeonHelper.createAndAddTalentToUnit(this.getOwner(), m_frenziedEffectID);
					CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1f, UIColor.whiteColor, 1.0f, Localisation.GetLocalisedString("TALENT_FRENZY_NAME"));
					return;
				}
			}
		}
	}

    
}
