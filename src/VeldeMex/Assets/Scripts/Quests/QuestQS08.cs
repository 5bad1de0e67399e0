/*
 * Builds the dictionary for a nine-room, unbranched Skaven-tiled dungeon for quest 32 and records
 * that quest in the shared blackboard. generateDeck seeds RandomNumbers from the clock, derives
 * monster levels from the quest's minimum hero level, and stores two level-based tables plus
 * objective table 209. It sets one intro event, a discover-only room under "6" and an objective
 * final room that sets the QS08_Completed prerequisite, then returns the dictionary. It also
 * resets outro_event_id in the transition folder.
 */
using UnityEngine;

public class QuestQS08 : QuestBlueprint
{
	public override NSMutableDictionary generateDeck(QuestMillSetup questSetup)
	{
		EventManager em = EventManager.it();
		
		NSMutableDictionary dungeonData = new NSMutableDictionary();
		
		// The seed is the file time cut to 32 bits by the int cast and is stored unchanged under
		// "seed".
		int timeseed=(int)System.DateTime.Now.ToFileTime();
		RandomNumbers.Seed(timeseed);		// same seed for all so series of bands are same
		dungeonData.setObjectforKey(timeseed, "seed");
		
		NSMutableDictionary rootDict = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder);
		rootDict.setObjectforKey(NSNumber.numberWithInt(0), "outro_event_id");
			
		dungeonData.setObjectforKey(WQTileSet.eWQTileSetSkaven, "tile_set_id");
		
		// Different to QS07, but still higher than QS04
		int heroLevel = GlobalMembersQuestHelper.getMinimumLevelForQuest(32);
		int artefactLevel=heroLevel-1;
		// A minimum level of 6 gives artefactLevel 5 and blackboardLevel 4; at artefactLevel 0 or
		// below, blackboardLevel equals artefactLevel.
		int blackboardLevel=artefactLevel>0?artefactLevel-1:artefactLevel;
		
		NSMutableDictionary blackboardDict = new NSMutableDictionary();
		blackboardDict.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(blackboardLevel, false, 0, WQDenizen.eWQDenizenSkaven, WQDenizen.eWQDenizenFirst, null)), GlobalMembersBlackboard.s_dungeonRandomMonsterTable);
		blackboardDict.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(artefactLevel, false, 0, WQDenizen.eWQDenizenSkaven, WQDenizen.eWQDenizenFirst, null)), GlobalMembersBlackboard.s_dungeonDungeonRoomMonsterTable);
		blackboardDict.setObjectforKey(MonsterTable.generateStandardMonsterTable("WHERE id=209"), GlobalMembersBlackboard.s_dungeonObjectiveRoomMonsterTable);

		dungeonData.setObjectforKey(blackboardDict, "blackboard");
		
		dungeonData.setObjectforKey(NSNumber.numberWithInt(9), "required_rooms");
		// The branch count is fixed at 0 rather than drawn, so curviness takes the first value
		// after seeding; a draw of 8 gives 8 % 3 = 2.
		dungeonData.setObjectforKey(0, "dungeon_branches");
		dungeonData.setObjectforKey(RandomNumbers.NextNumber() % 3, "dungeon_curviness");
		
		NSMutableArray introRoomEventsArray = new NSMutableArray();
		introRoomEventsArray.addObject(em.getEventDictionary(415));
		dungeonData.setObjectforKey(introRoomEventsArray, "event_intro");
		
		// Room "6" has no blueprint and only discover events, 745 and then 313.
		NSMutableDictionary room6=new NSMutableDictionary();
		NSMutableArray eventArray = new NSMutableArray();
		eventArray.addObject(em.getEventDictionary(745));
		eventArray.addObject(em.getEventDictionary(313));
		room6.setObjectforKey(eventArray, "multi_event_on_discover");
		dungeonData.setObjectforKey(room6, "6");
		
		NSMutableDictionary room7=new NSMutableDictionary();
		room7.setObjectforKey("ska_objroom_02", "blueprint");

		// The final room's discover list runs 23 and then 428. Its second completion list sets
		// outro 429 and QS08_Completed before events 85 and 84.
		NSMutableArray eventArray9 = new NSMutableArray();
		eventArray9.addObject(em.getEventDictionary(23));
		eventArray9.addObject(em.getEventDictionary(428));
		room7.setObjectforKey(eventArray9, "multi_event_on_discover");
		
		NSMutableArray completionEvents1 = new NSMutableArray();
		completionEvents1.addObject(EventManager.it().getEventDictionary(26));				// clear the set room outro event for the next room
		room7.setObjectforKey(completionEvents1, "completionevents1");
		
		NSMutableArray completionEvents2 = new NSMutableArray();
		completionEvents2.addObject(GlobalMembersEventHelper.createSetOutroEvent(429));
		completionEvents2.addObject(GlobalMembersEventHelper.createSetPrerequisite("QS08_Completed", true));
		completionEvents2.addObject(EventManager.it().getEventDictionary(85));
		completionEvents2.addObject(EventManager.it().getEventDictionary(84));
		room7.setObjectforKey(completionEvents2, "completionevents2");

		dungeonData.setObjectforKey(room7, "final_room");
		
		NSMutableDictionary folder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_currentQuestInfo);
		folder.setObjectforKey(32, "current_quest_id");

		return dungeonData;
	}
}
