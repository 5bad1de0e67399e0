/*
 * Ends a dungeon run as an event. When it begins, it reads the "is_tutorial_dungeon" flag from the
 * dungeon blackboard folder and pushes either a tutorial-finished or a dungeon-finished state onto
 * the dungeon, then asks to finish at once. A static registrar is built from the event's name, its
 * create factory and its editor export and import functions. Export declares no fields, and import
 * keeps only the id and type.
 */
using System;
using System.Collections.Generic;
using System.Media;
using Dictionary_EventFactoryCreateFunction = System.Collections.Generic.Dictionary<string, IEventCreationFunction>;
using Dictionary_EventFactoryRegistrarsMap = System.Collections.Generic.Dictionary<string, IEventRegistrar>;
using Dictionary_EventFactoryStringMap = System.Collections.Generic.Dictionary<string, NSDictionary>;
using List_IEvent = System.Collections.Generic.List<IEvent>;
using List_NSObject = System.Collections.Generic.List<NSObject>;
using List_ImprovementItem = System.Collections.Generic.List<ImprovementItem>;
using Dictionary_NSMutableDictionaryKVArgType = System.Collections.Generic.Dictionary<string, NSObject>;

public class EventLeaveDungeon : IEvent
{
	public EventLeaveDungeon( NSMutableDictionary dictionary ) : base( dictionary )
	{}

	/// <summary>
	/// Built once with the class, pairing the name "dun_leave_dungeon" with the factory and editor
	/// conversion functions.
	/// </summary>
	private static IEventRegistrar s_registrar = new IEventRegistrar( getNameStatic( ), create, new EditorExportFunction( getEditorExportDictionary ), new EditorImportFunction( convertSQLDictionaryToGameDictionary ) );

	public static new NSDictionary getEditorExportDictionary( )
	{
		NSMutableDictionary returnDictionary = new NSMutableDictionary( );
		returnDictionary.setObjectforKey( getNameStatic( ), "name" );

		// Left empty because this event takes no parameters.
		NSMutableDictionary required = new NSMutableDictionary( );
		
		returnDictionary.setObjectforKey( required, "required" );

		NSMutableDictionary optional = new NSMutableDictionary( );
		returnDictionary.setObjectforKey( optional, "optional" );

		return returnDictionary;
	}

	/// <summary>
	/// Example: for typeIdentifier "kind" and sql {id:7, kind:"x", foo:1}, the result is {id:7,
	/// type:"x"}. Any other key is dropped, and a missing key is omitted.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary( string typeIdentifier, NSMutableDictionary sql )
	{
		NSMutableDictionary returnValue = new NSMutableDictionary( );
		
		object objectId = sql.objectForKey( "id" );
		if( objectId != null )
		{
			returnValue.setObjectforKey( objectId, "id" );
		}

		object objectType = sql.objectForKey( typeIdentifier );
		if( objectType != null )
		{
			returnValue.setObjectforKey( objectType, "type" );
		}

		return returnValue;
	}

	public static new IEvent create( NSMutableDictionary dictionary )
	{
		return new EventLeaveDungeon( dictionary );
	}

	public static new string getNameStatic( )
	{
		return "dun_leave_dungeon";
	}

	public override string getNameIEvent( )
	{
		return getNameStatic( );
	}

	public override bool respondsToIEvent( string typeName )
	{
		// Exact, case-sensitive match on its own name; any other name goes to the base type's
		// check.
		if( typeName.Equals( getNameStatic( ) ) )
		{
			return true;
		}

		return base.respondsToIEvent( typeName );
	}

	public override void Dispose( )
	{
		base.Dispose( );
	}

	public override void onEventBegin( )
	{
		DungeonState newState = null;
		NSMutableDictionary dungeonStorage = GlobalMembersBlackboard.getBlackboardFolder( GlobalMembersBlackboard.s_dungeonFolder );
		{
			// The flag alone chooses which finish state follows.
			DictionaryValueItem valueObj = dungeonStorage.objectForKey( "is_tutorial_dungeon" );
			if( valueObj.boolValue( ) )
			{
				newState = DungeonStateFactory.it( ).createObject( DungeonStateTutorialFinished.getNameStatic( ) );
			}
			else
			{
				newState = DungeonStateFactory.it( ).createObject( DungeonStateDungeonFinished.getNameStatic( ) );
			}

			Dungeon.it( ).pushState( newState );
		}

		// Runs only after the new state is pushed, so the event ends inside onEventBegin with no
		// wait.
		requestFinishEvent( );

	}
};
