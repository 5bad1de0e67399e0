/*
 * Builds the dictionary that describes a Skaven-tiled dungeon for quest 29 and also writes to the
 * shared blackboard. generateDeck first seeds RandomNumbers from the clock and stores that seed.
 * It then fills dungeonData with three monster tables, the layout numbers, the intro events and a
 * single final room, and returns it. Along the way it resets outro_event_id in the dungeon
 * transition folder and sets current_quest_id in the quest info folder, so calling it changes
 * global state as well as producing the deck.
 */
using UnityEngine;

public class QuestQS04 : QuestBlueprint
{
	public override NSMutableDictionary generateDeck(QuestMillSetup questSetup)
	{
		EventManager em = EventManager.it();
		
		NSMutableDictionary dungeonData = new NSMutableDictionary();
		
		// Casting the long file time to int keeps only its low 32 bits, so the seed can be
		// negative; "seed" stores that truncated value, which is the one actually passed to Seed.
		int timeseed=(int)System.DateTime.Now.ToFileTime();
		RandomNumbers.Seed(timeseed);		// same seed for all so series of bands are same
		dungeonData.setObjectforKey(timeseed, "seed");
		
		NSMutableDictionary rootDict = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder);
		rootDict.setObjectforKey(NSNumber.numberWithInt(0), "outro_event_id");
		
		
		dungeonData.setObjectforKey(WQTileSet.eWQTileSetSkaven, "tile_set_id");
		
		NSMutableDictionary blackboardDict = new NSMutableDictionary();
		// All three tables use the same query except for the second argument, which is true only
		// for the objective room table; the level -1 and the "QS04" tag are passed unchanged.
		blackboardDict.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(-1, false, 0, WQDenizen.eWQDenizenNone, WQDenizen.eWQDenizenNone, "QS04")), GlobalMembersBlackboard.s_dungeonRandomMonsterTable);
		blackboardDict.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(-1, false, 0, WQDenizen.eWQDenizenNone, WQDenizen.eWQDenizenNone, "QS04")), GlobalMembersBlackboard.s_dungeonDungeonRoomMonsterTable);
		blackboardDict.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(-1, true, 0, WQDenizen.eWQDenizenNone, WQDenizen.eWQDenizenNone, "QS04")), GlobalMembersBlackboard.s_dungeonObjectiveRoomMonsterTable);
		
		dungeonData.setObjectforKey(blackboardDict, "blackboard");
		
		dungeonData.setObjectforKey(NSNumber.numberWithInt(7), "required_rooms");
		// Both draws come after Seed, so they can be reproduced from the stored seed: draws of 17
		// and then 20 give 17 % 2 = 1 branch setting and 20 % 3 = 2 curviness.
		dungeonData.setObjectforKey(RandomNumbers.NextNumber() % 2, "dungeon_branches");
		dungeonData.setObjectforKey(RandomNumbers.NextNumber() % 3, "dungeon_curviness");
		
		NSMutableArray introRoomEventsArray = new NSMutableArray();
		introRoomEventsArray.addObject(em.getEventDictionary(461));
		dungeonData.setObjectforKey(introRoomEventsArray, "event_intro");

		NSMutableDictionary room1 = new NSMutableDictionary();
		
		NSMutableArray multieventOnDiscoverArray1 = new NSMutableArray();
		multieventOnDiscoverArray1.addObject(em.getEventDictionary(462));
		multieventOnDiscoverArray1.addObject(em.getEventDictionary(23));
		room1.setObjectforKey(multieventOnDiscoverArray1, "multi_event_on_discover");
		
		room1.setObjectforKey("ska_objroom_02", "blueprint");
		
		NSMutableArray completionEvents1 = new NSMutableArray();
		completionEvents1.addObject(EventManager.it().getEventDictionary(26));				// clear the set room outro event for the next room
		room1.setObjectforKey(completionEvents1, "completionevents1");

		NSMutableArray completionEvents2 = new NSMutableArray();
		completionEvents2.addObject(GlobalMembersEventHelper.createSetOutroEvent(463));
		// The QS04_Completed flag is set only in the final room's second completion list, after
		// outro 463 is set and before events 85 and 84 are queued.
		completionEvents2.addObject(GlobalMembersEventHelper.createSetPrerequisite("QS04_Completed", true));
		completionEvents2.addObject(EventManager.it().getEventDictionary(85));
		completionEvents2.addObject(EventManager.it().getEventDictionary(84));
		room1.setObjectforKey(completionEvents2, "completionevents2");

		dungeonData.setObjectforKey(room1, "final_room");
		
		NSMutableDictionary folder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_currentQuestInfo);
		folder.setObjectforKey(29, "current_quest_id");

		return dungeonData;
	}

}
