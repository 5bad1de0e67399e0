/// <summary>
/// Builds the settings map for a six-room Skaven dungeon for quest id 25. generateDeck seeds
/// RandomNumbers, derives monster levels from the quest's minimum level, and fixes the
/// objective-room monsters to condition id 193. It draws branches and curviness from the seeded
/// generator and adds an intro event and a final room before returning the map. It also resets
/// outro_event_id in the transition folder and stores quest id 25 in the quest-info folder.
/// </summary>
public class QuestQS03 : QuestBlueprint
{
	public QuestQS03()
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
		GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder).setObjectforKey(NSNumber.numberWithInt(0), "outro_event_id");
		blueprintToModifierMap.setObjectforKey(WQTileSet.eWQTileSetSkaven, "tile_set_id");
		// setup blackboard
		NSMutableDictionary blackboard = new NSMutableDictionary();
		int minimumLevelForQuest = GlobalMembersQuestHelper.getMinimumLevelForQuest(25);
		int difficulty = minimumLevelForQuest - 1;
		// For example, minimum level 5 gives difficulty 4, a dungeon-room table at 4 and a random
		// table at 3. A difficulty of 0 or below is used unchanged for both tables.
		int zoneToGenerateFrom = difficulty > 0 ? difficulty - 1 : difficulty;
		blackboard.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(zoneToGenerateFrom, false, 0, WQDenizen.eWQDenizenSkaven, WQDenizen.eWQDenizenNone, null)), GlobalMembersBlackboard.s_dungeonRandomMonsterTable);
		blackboard.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(difficulty, false, 0, WQDenizen.eWQDenizenSkaven, WQDenizen.eWQDenizenNone, null)), GlobalMembersBlackboard.s_dungeonDungeonRoomMonsterTable);
		// Objective-room monsters come from the literal condition string WHERE id=193.
		blackboard.setObjectforKey(MonsterTable.generateStandardMonsterTable("WHERE id=193"), GlobalMembersBlackboard.s_dungeonObjectiveRoomMonsterTable);
		blueprintToModifierMap.setObjectforKey(blackboard, "blackboard");
		// set up require room count
		blueprintToModifierMap.setObjectforKey(NSNumber.numberWithInt(6), "required_rooms");
		// setup branching
		blueprintToModifierMap.setObjectforKey(RandomNumbers.NextNumber() % 2, "dungeon_branches");
		// Both draws follow Seed. For non-negative draws, branches is 0 or 1 and curviness is 0, 1
		// or 2.
		blueprintToModifierMap.setObjectforKey(RandomNumbers.NextNumber() % 3, "dungeon_curviness");
		// add intro event
		NSMutableArray introEvent = new NSMutableArray();
		introEvent.addObject(eventManager.getEventDictionary(361));
		blueprintToModifierMap.setObjectforKey(introEvent, "event_intro");
		// add bosss room and event
		NSMutableDictionary finalRoom = new NSMutableDictionary();
		NSMutableArray roomFinalBossEvent = new NSMutableArray();
		// The final room discovers three events in order: 362, 366, then 23.
		roomFinalBossEvent.addObject(eventManager.getEventDictionary(362));
		roomFinalBossEvent.addObject(eventManager.getEventDictionary(366));
		roomFinalBossEvent.addObject(eventManager.getEventDictionary(23));
		finalRoom.setObjectforKey(roomFinalBossEvent, "multi_event_on_discover");
		finalRoom.setObjectforKey("ska_objroom_03", "blueprint");
		NSMutableArray finalCompletionEvent = new NSMutableArray();
		finalCompletionEvent.addObject(EventManager.it().getEventDictionary(26));
		finalRoom.setObjectforKey(finalCompletionEvent, "completionevents1");
		NSMutableArray finalCompletionEvent2 = new NSMutableArray();
		// Unlike QS02, the outro (363) is queued first in completionevents2, ahead of 85 and 84.
		finalCompletionEvent2.addObject(GlobalMembersEventHelper.createSetOutroEvent(363));
		finalCompletionEvent2.addObject(EventManager.it().getEventDictionary(85));
		finalCompletionEvent2.addObject(EventManager.it().getEventDictionary(84));
		finalRoom.setObjectforKey(finalCompletionEvent2, "completionevents2");
		blueprintToModifierMap.setObjectforKey(finalRoom, "final_room");
		// set current quest id and save quest dungeon data blackboard
		NSMutableDictionary saveBlackboard = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_currentQuestInfo);
		saveBlackboard.setObjectforKey(25, "current_quest_id");
		return blueprintToModifierMap;
	}
}
