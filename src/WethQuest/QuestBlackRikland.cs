/// <summary>
/// Builds the settings map for a fixed Skaven dungeon for quest id 2. generateDeck seeds
/// RandomNumbers from the clock and fills a string-keyed NSMutableDictionary with the seed, the
/// tile set, a monster-table blackboard, the room count, intro events, per-room event lists and a
/// final room, then returns it. It also writes two shared blackboard folders: it resets
/// outro_event_id to 0 in the dungeon transition folder and records the current quest id in the
/// quest-info folder. Calling it therefore changes global state even if the returned map is
/// discarded.
/// </summary>
public class QuestBlackReikland : QuestBlueprint
{
	public QuestBlackReikland()
	{
	}
	public override NSMutableDictionary generateDeck(QuestMillSetup questSetup)
	{
		EventManager eventManager = EventManager.it();
		NSMutableDictionary blueprintToModifierMap = new NSMutableDictionary();
		// set seed
		int seed = (int)System.DateTime.Now.ToFileTime();
		RandomNumbers.Seed(seed);
		blueprintToModifierMap.setObjectforKey(seed, "seed");
		// Resets the shared outro_event_id to 0 before this quest's events are built. No event in
		// this map calls createSetOutroEvent, so the value stays 0 here.
		GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder).setObjectforKey(NSNumber.numberWithInt(0), "outro_event_id");
		blueprintToModifierMap.setObjectforKey(WQTileSet.eWQTileSetSkaven, "tile_set_id");
		// setup blackboard
		NSMutableDictionary blackboard = new NSMutableDictionary();
		// Both tables query level 5 Skaven with no second denizen. The level is fixed here rather
		// than taken from getMinimumLevelForQuest. The random-encounter table adds the B04_Random
		// argument, while the dungeon-room table passes null in that position.
		blackboard.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(5, false, 0, WQDenizen.eWQDenizenSkaven, WQDenizen.eWQDenizenNone, "B04_Random")), GlobalMembersBlackboard.s_dungeonRandomMonsterTable);
		blackboard.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(5, false, 0, WQDenizen.eWQDenizenSkaven, WQDenizen.eWQDenizenNone, null)), GlobalMembersBlackboard.s_dungeonDungeonRoomMonsterTable);
		blueprintToModifierMap.setObjectforKey(blackboard, "blackboard");
		// set up require room count
		blueprintToModifierMap.setObjectforKey(NSNumber.numberWithInt(11), "required_rooms");
		// add intro event
		NSMutableArray introEvent = new NSMutableArray();
		// Each event list is an NSMutableArray of dictionaries from getEventDictionary, kept in
		// insertion order. The intro list holds only event 555.
		introEvent.addObject(eventManager.getEventDictionary(555));
		blueprintToModifierMap.setObjectforKey(introEvent, "event_intro");
		//add blueprint room and event
		NSMutableDictionary roomToEventsMap = new NSMutableDictionary();
		// Rooms are keyed by their index as a string (1, 4, 7 and 9 here). Each room dictionary
		// may carry a blueprint name plus event arrays under multi_event_on_discover,
		// completionevents1 and completionevents2.
		roomToEventsMap.setObjectforKey("ska_room_01", "blueprint");
		NSMutableArray multiEventOnDiscover = new NSMutableArray();
		multiEventOnDiscover.addObject(eventManager.getEventDictionary(537));
		roomToEventsMap.setObjectforKey(multiEventOnDiscover, "multi_event_on_discover");
		NSMutableArray completionEvent1 = new NSMutableArray();
		completionEvent1.addObject(EventManager.it().getEventDictionary(26));
		roomToEventsMap.setObjectforKey(completionEvent1, "completionevents1");
		NSMutableArray completionEvent2 = new NSMutableArray();
		completionEvent2.addObject(eventManager.getEventDictionary(545));
		roomToEventsMap.setObjectforKey(completionEvent2, "completionevents2");
		blueprintToModifierMap.setObjectforKey(roomToEventsMap, "1");
		//add blueprint room and event
		NSMutableDictionary roomToEventsMap2 = new NSMutableDictionary();
		// Rooms 4 and 7 set no blueprint key, only discover and completion events. Rooms 1 and 9
		// name ska_room_01 and ska_room_04.
		NSMutableArray mulitEventOnDiscover2 = new NSMutableArray();
		mulitEventOnDiscover2.addObject(eventManager.getEventDictionary(538));
		roomToEventsMap2.setObjectforKey(mulitEventOnDiscover2, "multi_event_on_discover");
		blueprintToModifierMap.setObjectforKey(roomToEventsMap2, "4");
		NSMutableDictionary roomToEventsMap3 = new NSMutableDictionary();
		NSMutableArray multiEventOnDiscover3 = new NSMutableArray();
		multiEventOnDiscover3.addObject(eventManager.getEventDictionary(564));
		roomToEventsMap3.setObjectforKey(multiEventOnDiscover3, "multi_event_on_discover");
		NSMutableArray completionEvent3 = new NSMutableArray();
		completionEvent3.addObject(EventManager.it().getEventDictionary(567));
		roomToEventsMap3.setObjectforKey(completionEvent3, "completionevents1");
		blueprintToModifierMap.setObjectforKey(roomToEventsMap3, "7");
		NSMutableDictionary roomToEventsMap4 = new NSMutableDictionary();
		roomToEventsMap4.setObjectforKey("ska_room_04", "blueprint");
		NSMutableArray multiEventOnDiscover4 = new NSMutableArray();
		multiEventOnDiscover4.addObject(eventManager.getEventDictionary(557));
		roomToEventsMap4.setObjectforKey(multiEventOnDiscover4, "multi_event_on_discover");
		NSMutableArray completionEvent4 = new NSMutableArray();
		completionEvent4.addObject(EventManager.it().getEventDictionary(559));
		roomToEventsMap4.setObjectforKey(completionEvent4, "completionevents1");
		blueprintToModifierMap.setObjectforKey(roomToEventsMap4, "9");
		// add bosss room and event
		NSMutableDictionary finalRoom = new NSMutableDictionary();
		// The boss room goes under final_room rather than an index. Its discover list holds two
		// events, 579 then 746, in that order.
		finalRoom.setObjectforKey("ska_objroom_01_B04", "blueprint");
		NSMutableArray roomFinalBossEvent = new NSMutableArray();
		roomFinalBossEvent.addObject(eventManager.getEventDictionary(579));
		roomFinalBossEvent.addObject(eventManager.getEventDictionary(746));
		finalRoom.setObjectforKey(roomFinalBossEvent, "multi_event_on_discover");
		NSMutableArray finalCompletionEvent = new NSMutableArray();
		finalCompletionEvent.addObject(EventManager.it().getEventDictionary(26));
		finalRoom.setObjectforKey(finalCompletionEvent, "completionevents1");
		NSMutableArray finalCompletionEvent2 = new NSMutableArray();
		// The final room's second completion list queues 572, 85 and 84 in that order, after
		// completionevents1 holds only 26.
		finalCompletionEvent2.addObject(eventManager.getEventDictionary(572));
		finalCompletionEvent2.addObject(EventManager.it().getEventDictionary(85));
		finalCompletionEvent2.addObject(EventManager.it().getEventDictionary(84));
		finalRoom.setObjectforKey(finalCompletionEvent2, "completionevents2");
		blueprintToModifierMap.setObjectforKey(finalRoom, "final_room");
		// set current quest id and save quest dungeon data blackboard
		NSMutableDictionary saveBlackboard = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_currentQuestInfo);
		// Stored as a plain int, not an NSNumber as required_rooms is. This is the last
		// shared-state write before the map is returned.
		saveBlackboard.setObjectforKey(2, "current_quest_id");
		return blueprintToModifierMap;
	}
}
