/*
 * Shows a scripted event as a large text panel with a header, a scrollable body and one button,
 * and chains a follow-up event when the view reports an event. A static registrar ties the event
 * name to a factory, an editor export schema and an SQL-row importer. The importer maps columns p1
 * to p4 to the keys that setupView later reads. create builds the event and immediately calls
 * setupView, which localises and alias-expands the texts into the view and records the body length
 * and the follow-up event. Between onEventBegin and onViewEvent, gameUpdate adds up elapsed time;
 * onViewEvent buckets that time and the body length, then chains the follow-up and finishes.
 */
using UnityEngine;
using ExtensionMethods;

public class EventTextLarge : IEventWithView
{
	/// <summary>
	/// Seconds since onEventBegin, summed from gameUpdate time steps and bucketed by
	/// timeTakenGrouping.
	/// </summary>
	private float m_timeTaken;

	/// <summary>
	/// Optional inline event to chain, taken from button_event_dictionary. When it is non-null,
	/// onViewEvent uses it instead of m_eventID. It stays null until setupView runs.
	/// </summary>
	private NSMutableDictionary m_eventDictionary;
	private int m_eventID;

	/// <summary>
	/// Character count of the localised body before alias replacement, used only for bucketing.
	/// </summary>
	private int m_bodyLength;

	public EventTextLarge( NSMutableDictionary dict ) : base( dict )
	{
		m_eventDictionary = null;
	}
	
	/// <summary>
	/// Static initialiser that hands this event's name, factory, editor export and SQL import
	/// functions to IEventRegistrar.
	/// </summary>
	private static IEventRegistrar s_registrar = new IEventRegistrar( getNameStatic(), 
	                                                                 new IEventCreationFunction( create ), 
	                                                                 new EditorExportFunction( getEditorExportDictionary ), 
	                                                                 new EditorImportFunction( convertSQLDictionaryToGameDictionary ) );
	
	/// <summary>
	/// Builds the editor schema: four required fields keyed "0" to "3" by their pindex, and an
	/// empty optional set. The field order matches the p1 to p4 columns read in
	/// convertSQLDictionaryToGameDictionary, so reordering one side needs the same change on the
	/// other.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary dictionary = new NSMutableDictionary();
		dictionary.setObjectforKey( getNameStatic(), "name" );
		int pindex = 0;
		NSMutableDictionary require_dictionary = new NSMutableDictionary();
		
		NSMutableDictionary header = new NSMutableDictionary();
		header.setObjectforKey( "Text Header", "name" );
		header.setObjectforKey( "Bold title of the event", "tooltip" );
		header.setObjectforKey( NSNumber.numberWithInt( (int)eEditorViewType.ePropertyView_Text ), "type" );
		header.setObjectforKey( NSNumber.numberWithInt( pindex ), "pindex" );
		header.setObjectforKey( string.Empty, "sql" );
		require_dictionary.setObjectforKey( header, NSNumber.numberWithInt( pindex ).stringValue() );
		++pindex;
		
		NSMutableDictionary body = new NSMutableDictionary();
		body.setObjectforKey( "Main Text Body", "name" );
		body.setObjectforKey( "The main body of the text", "tooltip" );
		body.setObjectforKey( NSNumber.numberWithInt( (int)eEditorViewType.ePropertyView_Text ), "type" );
		body.setObjectforKey( NSNumber.numberWithInt( pindex ), "pindex" );
		body.setObjectforKey( string.Empty, "sql" );
		require_dictionary.setObjectforKey( body, NSNumber.numberWithInt( pindex ).stringValue() );
		++pindex;
		
		NSMutableDictionary button_text = new NSMutableDictionary();
		button_text.setObjectforKey( "Button Text", "name" );
		button_text.setObjectforKey( "Text that goes on the button label", "tooltip" );
		button_text.setObjectforKey( NSNumber.numberWithInt( (int)eEditorViewType.ePropertyView_Text ), "type" );
		button_text.setObjectforKey( NSNumber.numberWithInt( pindex ), "pindex" );
		button_text.setObjectforKey( string.Empty, "sql" );
		require_dictionary.setObjectforKey( button_text, NSNumber.numberWithInt( pindex ).stringValue() );
		++pindex;
		
