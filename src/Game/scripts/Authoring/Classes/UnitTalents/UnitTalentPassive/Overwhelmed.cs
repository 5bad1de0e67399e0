using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Negative status-effect talent with no editor parameters; beyond showing as a status on its owner
/// it has no mechanic of its own.
/// </summary>
public class UnitTalentOverwhelmed : IUnitTalent
{

	public UnitTalentOverwhelmed( NSMutableDictionary dict ) : base( dict )
	{
		// Setup necessary things here.
		setStatusEffectType( eStatusEffectType.eStatusEffectNegative );
	}
	
	// -------------------------
	// Self Registration
	static 		IUnitTalentRegistrar 	s_registrar = new IUnitTalentRegistrar( getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary );		// Static constructor that self registers

	// Produce a dictionary describing the paramters this class needs to setup.	
	public static new 		NSDictionary			getEditorExportDictionary()
	{
		NSMutableDictionary dictionary = new NSMutableDictionary();				// Root Dictionary.
		
		// Explicit properties
		dictionary.setObjectforKey( getNameStatic(), "name" );					// Name of this class.

		int paramIndex = 0;
		NSMutableDictionary parameters = new NSMutableDictionary();

		// The parameter dictionary stays empty, so the editor offers no fields for this talent.
		dictionary.setObjectforKey( parameters, "required" );		// No limit use limitations are inserted by level up manager.
		return dictionary;
	}
	
	// Convert from an SQL based instance of this to a dictionary structure that can be saved in the game DB
	public static new 		NSMutableDictionary		convertSQLDictionaryToGameDictionary( string typeIdentifier, NSMutableDictionary sql )
	{
		NSMutableDictionary dictionary = new NSMutableDictionary();				// Root Dictionary.
		
		// Explicit properties
		object obj = sql.objectForKey( "id" );					// Name of talent.
		// Absent SQL fields are left out rather than stored as null.
		if( obj != null ) dictionary.setObjectforKey( obj, "id" );
		
		// typeIdentifier names the SQL column that holds the talent type; its value is saved under
		// "type".
		object type = sql.objectForKey( typeIdentifier );					// Type name.
		if( type != null ) dictionary.setObjectforKey( type, "type" );
		
		int paramIndex = 1;

		return dictionary;
	}
	


	public static new IUnitTalent create( NSMutableDictionary dict )
	{
		return( new UnitTalentOverwhelmed( dict ) );
	}
	
	// ---------------
	
	
	public static new string getNameStatic()
	{
		// Registration key and the name respondsToIUnitTalent matches, so both follow any change
		// here.
		return( "overwhelmed" );
	}
	
	public override string getNameIUnitTalent()
	{
		return getNameStatic();
	}
	
	public override bool respondsToIUnitTalent( string typeName )
	{
		bool responds = typeName.Equals( getNameStatic() );
		// Falls back to the base check so queries for more general talent types still match.
		if( responds == false ) responds = IUnitTalentRespondsToIUnitTalent( typeName );
		return responds;
	}
	
	public override void Dispose ()
	{
		base.Dispose ();
	}
	
	public override void addToUnit (Unit owner)
	{
		// The base call runs first so the talent is attached before it is listed as a status
		// effect; talents with an empty display name are never listed.
		base.addToUnit (owner);
		if( getDisplayName().Length > 0 ) owner.addStatusEffect( this );
	}
	public override void removeFromUnit ()
	{
		// Uses the same display-name test as addToUnit so removal mirrors addition, and runs
		// before the base call while getOwner() is still in use.
		if( getDisplayName().Length > 0 ) getOwner().removeStatusEffect( this );
		
		base.removeFromUnit ();
	}
	
	// Iconic effect only
}
