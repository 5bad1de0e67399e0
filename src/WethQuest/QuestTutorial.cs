/*
 * Builds the hand-placed tutorial dungeon for quest id 0 on the classic orc-and-goblin tile set.
 * generateDeck seeds RandomNumbers and marks the transition folder with do_not_replay. It fills a
 * blackboard that flags the tutorial and sets only the objective-room monster table. It then
 * describes rooms 0 to 3 and the final room with their blueprints, starting variants and scripted
 * event lists, three of which include an event-22 dictionary tagged with a specific monster table.
 * The map is returned and quest id 0 is stored in the quest-info folder.
 */
using System;
using UnityEngine;

public class QuestTutorial : QuestBlueprint
{
	public QuestTutorial()
	{

	}

	public override NSMutableDictionary generateDeck (QuestMillSetup questSetup)
	{
		EventManager eventManager = EventManager.it ();
		NSMutableDictionary blueprintToModifierMap = new NSMutableDictionary ();

		// set seed
		int seed = ( int ) DateTime.Now.ToFileTime ();
		RandomNumbers.Seed ( seed );
		blueprintToModifierMap.setObjectforKey ( seed, "seed" );

		GlobalMembersBlackboard.getBlackboardFolder ( GlobalMembersBlackboard.s_dungeonTransitionTempFolder ).setObjectforKey ( NSNumber.numberWithInt ( 0 ), "outro_event_id" );
		// Besides resetting outro_event_id, the tutorial sets do_not_replay to true in the same
		// transition folder; no other quest here sets this key.
		GlobalMembersBlackboard.getBlackboardFolder ( GlobalMembersBlackboard.s_dungeonTransitionTempFolder ).setObjectforKey ( NSNumber.numberWithBool ( true ), "do_not_replay" ); 

		blueprintToModifierMap.setObjectforKey ( WQTileSet.eWQTileSetOrcsGoblinsClassic, "tile_set_id" );

		// Rotate the very starting room to be horizontal
		blueprintToModifierMap.setObjectforKey ( 1 , "rotation" );

		//setup blackboard
		NSMutableDictionary blackboard = new NSMutableDictionary ();
		// Only the objective-room monster table is set, from condition id 128. The random and
		// dungeon-room tables that the other quests fill are not added here, and no branches or
		// curviness are set.
		blackboard.setObjectforKey ( MonsterTable.generateStandardMonsterTable ( "WHERE id=128" ), GlobalMembersBlackboard.s_dungeonObjectiveRoomMonsterTable );
		blackboard.setObjectforKey ( true, "is_tutorial_dungeon" );
		blueprintToModifierMap.setObjectforKey ( blackboard, "blackboard" );

		// set up reqire room count to 5
		blueprintToModifierMap.setObjectforKey ( NSNumber.numberWithInt ( 5 ), "required_rooms");



		NSMutableArray introEvent = new NSMutableArray ();
		introEvent.addObject ( eventManager.getEventDictionary ( 457 ) );
		introEvent.addObject ( eventManager.getEventDictionary ( 313 ) );
		// The outro id 323 is set inside the intro list, after events 457 and 313, rather than in
		// the final room's completion events.
		introEvent.addObject ( GlobalMembersEventHelper.createSetOutroEvent ( 323 ) );
		blueprintToModifierMap.setObjectforKey ( introEvent , "event_intro" );

		// add beginning room and event
		NSMutableDictionary roomZero = new NSMutableDictionary ();
		// Room 0 is given explicitly with og_room_01 and firstvariant 1. Together with rooms 1 to
		// 3 and final_room, that makes five described rooms, the same count as required_rooms.
		roomZero.setObjectforKey ( "og_room_01", "blueprint" );
		roomZero.setObjectforKey ( 1, "firstvariant" );
		blueprintToModifierMap.setObjectforKey ( roomZero, "0" );

		//add blueprint room and event
		NSMutableDictionary roomToEventsMap = new NSMutableDictionary();
		roomToEventsMap.setObjectforKey ( "og_corridor_01", "blueprint" );
		roomToEventsMap.setObjectforKey ( 1, "firstvariant" );
		NSMutableArray multiEventOnDiscover = new NSMutableArray();
		multiEventOnDiscover.addObject(eventManager.getEventDictionary(279));
		multiEventOnDiscover.addObject( eventManager.getEventDictionary ( 732 ) );
		multiEventOnDiscover.addObject(eventManager.getEventDictionary(283));
		multiEventOnDiscover.addObject ( eventManager.getEventDictionary ( 459 ) );
		roomToEventsMap.setObjectforKey ( multiEventOnDiscover, "multi_event_on_discover" );
		NSMutableArray completionEvents = new NSMutableArray();
		completionEvents.addObject(EventManager.it().getEventDictionary(26));
		completionEvents.addObject(EventManager.it().getEventDictionary(281));
		roomToEventsMap.setObjectforKey(completionEvents, "completionevents1");
		blueprintToModifierMap.setObjectforKey(roomToEventsMap, "1");

		//add blueprint room and event
		NSMutableDictionary roomToEventsMap2 = new NSMutableDictionary();
		roomToEventsMap2.setObjectforKey ( "og_room_03_tut", "blueprint" );
		roomToEventsMap2.setObjectforKey ( 2, "firstvariant" );
		// Event 22's dictionary is tagged with monster table 255 and instant_continue true, then
		// placed second in room 2's discover list after event 279. Room 3 and the final room
		// repeat this pattern with tables 188 and 189; only 188 has no instant_continue.
		NSMutableDictionary monsterTable1 = eventManager.getEventDictionary(22);
		monsterTable1.setObjectforKey(255, "specific_monster_table_id");
		monsterTable1.setObjectforKey(true, "instant_continue");
		NSMutableArray multiEventOnDiscover2 = new NSMutableArray();
		multiEventOnDiscover2.addObject(eventManager.getEventDictionary(279));
		multiEventOnDiscover2.addObject( monsterTable1);
		multiEventOnDiscover2.addObject(eventManager.getEventDictionary(311));
		multiEventOnDiscover2.addObject ( eventManager.getEventDictionary ( 524 ) );
		multiEventOnDiscover2.addObject ( eventManager.getEventDictionary ( 528 ) );
		roomToEventsMap2.setObjectforKey ( multiEventOnDiscover2, "multi_event_on_discover" );
		blueprintToModifierMap.setObjectforKey ( roomToEventsMap2, "2" );

		//add blueprint room and event
		NSMutableDictionary roomToEventsMap3 = new NSMutableDictionary();
		roomToEventsMap3.setObjectforKey ( "og_room_04", "blueprint" );
		NSMutableDictionary monsterTable2 = eventManager.getEventDictionary(22);
		monsterTable2.setObjectforKey(188, "specific_monster_table_id");
		NSMutableArray multiEventOnDiscover3 = new NSMutableArray();
		multiEventOnDiscover3.addObject(eventManager.getEventDictionary(279));
		multiEventOnDiscover3.addObject( monsterTable2);
		multiEventOnDiscover3.addObject(eventManager.getEventDictionary(526));
		multiEventOnDiscover3.addObject ( eventManager.getEventDictionary ( 287 ) );
		roomToEventsMap3.setObjectforKey ( multiEventOnDiscover3, "multi_event_on_discover" );
		blueprintToModifierMap.setObjectforKey ( roomToEventsMap3, "3" );

		// add bosss room and event
		NSMutableDictionary finalRoom = new NSMutableDictionary ();
		finalRoom.setObjectforKey ( "og_objroom_08_tut", "blueprint" );
		NSMutableDictionary monsterTable3 = eventManager.getEventDictionary(22);
		monsterTable3.setObjectforKey(189, "specific_monster_table_id");
		monsterTable3.setObjectforKey(true, "instant_continue");
		NSMutableArray roomFinalBossEvent = new NSMutableArray ();
		// The final room discovers 312 before 279, while rooms 1 to 3 each start their discover
		// lists with 279.
		roomFinalBossEvent.addObject(eventManager.getEventDictionary(312));
		roomFinalBossEvent.addObject(eventManager.getEventDictionary(279));
		roomFinalBossEvent.addObject( monsterTable3);
		roomFinalBossEvent.addObject(eventManager.getEventDictionary(311));
		roomFinalBossEvent.addObject(eventManager.getEventDictionary(525));
		roomFinalBossEvent.addObject ( eventManager.getEventDictionary ( 324 ) );
		finalRoom.setObjectforKey ( roomFinalBossEvent, "multi_event_on_discover" );
		// The final room has no completionevents1, and its completionevents2 holds only event 84,
		// without the 26 and 85 that the other quests' final rooms queue.
		NSMutableArray finalCompletionEvents = new NSMutableArray();
		finalCompletionEvents.addObject(eventManager.getEventDictionary(84));
		finalRoom.setObjectforKey(finalCompletionEvents, "completionevents2");
		blueprintToModifierMap.setObjectforKey ( finalRoom, "final_room" );

		// set current quest id and save quest dungeon data blackboard
		NSMutableDictionary saveBlackboard = GlobalMembersBlackboard.getBlackboardFolder ( GlobalMembersBlackboard.s_currentQuestInfo );
		// Quest id 0 goes into the shared quest-info folder, as the other quests store theirs.
		saveBlackboard.setObjectforKey( 0, "current_quest_id" );

		return blueprintToModifierMap;
	}
}
