using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// Spell pool that each turn fills m_castList with the spells to cast, putting the resurrection
/// spell first when it can trigger.
/// </summary>
public class UnitTalentNecromancerSpellPool : UnitTalentSpellPool
{
	protected 			int 					m_resurrectionSpellID;		// ID of resurrection spell.

	public 	UnitTalentNecromancerSpellPool( NSMutableDictionary dict ) : base( dict )
	{
		// Setup necessary things here.
		m_resurrectionSpellID = dict.objectForKey( "res_spell").intValue();		
	}
	
	// -------------------------
	// Self Registration
	static 		IUnitTalentRegistrar 	s_registrar = new IUnitTalentRegistrar( getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary );		// Static constructor that self registers


	public static new 		NSDictionary			getEditorExportDictionary()
	{
		NSMutableDictionary dictionary = new NSMutableDictionary();				// Root Dictionary.
		
		// Explicit properties
		dictionary.setObjectforKey( getNameStatic(), "name" );					// Name of this class.

		int paramIndex = 0;
		NSMutableDictionary parameters = new NSMutableDictionary();
		
		{						// Maximum Number of spell casts.
			NSMutableDictionary paramDictionary = new NSMutableDictionary();
			paramDictionary.setObjectforKey( "Max casts", "name" );
			paramDictionary.setObjectforKey( string.Empty, "tooltip" );
			paramDictionary.setObjectforKey( NSNumber.numberWithInt( 0 ), "type" );
			// pindex n maps to SQL column p(n+1), e.g. pindex 1 ("Resurrection Spell id") is p2,
			// which becomes "res_spell"; block order must match the p1..p7 reads below.
			paramDictionary.setObjectforKey( NSNumber.numberWithInt( paramIndex ), "pindex" );			// Param index should be used to ensure send integers in the correct order.
			paramDictionary.setObjectforKey( string.Empty, "sql" );				// needed for conversion of dictionary types.

			parameters.setObjectforKey( paramDictionary, NSNumber.numberWithInt( paramIndex ).stringValue() );
			paramIndex++;
		}

		{						// Resurrection spell id.
			NSMutableDictionary paramDictionary = new NSMutableDictionary();
			paramDictionary.setObjectforKey( "Resurrection Spell id", "name" );
			paramDictionary.setObjectforKey( string.Empty, "tooltip" );
			paramDictionary.setObjectforKey( NSNumber.numberWithInt( 0 ), "type" );
			paramDictionary.setObjectforKey( NSNumber.numberWithInt( paramIndex ), "pindex" );			// Param index should be used to ensure send integers in the correct order.
			paramDictionary.setObjectforKey( string.Empty, "sql" );				// needed for conversion of dictionary types.

			parameters.setObjectforKey( paramDictionary, NSNumber.numberWithInt( paramIndex ).stringValue() );
			paramIndex++;
		}

		{						// First spell id.
			NSMutableDictionary paramDictionary = new NSMutableDictionary();
			paramDictionary.setObjectforKey( "Spell 1 id", "name" );
			paramDictionary.setObjectforKey( string.Empty, "tooltip" );
			paramDictionary.setObjectforKey( NSNumber.numberWithInt( 0 ), "type" );
			paramDictionary.setObjectforKey( NSNumber.numberWithInt( paramIndex ), "pindex" );			// Param index should be used to ensure send integers in the correct order.
			paramDictionary.setObjectforKey( string.Empty, "sql" );				// needed for conversion of dictionary types.

			parameters.setObjectforKey( paramDictionary, NSNumber.numberWithInt( paramIndex ).stringValue() );
			paramIndex++;
		}
		
		{						// Second spell id.
			NSMutableDictionary paramDictionary = new NSMutableDictionary();
			paramDictionary.setObjectforKey( "Spell 2 id", "name" );
			paramDictionary.setObjectforKey( string.Empty, "tooltip" );
			paramDictionary.setObjectforKey( NSNumber.numberWithInt( 0 ), "type" );
			paramDictionary.setObjectforKey( NSNumber.numberWithInt( paramIndex ), "pindex" );			// Param index should be used to ensure send integers in the correct order.
			paramDictionary.setObjectforKey( string.Empty, "sql" );				// needed for conversion of dictionary types.

			parameters.setObjectforKey( paramDictionary, NSNumber.numberWithInt( paramIndex ).stringValue() );
			paramIndex++;
		}
		
		{						// Third spell id.
			NSMutableDictionary paramDictionary = new NSMutableDictionary();
			paramDictionary.setObjectforKey( "Spell 3 id", "name" );
			paramDictionary.setObjectforKey( string.Empty, "tooltip" );
			paramDictionary.setObjectforKey( NSNumber.numberWithInt( 0 ), "type" );
			paramDictionary.setObjectforKey( NSNumber.numberWithInt( paramIndex ), "pindex" );			// Param index should be used to ensure send integers in the correct order.
			paramDictionary.setObjectforKey( string.Empty, "sql" );				// needed for conversion of dictionary types.

			parameters.setObjectforKey( paramDictionary, NSNumber.numberWithInt( paramIndex ).stringValue() );
			paramIndex++;
		}
		
		{						// Fourth spell id
			NSMutableDictionary paramDictionary = new NSMutableDictionary();
			paramDictionary.setObjectforKey( "Spell 4 id", "name" );
			paramDictionary.setObjectforKey( string.Empty, "tooltip" );
			paramDictionary.setObjectforKey( NSNumber.numberWithInt( 0 ), "type" );
			paramDictionary.setObjectforKey( NSNumber.numberWithInt( paramIndex ), "pindex" );			// Param index should be used to ensure send integers in the correct order.
			paramDictionary.setObjectforKey( string.Empty, "sql" );				// needed for conversion of dictionary types.

			parameters.setObjectforKey( paramDictionary, NSNumber.numberWithInt( paramIndex ).stringValue() );
			paramIndex++;
		}

		{						// Dice roll for spell type.
			NSMutableDictionary paramDictionary = new NSMutableDictionary();
			paramDictionary.setObjectforKey( "Selection roll", "name" );
			paramDictionary.setObjectforKey( string.Empty, "tooltip" );
			// Unlike the integer fields, this one is a dice expression string, later evaluated by
			// DiceMaths.
			paramDictionary.setObjectforKey( NSNumber.numberWithInt( (int)eTalentParameterType.eNumericalString ), "type" );
			paramDictionary.setObjectforKey( NSNumber.numberWithInt( paramIndex ), "pindex" );			// Param index should be used to ensure send integers in the correct order.
			paramDictionary.setObjectforKey( string.Empty, "sql" );				// needed for conversion of dictionary types.

			parameters.setObjectforKey( paramDictionary, NSNumber.numberWithInt( paramIndex ).stringValue() );
			paramIndex++;
		}

		dictionary.setObjectforKey( parameters, "required" );		// No limit use limitations are inserted by level up manager.
		return dictionary;
	}
	
