/*
 * A ranged attack that can jam: a hit roll of 1 jams the weapon, spends all remaining ranged
 * attacks and can add a temporary talent to the owner. The jam lasts through the rest of that turn
 * and the whole next player turn, because clearing it takes two PlayerTurnEnd states: the first
 * only sets m_canUnjam, the second clears the jam. While jammed, each PlayerTurn start and each
 * applied combat result sets the owner's remaining ranged attacks to zero.
 */
using System;
using UnityEngine;

public class UnitSkillAttackRangedJammable : UnitSkillAttackRanged
{
	/// <summary>
	/// Set by a hit roll of 1 in onAnimationEvent and cleared at a PlayerTurnEnd once m_canUnjam is
	/// true.
	/// </summary>
	bool m_isJammed;
	bool m_canUnjam;                        // on second turn

	/// <summary>
	/// Talent ID added temporarily on jamming; a value of 0 or less adds nothing.
	/// </summary>
	int m_jammedTalentID;

	public UnitSkillAttackRangedJammable(NSMutableDictionary dict) : base(dict)
	{
		m_isJammed = false;
		m_canUnjam = false;
		
		m_jammedTalentID = dict.objectForKey("jammed_talent").intValue();
	}
		
	/// <summary>
	/// Registers this skill's name with its factory, editor export and SQL conversion during static
	/// initialisation.
	/// </summary>
	private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary mainDict = new NSMutableDictionary();
		mainDict.setObjectforKey(getNameStatic(), "name");

		// required
		int index = 0;

		// pindex entries are zero-based and correspond to SQL columns p1 to p7 in
		// convertSQLDictionaryToGameDictionary.
		NSMutableDictionary required = new NSMutableDictionary();
		
		// 0
		NSMutableDictionary d0 = new NSMutableDictionary();
		d0.setObjectforKey("Animation", "name");
		d0.setObjectforKey("eg 'shoot_bow'", "tooltip");
		d0.setObjectforKey(NSNumber.numberWithInt(2), "type");
		d0.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		d0.setObjectforKey(string.Empty, "sql");
		required.setObjectforKey(d0, NSNumber.numberWithInt(index).stringValue());
		++index;	

		// 1
		NSMutableDictionary d1 = new NSMutableDictionary();
		d1.setObjectforKey("Base damage", "name");
		d1.setObjectforKey("dice maths", "tooltip");
		d1.setObjectforKey(NSNumber.numberWithInt(2), "type");
		d1.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		d1.setObjectforKey(string.Empty, "sql");
		required.setObjectforKey(d1, NSNumber.numberWithInt(index).stringValue());
		++index;	

		// 2
		NSMutableDictionary d2 = new NSMutableDictionary();
		d2.setObjectforKey("Target effect", "name");
		d2.setObjectforKey("eg 'target'", "tooltip");
		d2.setObjectforKey(NSNumber.numberWithInt(2), "type");
		d2.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		d2.setObjectforKey(string.Empty, "sql");
		required.setObjectforKey(d2, NSNumber.numberWithInt(index).stringValue());
		++index;	
		
		// 3
		NSMutableDictionary d3 = new NSMutableDictionary();
		d3.setObjectforKey("Selected target effect", "name");
		d3.setObjectforKey("eg 'targetbright'", "tooltip");
		d3.setObjectforKey(NSNumber.numberWithInt(2), "type");
		d3.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		d3.setObjectforKey(string.Empty, "sql");
		required.setObjectforKey(d3, NSNumber.numberWithInt(index).stringValue());
		++index;	
		
		// 4
		NSMutableDictionary d4 = new NSMutableDictionary();
		d4.setObjectforKey("Projectile name", "name");
		d4.setObjectforKey(string.Empty, "tooltip");
		d4.setObjectforKey(NSNumber.numberWithInt(2), "type");
		d4.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		d4.setObjectforKey(string.Empty, "sql");
		required.setObjectforKey(d4, NSNumber.numberWithInt(index).stringValue());
		++index;	

		// 5
		NSMutableDictionary d5 = new NSMutableDictionary();
		d5.setObjectforKey("Jammed Talent ID", "name");
		d5.setObjectforKey(string.Empty, "tooltip");
		d5.setObjectforKey(NSNumber.numberWithInt(0), "type");
		d5.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		d5.setObjectforKey(string.Empty, "sql");
		required.setObjectforKey(d5, NSNumber.numberWithInt(index).stringValue());
		++index;	
		
		// 6
		NSMutableDictionary d6 = new NSMutableDictionary();
		d6.setObjectforKey("Natural 6 damage", "name");
		d6.setObjectforKey("This gets appended to the base damage.  '+1D6' or '*2', not JUST '1D6' etc", "tooltip");
		d6.setObjectforKey(NSNumber.numberWithInt(2), "type");
		d6.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		d6.setObjectforKey(string.Empty, "sql");
		required.setObjectforKey(d6, NSNumber.numberWithInt(index).stringValue());
		++index;	
	
		
		mainDict.setObjectforKey(required, "required");
		
