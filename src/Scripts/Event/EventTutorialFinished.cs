/*
 * Resets the party when the tutorial ends. With the journal in silent mode, onEventBegin clears
 * the stash, kills all warriors, creates a new warrior set and fills dungeon party slots 0 to 3
 * with four warrior types. Silent mode is turned off again before the next event is chained, and
 * then the event requests its own finish. It has no editor parameters, and its importer copies
 * only id and type.
 */
using UnityEngine;

public class EventTutorialFinished : IEvent
{
	public EventTutorialFinished( NSMutableDictionary dictionary ) : base( dictionary )
	{
	}
	
	private static IEventRegistrar s_registrar = new IEventRegistrar( getNameStatic(), 
	                                                                 new IEventCreationFunction( create ), 
	                                                                 new EditorExportFunction( getEditorExportDictionary ), 
	                                                                 new EditorImportFunction( convertSQLDictionaryToGameDictionary ) );
	
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary dictionary = new NSMutableDictionary();
		dictionary.setObjectforKey( getNameStatic(), "name" );
		NSMutableDictionary require_dictionary = new NSMutableDictionary();
		dictionary.setObjectforKey( require_dictionary, "required" );

		NSMutableDictionary optional_dictionary = new NSMutableDictionary();
		dictionary.setObjectforKey( optional_dictionary, "optional" );
		return dictionary;
	}
	
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary( string typeIdentifier, NSMutableDictionary sql )
	{
		NSMutableDictionary game = new NSMutableDictionary();
		
		object id_std = sql.objectForKey( "id" );
		if ( id_std != null )
		{
			game.setObjectforKey( id_std, "id" );
		}
		object type_std = sql.objectForKey( typeIdentifier );
		if ( type_std != null )
		{
			game.setObjectforKey( type_std, "type" );
		}
		return game;
	}
	
	public static IEvent create( NSMutableDictionary dictionary )
	{
		return new EventTutorialFinished( dictionary );
	}
	
	public static string getNameStatic() 
	{
		return "tut_finish_tutorial";
	}
	
	public override string getNameIEvent() 
	{
		return getNameStatic();
	}
	
	public override bool respondsToIEvent( string typeName )
	{
		if ( typeName.Equals( getNameStatic() ) == true ) return true;
		return base.respondsToIEvent( typeName );
	}
	
	public override void Dispose()
	{
		base.Dispose();
	}

	public override void onEventBegin()
	{
		// Silent mode covers the whole reset and is cleared before chaining, so the next event
		// starts with it off.
		Journal.it().setSilentMode( true );

		InventoryFixedSize stash = Adventure.it().getParty().getStash();
		stash.clearAllSlots();

		Party party = Adventure.it().getParty();
		// Warriors are killed before the new set is created, and slots are assigned only after the
		// new set exists.
		party.killAllWarriors();
		party.createNewWarriorSet();
		party.setCurrentDungeonParty( 0, WQWarriorType.eWQWarriorFirst );
		party.setCurrentDungeonParty( 1, WQWarriorType.eWQWarriorElfWaywatcher );
		party.setCurrentDungeonParty( 2, WQWarriorType.eWQWarriorDwarfIronbreaker );
		party.setCurrentDungeonParty( 3, WQWarriorType.eWQWarriorGreyWizard );

		Journal.it().setSilentMode( false );
		// The follow-up is a fixed event ID, not a value read from the dictionary.
		addEventToChain( 279 );

		requestFinishEvent();
	}
	
	public override bool doesEventPauseGame()
	{
		return false;
	}
}
