/*
 * Builds the dictionary for a ten-room Skaven-tiled dungeon for quest 31. generateDeck works out
 * monster levels from the quest's minimum hero level, seeds RandomNumbers from the clock, and
 * stores two level-based tables plus objective table 209. It fills the intro with two events and
 * an outro setting, then defines rooms "1" to "8" as single fights, each tied to a specific
 * monster table, and an objective final room that sets the QS07_Completed prerequisite. Like the
 * other quest blueprints, it resets outro_event_id and sets current_quest_id in shared blackboard
 * folders before returning the dictionary.
 */
using UnityEngine;

public class QuestQS07 : QuestBlueprint
{
	public override NSMutableDictionary generateDeck(QuestMillSetup questSetup)
	{
		EventManager em = EventManager.it();

		NSMutableDictionary dungeonData = new NSMutableDictionary();

		// The levels are computed before seeding; a minimum level of 4 gives artefactLevel 3 and
		// blackboardLevel 2, and a minimum of 0 gives -1 for both.
		int heroLevel = GlobalMembersQuestHelper.getMinimumLevelForQuest(31);
		int artefactLevel=heroLevel-1;
		int blackboardLevel=artefactLevel>0?artefactLevel-1:artefactLevel;
		
		// The int cast keeps the low 32 bits of the file time, and that value both seeds the
		// generator and is saved as "seed".
		int timeseed=(int)System.DateTime.Now.ToFileTime();
		RandomNumbers.Seed(timeseed);		// same seed for all so series of bands are same
		dungeonData.setObjectforKey(timeseed, "seed");
		
		NSMutableDictionary rootDict = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder);
		rootDict.setObjectforKey(NSNumber.numberWithInt(0), "outro_event_id");
		
		
		dungeonData.setObjectforKey(WQTileSet.eWQTileSetSkaven, "tile_set_id");
		