	// Convert from an SQL based instance of this to a dictionary structure that can be saved in the game DB
	public static new 		NSMutableDictionary		convertSQLDictionaryToGameDictionary( string typeIdentifier, NSMutableDictionary sql )
	{
		NSMutableDictionary dictionary = new NSMutableDictionary();				// Root Dictionary.
		
		// Explicit properties
		object obj = sql.objectForKey( "id" );					// Name of talent.
		if( obj != null ) dictionary.setObjectforKey( obj, "id" );
		
		object type = sql.objectForKey( typeIdentifier );					// Type name.
		if( type != null ) dictionary.setObjectforKey( type, "type" );
		
		int paramIndex = 1;

		// Reads must stay in the same order as the editor parameter blocks, since each step
		// advances paramIndex.
		NSObject p1 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i", paramIndex ) );			// Param in SQL starts from P1, param index for used in editor starts from 0.
		if( p1 != null ) dictionary.setObjectforKey( p1, "maxcasts" );
		paramIndex++;
		
		NSObject p2 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i", paramIndex ) );
		if( p2 != null ) dictionary.setObjectforKey( p2, "res_spell" );		
		paramIndex++;

		NSObject p3 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i", paramIndex ) );
		if( p3 != null ) dictionary.setObjectforKey( p3, "s1" );		
		paramIndex++;

		NSObject p4 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i", paramIndex ) );
		if( p4 != null ) dictionary.setObjectforKey( p4, "s2" );		
		paramIndex++;

		NSObject p5 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i", paramIndex ) );
		if( p5 != null ) dictionary.setObjectforKey( p5, "s3" );		
		paramIndex++;

		NSObject p6 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i", paramIndex ) );
		if( p6 != null ) dictionary.setObjectforKey( p6, "s4" );		
		paramIndex++;

		NSObject p7 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i", paramIndex ) );
		if( p7 != null ) dictionary.setObjectforKey( p7, "selection" );		
		paramIndex++;

		return dictionary;
	}
	
