/*
 * Builds the dictionary for a Skaven-tiled quest 28 dungeon of seven required rooms, with fixed
 * content under the keys "1" to "7" and "final_room". generateDeck seeds RandomNumbers from the
 * clock and derives monster levels from the quest's minimum hero level. It builds two level-based
 * tables and one objective table picked by id, then attaches corridor blueprints, discover events,
 * fights tied to specific monster tables, and completion events. It also resets outro_event_id and
 * sets current_quest_id in shared blackboard folders before returning the dictionary. No
 * dungeon_branches key is written.
 */
using UnityEngine;

public class QuestQS06 : QuestBlueprint
{
	public override NSMutableDictionary generateDeck(QuestMillSetup questSetup)
	{
		EventManager em = EventManager.it();
		
		NSMutableDictionary dungeonData = new NSMutableDictionary();
		
		// The seed is the clock's file time cut to 32 bits by the int cast and stored under
		// "seed".
		int timeseed=(int)System.DateTime.Now.ToFileTime();
		RandomNumbers.Seed(timeseed);		// same seed for all so series of bands are same
		dungeonData.setObjectforKey(timeseed, "seed");
		
		NSMutableDictionary rootDict = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder);
		rootDict.setObjectforKey(NSNumber.numberWithInt(0), "outro_event_id");

		dungeonData.setObjectforKey(WQTileSet.eWQTileSetSkaven, "tile_set_id");
		
		int heroLevel = GlobalMembersQuestHelper.getMinimumLevelForQuest(28);
		int artefactLevel=heroLevel-1;
		// A minimum level of 3 gives artefactLevel 2 and blackboardLevel 1; the second step
		// subtracts only while artefactLevel is above 0.
		int blackboardLevel=artefactLevel>0?artefactLevel-1:artefactLevel;
		