		NSMutableDictionary blackboardDict = new NSMutableDictionary();
		// The random table uses blackboardLevel and the dungeon room table uses artefactLevel, so
		// ordinary rooms draw from monsters one level above random encounters when the minimum
		// level is 2 or more.
		blackboardDict.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(blackboardLevel, false, 0, WQDenizen.eWQDenizenSkaven, WQDenizen.eWQDenizenFirst, null)), GlobalMembersBlackboard.s_dungeonRandomMonsterTable);
		blackboardDict.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(artefactLevel, false, 0, WQDenizen.eWQDenizenSkaven, WQDenizen.eWQDenizenFirst, null)), GlobalMembersBlackboard.s_dungeonDungeonRoomMonsterTable);
		blackboardDict.setObjectforKey(MonsterTable.generateStandardMonsterTable("WHERE id=209"), GlobalMembersBlackboard.s_dungeonObjectiveRoomMonsterTable);

		dungeonData.setObjectforKey(blackboardDict, "blackboard");
		
		// Rooms are defined under "1" to "8" plus "final_room", nine entries against a required
		// count of 10.
		dungeonData.setObjectforKey(NSNumber.numberWithInt(10), "required_rooms");
		// Both draws follow Seed; draws of 9 and 14 give 9 % 2 = 1 branch setting and 14 % 3 = 2
		// curviness.
		dungeonData.setObjectforKey(RandomNumbers.NextNumber() % 2, "dungeon_branches");
		dungeonData.setObjectforKey(RandomNumbers.NextNumber() % 3, "dungeon_curviness");
		
		NSMutableArray introRoomEventsArray = new NSMutableArray();
		introRoomEventsArray.addObject(em.getEventDictionary(313));
		introRoomEventsArray.addObject(em.getEventDictionary(403));
		// The intro queues events 313 and 403 and sets outro 731 before any room is built. Every
		// room's completion list below then starts with event 26.
		introRoomEventsArray.addObject(GlobalMembersEventHelper.createSetOutroEvent(731));
		dungeonData.setObjectforKey(introRoomEventsArray, "event_intro");

		NSMutableDictionary room1 = new NSMutableDictionary();
		
		// Rooms "1" to "8" follow one pattern: a fresh event 22 dictionary set to a monster table
		// (190, 210, 198, 193, 191, 198, 211, 212 in order) as the only discover event, and no
		// blueprint.
		NSMutableDictionary fight1Dict = em.getEventDictionary(22);
		fight1Dict.setObjectforKey(190, "specific_monster_table_id");
		NSMutableArray multieventOnDiscoverArray1 = new NSMutableArray();
		multieventOnDiscoverArray1.addObject(fight1Dict);
		room1.setObjectforKey(multieventOnDiscoverArray1, "multi_event_on_discover");
		
		NSMutableArray completionEvents1 = new NSMutableArray();
		completionEvents1.addObject(EventManager.it().getEventDictionary(26));				// clear the set room outro event for the next room
		// Event 405 follows 26 in the completion lists of rooms 1 and 2, and comes after 413 in
		// room 4.
		completionEvents1.addObject(EventManager.it().getEventDictionary(405));
		room1.setObjectforKey(completionEvents1, "completionevents1");

		dungeonData.setObjectforKey(room1, "1");
		
		NSMutableDictionary room2 = new NSMutableDictionary();
		
		NSMutableDictionary fight2Dict = em.getEventDictionary(22);
		fight2Dict.setObjectforKey(210, "specific_monster_table_id");
		NSMutableArray multieventOnDiscoverArray2 = new NSMutableArray();
		multieventOnDiscoverArray2.addObject(fight2Dict);
		room2.setObjectforKey(multieventOnDiscoverArray2, "multi_event_on_discover");
		
		NSMutableArray completionEvents2 = new NSMutableArray();
		completionEvents2.addObject(EventManager.it().getEventDictionary(26));				// clear the set room outro event for the next room
		completionEvents2.addObject(EventManager.it().getEventDictionary(405));
		completionEvents2.addObject(EventManager.it().getEventDictionary(406));
		room2.setObjectforKey(completionEvents2, "completionevents1");

		dungeonData.setObjectforKey(room2, "2");
		
		NSMutableDictionary room3 = new NSMutableDictionary();
		
		NSMutableDictionary fight3Dict = em.getEventDictionary(22);
		// Rooms "3" and "6" share monster table 198 and the same completion sequence of 26, 409
		// and 411.
		fight3Dict.setObjectforKey(198, "specific_monster_table_id");
		NSMutableArray multieventOnDiscoverArray3 = new NSMutableArray();
		multieventOnDiscoverArray3.addObject(fight3Dict);
		room3.setObjectforKey(multieventOnDiscoverArray3, "multi_event_on_discover");
		
		NSMutableArray completionEvents3 = new NSMutableArray();
		completionEvents3.addObject(EventManager.it().getEventDictionary(26));				// clear the set room outro event for the next room
		completionEvents3.addObject(EventManager.it().getEventDictionary(409));
		completionEvents3.addObject(EventManager.it().getEventDictionary(411));
		room3.setObjectforKey(completionEvents3, "completionevents1");

		dungeonData.setObjectforKey(room3, "3");

		NSMutableDictionary room4 = new NSMutableDictionary();		
		NSMutableDictionary fight4Dict = em.getEventDictionary(22);
		fight4Dict.setObjectforKey(193, "specific_monster_table_id");
		NSMutableArray multieventOnDiscoverArray4 = new NSMutableArray();
		multieventOnDiscoverArray4.addObject(fight4Dict);
		room4.setObjectforKey(multieventOnDiscoverArray4, "multi_event_on_discover");
		
		NSMutableArray completionEvents4 = new NSMutableArray();
		completionEvents4.addObject(EventManager.it().getEventDictionary(26));				// clear the set room outro event for the next room
		completionEvents4.addObject(EventManager.it().getEventDictionary(413));
		completionEvents4.addObject(EventManager.it().getEventDictionary(405));
		room4.setObjectforKey(completionEvents4, "completionevents1");

		dungeonData.setObjectforKey(room4, "4");

		NSMutableDictionary room5 = new NSMutableDictionary();
		NSMutableDictionary fight5Dict = em.getEventDictionary(22);
		fight5Dict.setObjectforKey(191, "specific_monster_table_id");
		NSMutableArray multieventOnDiscoverArray5 = new NSMutableArray();
		multieventOnDiscoverArray5.addObject(fight5Dict);
		room5.setObjectforKey(multieventOnDiscoverArray5, "multi_event_on_discover");

		NSMutableArray completionEvents5 = new NSMutableArray();
		completionEvents5.addObject(EventManager.it().getEventDictionary(26));				// clear the set room outro event for the next room
		completionEvents5.addObject(EventManager.it().getEventDictionary(408));
		// Room 5 queues event 408 twice after 26.
		completionEvents5.addObject(EventManager.it().getEventDictionary(408));
		room5.setObjectforKey(completionEvents5, "completionevents1");
		dungeonData.setObjectforKey(room5, "5");
		
		NSMutableDictionary room6 = new NSMutableDictionary();
		
		NSMutableDictionary fight6Dict = em.getEventDictionary(22);
		fight6Dict.setObjectforKey(198, "specific_monster_table_id");
		NSMutableArray multieventOnDiscoverArray6 = new NSMutableArray();
		multieventOnDiscoverArray6.addObject(fight6Dict);
		room6.setObjectforKey(multieventOnDiscoverArray6, "multi_event_on_discover");
		
		NSMutableArray completionEvents6 = new NSMutableArray();
		completionEvents6.addObject(EventManager.it().getEventDictionary(26));				// clear the set room outro event for the next room
		completionEvents6.addObject(EventManager.it().getEventDictionary(409));
		completionEvents6.addObject(EventManager.it().getEventDictionary(411));
		room6.setObjectforKey(completionEvents6, "completionevents1");
		dungeonData.setObjectforKey(room6, "6");
		
		NSMutableDictionary room7 = new NSMutableDictionary();
		      
		NSMutableDictionary fight7Dict = em.getEventDictionary(22);
		fight7Dict.setObjectforKey(211, "specific_monster_table_id");
		NSMutableArray multieventOnDiscoverArray7 = new NSMutableArray();
		multieventOnDiscoverArray7.addObject(fight7Dict);
		room7.setObjectforKey(multieventOnDiscoverArray7, "multi_event_on_discover");

		NSMutableArray completionEvents7 = new NSMutableArray();
		completionEvents7.addObject(EventManager.it().getEventDictionary(26));				// clear the set room outro event for the next room
		completionEvents7.addObject(EventManager.it().getEventDictionary(407));
		completionEvents7.addObject(EventManager.it().getEventDictionary(408));
		room7.setObjectforKey(completionEvents7, "completionevents1");
		dungeonData.setObjectforKey(room7, "7");
		
		NSMutableDictionary room8 = new NSMutableDictionary();
		      
		NSMutableDictionary fight8Dict = em.getEventDictionary(22);
		fight8Dict.setObjectforKey(212, "specific_monster_table_id");
		NSMutableArray multieventOnDiscoverArray8 = new NSMutableArray();
		multieventOnDiscoverArray8.addObject(fight8Dict);
		room8.setObjectforKey(multieventOnDiscoverArray8, "multi_event_on_discover");
		
		NSMutableArray completionEvents8 = new NSMutableArray();
		completionEvents8.addObject(EventManager.it().getEventDictionary(26));				// clear the set room outro event for the next room
		completionEvents8.addObject(EventManager.it().getEventDictionary(413));
		completionEvents8.addObject(EventManager.it().getEventDictionary(408));
		room8.setObjectforKey(completionEvents8, "completionevents1");
		dungeonData.setObjectforKey(room8, "8");
		
		NSMutableDictionary room9 = new NSMutableDictionary();
		// The final room is the only room here with a blueprint, ska_objroom_02, and its discover
		// event is 23, as in the other quests' objective rooms.
		room9.setObjectforKey("ska_objroom_02", "blueprint");
		
		NSMutableArray multieventOnDiscoverArray9 = new NSMutableArray();
		multieventOnDiscoverArray9.addObject(em.getEventDictionary(23));
		room9.setObjectforKey(multieventOnDiscoverArray9, "multi_event_on_discover");
		
		NSMutableArray completionEvents9 = new NSMutableArray();
		completionEvents9.addObject(EventManager.it().getEventDictionary(26));				// clear the set room outro event for the next room
		completionEvents9.addObject(EventManager.it().getEventDictionary(408));
		completionEvents9.addObject(EventManager.it().getEventDictionary(412));
		room9.setObjectforKey(completionEvents9, "completionevents1");
		
		NSMutableArray completionEvents10 = new NSMutableArray();
		// The second completion list sets outro 404 and the QS07_Completed prerequisite, then
		// queues 85 and 84, in the same order as the QS04 final room.
		completionEvents10.addObject(GlobalMembersEventHelper.createSetOutroEvent(404));
		completionEvents10.addObject(GlobalMembersEventHelper.createSetPrerequisite("QS07_Completed", true));
		completionEvents10.addObject(EventManager.it().getEventDictionary(85));
		completionEvents10.addObject(EventManager.it().getEventDictionary(84));
		room9.setObjectforKey(completionEvents10, "completionevents2");

		dungeonData.setObjectforKey(room9, "final_room");
		
		NSMutableDictionary folder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_currentQuestInfo);
		// 31 is the same quest number passed to getMinimumLevelForQuest above, so the recorded
		// quest and the monster levels refer to the same quest.
		folder.setObjectforKey(31, "current_quest_id");

		return dungeonData;
	}
}
