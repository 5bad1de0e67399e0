/*
 * Unlocks a journal page and then chains a configured next event. The importer turns columns p1
 * and p2 into content_id and next_event, and the constructor reads both as integers. onEventBegin
 * unlocks the page, adds the next event to the chain and requests its finish.
 */
using UnityEngine;

public class EventUnlockJournalEntry : IEvent
{
	/// <summary>
	/// Journal page ID from content_id. The constructor reads it without a null check, so the game
	/// dictionary must contain it.
	/// </summary>
	private int m_journalContentID;
	/// <summary>
	/// Event ID chained after the unlock. It is 0 when the SQL column was missing or empty, because
	/// the importer substitutes a float 0 that reads back as integer 0.
	/// </summary>
	private int m_nextEvent;

	public EventUnlockJournalEntry( NSMutableDictionary dictionary ) : base( dictionary )
	{
		m_journalContentID = dictionary.objectForKey( "content_id" ).intValue();
		m_nextEvent = dictionary.objectForKey( "next_event" ).intValue();
	}

	private static IEventRegistrar s_registrar = new IEventRegistrar( getNameStatic(), 
	                                                                 new IEventCreationFunction( create ), 
	                                                                 new EditorExportFunction( getEditorExportDictionary ), 
	                                                                 new EditorImportFunction( convertSQLDictionaryToGameDictionary ) );
	
	/// <summary>
	/// Content ID is a required number field at pindex 0 (key "0"). Next event is an optional
	/// number field at pindex 1 (key "1"). They match columns p1 and p2 in the importer.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary dictionary = new NSMutableDictionary();
		dictionary.setObjectforKey( getNameStatic(), "name" );
		int pindex = 0;
		NSMutableDictionary require_dictionary = new NSMutableDictionary();
		
		NSMutableDictionary journal_entry = new NSMutableDictionary();
		journal_entry.setObjectforKey( "Journal Content ID", "name" );
		journal_entry.setObjectforKey( "journal content to unlock", "tooltip" );
		journal_entry.setObjectforKey( NSNumber.numberWithInt( (int)eEditorViewType.ePropertyView_NumberEntry ), "type" );
		journal_entry.setObjectforKey( NSNumber.numberWithInt( pindex ), "pindex" );
		journal_entry.setObjectforKey( string.Empty, "sql" );
		require_dictionary.setObjectforKey( journal_entry, NSNumber.numberWithInt( pindex ).stringValue() );
		++pindex;
		
		dictionary.setObjectforKey( require_dictionary, "required" );
		
		NSMutableDictionary optional_dictionary = new NSMutableDictionary();
		
		NSMutableDictionary next_event = new NSMutableDictionary();
		next_event.setObjectforKey( "Next Event", "name" );
		next_event.setObjectforKey( "next event to trigger", "tooltip" );
		next_event.setObjectforKey( NSNumber.numberWithInt( (int)eEditorViewType.ePropertyView_NumberEntry ), "type" );
		next_event.setObjectforKey( NSNumber.numberWithInt( pindex ), "pindex" );
		next_event.setObjectforKey( string.Empty, "sql" );
		optional_dictionary.setObjectforKey( next_event, NSNumber.numberWithInt( pindex ).stringValue() );
		++pindex;
		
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
		int pindex = 1;
		NSObject content_id = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i", pindex ) );
		if ( content_id != null )
		{
			game.setObjectforKey( content_id, "content_id" );
		}
		++pindex;

		NSObject next_event = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i", pindex ) );
		// A missing column or an empty string both become 0, so next_event is always written and
		// the constructor's read finds a value. content_id, by contrast, is written only when
		// present.
		if ( ( next_event == null ) || ( typeof(string).IsInstanceOfType( next_event.GetObject() ) && ( next_event.GetObject().Equals( string.Empty) ) ) )
		{
			next_event = NSNumber.numberWithFloat( 0.0f );
		}

		game.setObjectforKey( next_event, "next_event" );
		++pindex;
		return game;
	}
	
	public static IEvent create( NSMutableDictionary dictionary )
	{
		return new EventUnlockJournalEntry( dictionary );
	}
	
	public static string getNameStatic() 
	{
		return "gen_unlock_journal";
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
		// The page is unlocked before the next event is chained, and finish is requested last.
		Journal.it().unlockWithPageID( m_journalContentID, true, true, false );
		addEventToChain( m_nextEvent );
		requestFinishEvent();
	}
}