		NSMutableDictionary button_event = new NSMutableDictionary();
		button_event.setObjectforKey( "Button Event", "name" );
		button_event.setObjectforKey( "What event does button trigger?", "tooltip" );
		button_event.setObjectforKey( NSNumber.numberWithInt( (int)eEditorViewType.ePropertyView_EventChain ), "type" );
		button_event.setObjectforKey( NSNumber.numberWithInt( pindex ), "pindex" );
		button_event.setObjectforKey( string.Empty, "sql" );
		require_dictionary.setObjectforKey( button_event, NSNumber.numberWithInt( pindex ).stringValue() );
		++pindex;
		
		dictionary.setObjectforKey( require_dictionary, "required" );
		
		NSMutableDictionary optional_dictionary = new NSMutableDictionary();
		dictionary.setObjectforKey( optional_dictionary, "optional" );
		return dictionary;
	}
	
	/// <summary>
	/// Copies id, and the column named by typeIdentifier stored as "type", when each is present.
	/// Columns p1 to p4 become text_header, text_body, button_text and button_event. A null column
	/// leaves its key absent, yet setupView reads button_event without a check.
	/// </summary>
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
		NSObject text_header = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i", pindex ) );
		if ( text_header != null )
		{
			game.setObjectforKey( text_header, "text_header" );
		}
		++pindex;
		NSObject text_body = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i", pindex ) );
		if ( text_body != null )
		{
			game.setObjectforKey( text_body, "text_body" );
		}
		++pindex;
		NSObject button_text = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i", pindex ) );
		if ( button_text != null )
		{
			game.setObjectforKey( button_text, "button_text" );
		}
		++pindex;
		NSObject button_event = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i", pindex ) );
		if ( button_event != null )
		{
			game.setObjectforKey( button_event, "button_event" );
		}
		++pindex;
		return game;
	}
	
	/// <summary>
	/// setupView is called right after construction, so the view is populated before the event
	/// begins.
	/// </summary>
	public static IEvent create( NSMutableDictionary dict )
	{
		IEventWithView view_event = new EventTextLarge( dict );
		view_event.setupView( dict );
		return view_event;
	}
	
	public static string getNameStatic() 
	{
		return "gen_text_large";
	}
	
	public override string getNameIEvent() 
	{
		return getNameStatic();
	}

	/// <summary>
	/// Matches this event's own name first, then defers to the inherited IEventRespondsToIEvent
	/// check.
	/// </summary>
	public override bool respondsToIEvent( string typeName )
	{
		if ( typeName.Equals( getNameStatic() ) == true ) return true;
		return IEventRespondsToIEvent( typeName );
	}

	public override void Dispose()
	{
		m_eventDictionary.release();
		base.Dispose();
	}
	
	public override void setupView( NSMutableDictionary dictionary )
	{
		// base.setupView runs first because it provides m_view, which must be an
		// EventViewTextLarge for the cast below.
		base.setupView( dictionary );
		EventViewTextLarge theView = (EventViewTextLarge)m_view;
		
		string head = Localisation.GetLocalisedString( (string)dictionary.objectForKey( "text_header" ) );
		string body = Localisation.GetLocalisedString( (string)dictionary.objectForKey( "text_body" ) );
		string button_text = Localisation.GetLocalisedString( (string)dictionary.objectForKey( "button_text" ) );
		
		// Example: a localised body of 450 characters stores 450 here, which bodyLengthGrouping
		// reports as "400-600".
		m_bodyLength = body.Length;

		NSObject button_event = dictionary.objectForKey( "button_event" );
		// button_event must be present in the dictionary, since its value is read here without a
		// null check.
		m_eventID = button_event.intValue();
		m_eventDictionary = (NSMutableDictionary)dictionary.objectForKey( "button_event_dictionary" );

		theView.m_body.contentOffset = new Vector2( 0.0f, 0.0f );
		theView.m_head.text = AliasManager.it().replaceAliases( head );
		theView.m_body.text = AliasManager.it().replaceAliases( body );
		// The same alias-expanded title is set for Normal and Highlighted, so the label does not
		// change when pressed.
		theView.m_button.setTitleforState( AliasManager.it().replaceAliases( button_text ), UIControlState.Normal );
		theView.m_button.setTitleforState( AliasManager.it().replaceAliases( button_text ), UIControlState.Highlighted );

        ( (OverlayEvent)OverlayManager.it().getComponent( OverlayComponentType.eOverlayEvent ) ).ShowCallback =
		    () =>
		    {
		        // This lambda is assigned to the overlay's ShowCallback, replacing any earlier
		        // callback. Each time the overlay is shown, the body scroll view returns to the
		        // top. When a Unity scroll view backs it, its scrollbars are recalculated for the
		        // new text.
		        theView.m_bodyScrollView.contentOffset = Vector2.zero;
		        if ( theView.m_bodyScrollView.unityScrollView != null )
		        {
		            theView.m_bodyScrollView.unityScrollView.UpdateScrollbars();
		        }
		    };
	}
	
	public override void onEventBegin()
	{
		// Timing starts from zero when the event begins; gameUpdate adds to it afterwards.
		m_timeTaken = 0f;
		base.onEventBegin();
	}

	public override void onViewEvent( NSMutableDictionary dictionary )
	{
		// The inline dictionary wins over the numeric ID; m_eventID is used only when
		// button_event_dictionary was absent.
		NSMutableDictionary dict = m_eventDictionary;
		if ( dict != null )
		{
			addEventToChain( dict );
		}
		else
		{
			addEventToChain( m_eventID );
		}

		string time_taken = timeTakenGrouping();
		string body_length = bodyLengthGrouping();

		NSDictionary metrics_params = NSDictionary.dictionaryWithObjectsAndKeys(
			body_length, "body length",
			time_taken, "time taken",
			null
			);
		// Finish is requested only after the follow-up has been added to the chain.
		requestFinishEvent();
	}

	public override void gameUpdate( float timeStep )
	{
		base.gameUpdate( timeStep );
		// Each step's time is added with no upper limit, so any total of 60 or more falls in the
		// last bucket.
		m_timeTaken += timeStep;
	}

	/// <summary>
	/// Lower bounds are inclusive: 4.9 s gives "0-5 seconds", exactly 5.0 s gives "5-15 seconds",
	/// and 60.0 s gives "60+ seconds".
	/// </summary>
	private string timeTakenGrouping()
	{
		if ( m_timeTaken < 5.0f )
		{
			return "0-5 seconds";
		}
		else if ( m_timeTaken < 15.0f )
		{
			return "5-15 seconds";
		}
		else if ( m_timeTaken < 30.0f )
		{
			return "15-30 seconds";
		}
		else if ( m_timeTaken < 60.0f )
		{
			return "30-60 seconds";
		}
		return "60+ seconds";
	}

	/// <summary>
	/// Upper bounds are inclusive: 200 characters gives "0-200", 201 gives "200-400", and 1000
	/// gives "800-1000". Only 1001 or more gives "1000+".
	/// </summary>
	private string bodyLengthGrouping()
	{
		if ( m_bodyLength > 1000 )
		{
			return "1000+";
		}
		else if ( m_bodyLength > 800 )
		{
			return "800-1000";
		}
		else if ( m_bodyLength > 600 )
		{
			return "600-800";
		}
		else if ( m_bodyLength > 400 )
		{
			return "400-600";
		}
		else if ( m_bodyLength > 200 )
		{
			return "200-400";
		}
		return "0-200";
	}
}