		// optional 
		NSMutableDictionary optional = new NSMutableDictionary();
		mainDict.setObjectforKey(optional, "optional");

		return mainDict;
	}
	
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary dict = new NSMutableDictionary();
		
		// DB namespace
		DictionaryValueItem databaseID = sql.objectForKey("id");
		if(databaseID != null)
			dict.setObjectforKey(databaseID, "id");
		
		// type - the className to load
		DictionaryValueItem typeName = sql.objectForKey(typeIdentifier);
		if(typeName != null)
			dict.setObjectforKey(typeName, "type");
		
		// variables
		int i = 1;
        // Columns p1 to p7 map in order to animation, damage, targeteffect, selectedtargeteffect,
        // projectile, jammed_talent and nat6damage; a missing column leaves its key out.
        NSObject animation = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i));
        if (animation != null)
            dict.setObjectforKey(animation, "animation");
		++i;
		NSObject damage = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i));
        if (damage != null)
            dict.setObjectforKey(damage, "damage");
		++i;
		NSObject target = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i));
        if (target != null)
            dict.setObjectforKey(target, "targeteffect");
		++i;
		NSObject stargeteffect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i));
        if (stargeteffect != null)
            dict.setObjectforKey(stargeteffect, "selectedtargeteffect");
		++i;
		NSObject projectile = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i));
        if (projectile != null)
            dict.setObjectforKey(projectile, "projectile");
		++i;
		NSObject jammedTalentID = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i));
        if (jammedTalentID != null)
            dict.setObjectforKey(jammedTalentID, "jammed_talent");
		++i;
		NSObject nat6 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i));
        if (nat6 != null)
            dict.setObjectforKey(nat6, "nat6damage");
		++i;
		
		
		return dict;
	}
	
	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitSkillAttackRangedJammable(dict);
	}	

	public static string getNameStatic()
	{
		return "attack_ranged_jammable";
	}
	
	public override string getNameIUnitTalent()
	{
		return getNameStatic();
	}
	
	public override bool respondsToIUnitTalent(string typeName)
	{
		if(typeName.Equals(getNameStatic()) == true)
			return true;
		
		return(base.respondsToIUnitTalent(typeName));
	}

		
	public override void Dispose()
	{
		base.Dispose();
	}

	public override void onAnimationEvent(AnimationEvent eventVar)
	{

		// Checked before base.onAnimationEvent, using the combat result held in m_combatResult;
		// only a hit roll of exactly 1 jams.
		if(m_combatResult != null && m_combatResult.m_hitRoll == 1)
		{
			m_isJammed = true;
			// Cleared so that the jam survives the first PlayerTurnEnd that follows.
			m_canUnjam = false;
			CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1, UIColor.whiteColor, 1, Localisation.GetLocalisedString("LOC_JAMMED"));
			if(m_jammedTalentID > 0)
			{
				// Adds the configured talent to the owner through the dungeon helper's temporary
				// path, passing the player-turn state name and 1.
				GlobalMembersDungeonHelper.createAndAddTalentToUnitTemporary(getOwner(), m_jammedTalentID, DungeonStatePlayerTurn.getNameStatic(), 1);
			}
		}
		
		
		base.onAnimationEvent(eventVar);
	}

	public override void applyCombatResult(CombatResult combat)
	{
		// Runs after the base applies the result, so any ranged attack count the base leaves is
		// overwritten with zero while jammed.
		base.applyCombatResult(combat);
		
		// spend ALL
		if(m_isJammed == true)
		{
			getOwner().setRangedAttacksRemaining(0);
		}
	}
	
	public override void onDungeonStateChangedTo(string stateName)
    {
        base.onDungeonStateChangedTo(stateName);

        // At the start of each player turn while jammed, the owner gets no ranged attacks.
        if(stateName == DungeonStatePlayerTurn.getNameStatic() && m_isJammed == true)
		{
			getOwner().setRangedAttacksRemaining(0);
		}
		else if(stateName == DungeonStatePlayerTurnEnd.getNameStatic())
		{
			// Worked example: a jam on turn 1 sets m_canUnjam false; the end of turn 1 keeps the
			// jam and sets it true; the start of turn 2 zeroes attacks; the end of turn 2 shows
			// the unjammed text and clears the jam.
			if(m_isJammed == true)
			{
				if(m_canUnjam == true)
				{
					CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1, UIColor.whiteColor, 1, Localisation.GetLocalisedString("LOC_UNJAMMED"));
					m_isJammed = false;
				}
			
				// Also runs after unjamming, leaving m_canUnjam true until the next jam resets it
				// to false.
				m_canUnjam = true;
			}
		}
    }
}
