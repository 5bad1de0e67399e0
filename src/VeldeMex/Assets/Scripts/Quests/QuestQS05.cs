/*
 * Builds the dictionary for a Skaven-tiled dungeon of six required rooms for quest 30 and records
 * that quest in the shared blackboard. generateDeck seeds RandomNumbers from the clock, derives
 * two monster levels from the quest's minimum hero level, and builds level-based random and room
 * tables plus a fixed objective table. It adds an intro event, a fight room stored under "2" and
 * an objective final room, then returns the dictionary. It also resets outro_event_id in the
 * dungeon transition folder.
 */
using UnityEngine;

public class QuestQS05 : QuestBlueprint
{
	public override NSMutableDictionary generateDeck(QuestMillSetup questSetup)
	{
		EventManager em = EventManager.it();
		
		NSMutableDictionary dungeonData = new NSMutableDictionary();
		
		// The int cast truncates the file time to its low 32 bits; the draws used for branches and
		// curviness depend on this value.
		int timeseed=(int)System.DateTime.Now.ToFileTime();
		RandomNumbers.Seed(timeseed);		// same seed for all so series of bands are same
		dungeonData.setObjectforKey(timeseed, "seed");
		
		NSMutableDictionary rootDict = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder);
		rootDict.setObjectforKey(NSNumber.numberWithInt(0), "outro_event_id");
		
		
		dungeonData.setObjectforKey(WQTileSet.eWQTileSetSkaven, "tile_set_id");
		
		// These are the terrifying rats - they need to be better than QS04, but can't be too hard or the dungeon is bad
		int heroLevel=GlobalMembersQuestHelper.getMinimumLevelForQuest(30);
		// If getMinimumLevelForQuest returns 5, artefactLevel is 4 and blackboardLevel is 3. A
		// return of 1 gives 0 and 0, and a return of 0 gives -1 and -1, because the second
		// decrement happens only when artefactLevel is above 0.
		int artefactLevel=heroLevel-1;
		int blackboardLevel=artefactLevel>0?artefactLevel-1:artefactLevel;
		
		NSMutableDictionary blackboardDict = new NSMutableDictionary();
		blackboardDict.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(blackboardLevel, false, 0, WQDenizen.eWQDenizenSkaven, WQDenizen.eWQDenizenNone, null)), GlobalMembersBlackboard.s_dungeonRandomMonsterTable);
		blackboardDict.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(artefactLevel, false, 0, WQDenizen.eWQDenizenSkaven, WQDenizen.eWQDenizenNone, null)), GlobalMembersBlackboard.s_dungeonDungeonRoomMonsterTable);
		// The objective room table is built from monster table id 258 through the ID query, not
		// from a level query, so it does not change with the hero level.
		blackboardDict.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQueryFromID(258)), GlobalMembersBlackboard.s_dungeonObjectiveRoomMonsterTable);
		
		dungeonData.setObjectforKey(blackboardDict, "blackboard");
		
		dungeonData.setObjectforKey(NSNumber.numberWithInt(6), "required_rooms");
		dungeonData.setObjectforKey(RandomNumbers.NextNumber() % 2, "dungeon_branches");
		dungeonData.setObjectforKey(RandomNumbers.NextNumber() % 3, "dungeon_curviness");
		
		NSMutableArray introRoomEventsArray = new NSMutableArray();
		introRoomEventsArray.addObject(em.getEventDictionary(466));
		dungeonData.setObjectforKey(introRoomEventsArray, "event_intro");

		NSMutableDictionary room2=new NSMutableDictionary();
		// The event 22 dictionary gets specific_monster_table_id 257 before it is queued after
		// event 468. This fight therefore names its own table instead of leaving the choice open.
		NSMutableDictionary fightDict = em.getEventDictionary(22);
		fightDict.setObjectforKey(257, "specific_monster_table_id");
		NSMutableArray eventArray = new NSMutableArray();
		eventArray.addObject(em.getEventDictionary(468));
		eventArray.addObject(fightDict);
		room2.setObjectforKey(eventArray, "multi_event_on_discover");
		
		room2.setObjectforKey("ska_room_01", "blueprint");
		
		NSMutableArray completionEvents1 = new NSMutableArray();
		completionEvents1.addObject(EventManager.it().getEventDictionary(26));				// clear the set room outro event for the next room
		room2.setObjectforKey(completionEvents1, "completionevents1");
		
		// The numeric string key "2" is separate from "final_room", which holds the objective room
		// built next. That final room sets outro 470 but sets no completion prerequisite, unlike
		// QS04 and QS07.
		dungeonData.setObjectforKey(room2, "2");
		
		NSMutableDictionary room1 = new NSMutableDictionary();
		
		NSMutableArray multieventOnDiscoverArray1 = new NSMutableArray();
		multieventOnDiscoverArray1.addObject(em.getEventDictionary(23));
		room1.setObjectforKey(multieventOnDiscoverArray1, "multi_event_on_discover");
		
		room1.setObjectforKey("ska_objroom_01", "blueprint");
		
		NSMutableArray completionEvents2 = new NSMutableArray();
		completionEvents2.addObject(EventManager.it().getEventDictionary(26));				// clear the set room outro event for the next room
		room1.setObjectforKey(completionEvents2, "completionevents1");
		
		NSMutableArray completionEvents3 = new NSMutableArray();
		completionEvents3.addObject(GlobalMembersEventHelper.createSetOutroEvent(470));
		completionEvents3.addObject(EventManager.it().getEventDictionary(85));
		completionEvents3.addObject(EventManager.it().getEventDictionary(84));
		room1.setObjectforKey(completionEvents3, "completionevents2");
		
		dungeonData.setObjectforKey(room1, "final_room");
		
		NSMutableDictionary folder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_currentQuestInfo);
		folder.setObjectforKey(30, "current_quest_id");

		return dungeonData;
	}

}