	public static new IUnitTalent create( NSMutableDictionary dict )
	{
		return( new UnitTalentNecromancerSpellPool( dict ) );
	}

	
	public static new string getNameStatic()
	{
		return( "necromancer_spell_pool" );
	}

	public override string getNameIUnitTalent()
	{
		return getNameStatic();
	}

	public override bool respondsToIUnitTalent( string typeName )
	{
		bool responds = typeName.Equals( getNameStatic() );
		if( responds == false ) responds = base.respondsToIUnitTalent( typeName );
		return responds;
	}
	
	public override void Dispose ()
	{
		base.Dispose ();
	}

	public override void performMechanic()
	{
		//Casts
		m_power = Dungeon.it().rollDice(1,this.m_maxCasts);
		
		// A unit with zero movement loses its rolled casts; this happens before the modifiers, so
		// positive alter_power_roll values still grant casts.
		if(getOwner().getProperty(eCharacterProperty.eMovement) == 0) m_power = 0;
		
		//Adjust max casts per turn with talents 

		UnitTalentList talents = new UnitTalentList();
		
		getOwner().getTalentList("alter_power_roll", talents);
		
		foreach(UnitTalentWithValue tal in talents)
		{
			// Modifiers may be negative; the sum is clamped below, e.g. a roll of 2 with a -3
			// modifier gives 0.
			m_power += (int)tal.getValue();
		}
		
		if(m_power < 0) m_power = 0;
		
		//Selection
		int spellIndex = 0;	
		
		//Always cast res spell if available
		IUnitTalent tal1 = getOwner().getTalentWithID(this.m_resurrectionSpellID);
		// The resurrection spell takes slot 0 and adds one to m_power, so it never uses up a
		// rolled cast and is cast even when m_power was 0.
		if(tal1 != null && tal1.canBeTriggered())
		{
			m_castList[0] = tal1;
			m_power ++;
			spellIndex ++;
		}
		
		// Random picks start after the resurrection slot, if one was filled.
		int i = spellIndex;
		while( i < m_power )
		{
			// The roll is treated as 1-based, so it must land between 1 and the length of
			// m_spellIDs.
			int spegIndex = DiceMaths.it().getResultFromString(m_selectionRoll, DiceRollMode.eDiceRollResult) - 1;	//We'll use eDiceRollResult for this cast.
			
			int spellID = m_spellIDs[spegIndex];
			// An id of 0 marks an empty slot; landing on it spends a cast rather than re-rolling.
			// Every pass either raises i or lowers m_power, so the loop ends.
			if(spellID == 0)
			{
				m_power --;
			}
			else
			{
				tal1 = getOwner().getTalentWithID(spellID);
				// A spell the owner lacks or that cannot trigger also spends a cast, so m_power
				// ends as the number of filled m_castList entries.
				if(tal1 != null && tal1.canBeTriggered())
				{
					m_castList[i] = tal1;
					i ++;
				}
				else
				{
					m_power --;
				}
			}
		}
		
		// Column 3 of the transform matrix is the owner's position; the text shows the final cast
		// count.
		CombatTextManager.it().triggerCombatTextUp( getOwner().getTransform().GetColumn(3), 1.0f, UIColor.blueColor, 1.25f, NSString.stringWithFormat("%i %", m_power, Localisation.GetLocalisedString("LOC_POWER") ) );
	}

}