		NSMutableDictionary monsterTables = new NSMutableDictionary();
		// Both level tables pass eWQDenizenFirst as the fifth argument, where QS05 passes
		// eWQDenizenNone. The objective table hands the query fragment "WHERE id=206" directly to
		// generateStandardMonsterTable.
		monsterTables.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(blackboardLevel, false, 0, WQDenizen.eWQDenizenSkaven, WQDenizen.eWQDenizenFirst, null)), GlobalMembersBlackboard.s_dungeonRandomMonsterTable);
		monsterTables.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(artefactLevel, false, 0, WQDenizen.eWQDenizenSkaven, WQDenizen.eWQDenizenFirst, null)), GlobalMembersBlackboard.s_dungeonDungeonRoomMonsterTable);
		monsterTables.setObjectforKey(MonsterTable.generateStandardMonsterTable("WHERE id=206"), GlobalMembersBlackboard.s_dungeonObjectiveRoomMonsterTable);

		dungeonData.setObjectforKey(monsterTables, "blackboard");
		
		dungeonData.setObjectforKey(NSNumber.numberWithInt(7), "required_rooms");
		// Because no branch count is drawn, curviness takes the first value after seeding; a first
		// draw of 10 gives 10 % 3 = 1.
		dungeonData.setObjectforKey(RandomNumbers.NextNumber() % 3, "dungeon_curviness");
		
		NSMutableArray introRoomEventsArray = new NSMutableArray();
		introRoomEventsArray.addObject(em.getEventDictionary(395));
		dungeonData.setObjectforKey(introRoomEventsArray, "event_intro");

		// Rooms "1" and "2" get the og_corridor_02 blueprint and no events, while room "3" gets
		// discover event 396 but no blueprint.
		NSMutableDictionary roomOn = new NSMutableDictionary();
		roomOn.setObjectforKey("og_corridor_02", "blueprint");
		dungeonData.setObjectforKey(roomOn, "1");
		
		NSMutableDictionary roomOff = new NSMutableDictionary();
		roomOff.setObjectforKey("og_corridor_02", "blueprint");
		dungeonData.setObjectforKey(roomOff, "2");

		NSMutableDictionary roomOnOff = new NSMutableDictionary();
		NSMutableArray eventArray0 = new NSMutableArray();
		eventArray0.addObject(em.getEventDictionary(396));
		roomOnOff.setObjectforKey(eventArray0, "multi_event_on_discover");
		dungeonData.setObjectforKey(roomOnOff, "3");
		
		NSMutableDictionary room4 = new NSMutableDictionary();
		room4.setObjectforKey("ska_room_01", "blueprint");
		NSMutableDictionary fight4Dict = em.getEventDictionary(22);
		fight4Dict.setObjectforKey(192, "specific_monster_table_id");
		NSMutableArray eventArray4 = new NSMutableArray();
		eventArray4.addObject(fight4Dict);
		room4.setObjectforKey(eventArray4, "multi_event_on_discover");
		NSMutableArray completionArray4 = new NSMutableArray();
		completionArray4.addObject(EventManager.it().getEventDictionary(26));				// clear the set room outro event for the next room
		completionArray4.addObject(EventManager.it().getEventDictionary(397));
		// Event 313 is added to eventArray4, the discover list already set on room4, not to
		// completionArray4. Room 4's completion list holds 26 and then 397.
		eventArray4.addObject(em.getEventDictionary(313));
		room4.setObjectforKey(completionArray4, "completionevents1");
		dungeonData.setObjectforKey(room4, "4");

		NSMutableDictionary room5 = new NSMutableDictionary();
		// Rooms "5", "6" and "7" each fetch their own event 22 dictionary, set it to monster table
		// 205, and have no blueprint.
		NSMutableDictionary fight5Dict = em.getEventDictionary(22);
		fight5Dict.setObjectforKey(205, "specific_monster_table_id");
		NSMutableArray eventArray5 = new NSMutableArray();
		eventArray5.addObject(fight5Dict);
		room5.setObjectforKey(eventArray5, "multi_event_on_discover");
		dungeonData.setObjectforKey(room5, "5");
		
		NSMutableDictionary room6 = new NSMutableDictionary();
		NSMutableDictionary fight6Dict = em.getEventDictionary(22);
		fight6Dict.setObjectforKey(205, "specific_monster_table_id");
		NSMutableArray eventArray6 = new NSMutableArray();
		eventArray6.addObject(fight6Dict);
		room6.setObjectforKey(eventArray6, "multi_event_on_discover");
		dungeonData.setObjectforKey(room6, "6");
		
		NSMutableDictionary room7 = new NSMutableDictionary();
		NSMutableDictionary fight7Dict = em.getEventDictionary(22);
		fight7Dict.setObjectforKey(205, "specific_monster_table_id");
		NSMutableArray eventArray7 = new NSMutableArray();
		eventArray7.addObject(fight7Dict);
		room7.setObjectforKey(eventArray7, "multi_event_on_discover");
		dungeonData.setObjectforKey(room7, "7");
		
		NSMutableDictionary room8 = new NSMutableDictionary();
		NSMutableArray multieventOnDiscoverArray8 = new NSMutableArray();
		multieventOnDiscoverArray8.addObject(em.getEventDictionary(23));
		room8.setObjectforKey(multieventOnDiscoverArray8, "multi_event_on_discover");
		room8.setObjectforKey("ska_objroom_02", "blueprint");
		NSMutableArray eventList8 = new NSMutableArray();
		eventList8.addObject(EventManager.it().getEventDictionary(26));				// clear the set room outro event for the next room
		eventList8.addObject(EventManager.it().getEventDictionary(398));
		room8.setObjectforKey(eventList8, "completionevents1");
		// The final room sets no outro and no prerequisite here; its second list queues only 85
		// and then 84.
		NSMutableArray completionEvents8 = new NSMutableArray();
		completionEvents8.addObject(EventManager.it().getEventDictionary(85));
		completionEvents8.addObject(EventManager.it().getEventDictionary(84));
		room8.setObjectforKey(completionEvents8, "completionevents2");

		dungeonData.setObjectforKey(room8, "final_room");
		
		NSMutableDictionary folder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_currentQuestInfo);
		folder.setObjectforKey(28, "current_quest_id");

		return dungeonData;
	}
}
