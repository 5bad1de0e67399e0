/*
 * Produces the blueprint for quest 9: seed, tile set, level-based monster tables, room counts,
 * random layout, intro events and a final room. It also resets selected_toof_unit in the
 * event-globals folder to eWQWarriorNone and stores quest id 9 as the current quest. Unlike most
 * of the quest generators here, it writes no outro_event_id into the transition folder. The random
 * seed is set first so the branch and curviness draws that follow come from it.
 */
using System;

public class QuestQ02 : QuestBlueprint
{
	public override NSMutableDictionary generateDeck(QuestMillSetup questSetup)
	{
		EventManager em = EventManager.it();
		NSMutableDictionary quest_blueprint = new NSMutableDictionary();

		// Use the number of 100ns intervals since January 1, 1601 (UTC)
		int seed = (int)System.DateTime.Now.ToFileTime();
		RandomNumbers.Seed(seed);
		quest_blueprint.setObjectforKey( seed, "seed");

		//====================
		// Dungeon Configuration
		//====================

		// Get the minimum level of quest 9
		int quest_level = GlobalMembersQuestHelper.getMinimumLevelForQuest(9);
		int floor_level = quest_level - 1;

		NSMutableDictionary event_globals = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_eventGlobals);
		// Resets the stored unit to eWQWarriorNone on every generation, so a value left in the
		// event-globals folder does not survive into this quest's setup.
		event_globals.setObjectforKey(WQWarriorType.eWQWarriorNone, "selected_toof_unit");

		quest_blueprint.setObjectforKey(WQTileSet.eWQTileSetOrcsGoblinsClassic, "tile_set_id");

		// Dungeon Monster Table
		NSMutableDictionary dungeon_content = new NSMutableDictionary();

		// These queries pass eWQDenizenFirst as the second denizen, where the other quest
		// generators pass eWQDenizenNone.
		dungeon_content.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(floor_level, false, 0, WQDenizen.eWQDenizenOrcsGoblins, WQDenizen.eWQDenizenFirst, null)), GlobalMembersBlackboard.s_dungeonRandomMonsterTable);
		dungeon_content.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(floor_level, false, 0, WQDenizen.eWQDenizenOrcsGoblins, WQDenizen.eWQDenizenFirst, null)), GlobalMembersBlackboard.s_dungeonDungeonRoomMonsterTable);
		// The objective-room table comes from the fixed query ID 179.
		dungeon_content.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQueryFromID(179)), GlobalMembersBlackboard.s_dungeonObjectiveRoomMonsterTable);

		quest_blueprint.setObjectforKey(dungeon_content, "blackboard");

		// Multi-Level Properties
		quest_blueprint.setObjectforKey(NSNumber.numberWithInt(5), "required_rooms");
		// Five rooms are required. Branches and curviness are the remainders mod 2 and mod 3 of
		// two successive draws, taken in this order.
		quest_blueprint.setObjectforKey(RandomNumbers.NextNumber() % 2, "dungeon_branches");
		quest_blueprint.setObjectforKey(RandomNumbers.NextNumber() % 3, "dungeon_curviness");

		// Two intro events, 214 then 213, are kept in that order.
		NSMutableArray event_intro_array = NSMutableArray.arrayWithObjects(em.getEventDictionary(214), em.getEventDictionary(213), null);
		quest_blueprint.setObjectforKey(event_intro_array, "event_intro");

		// Final Room
		NSMutableDictionary final_room = new NSMutableDictionary();

		final_room.setObjectforKey(EventManager.it().getEventDictionary(23), "event_on_discover");
		final_room.setObjectforKey("og_objroom_09", "blueprint");

		NSMutableArray scheme1_events = new NSMutableArray();
		scheme1_events.addObject(EventManager.it().getEventDictionary(26));
		final_room.setObjectforKey(scheme1_events, "completionevents1");

		NSMutableArray scheme2_events = new NSMutableArray();
		scheme2_events.addObject(em.getEventDictionary(218));
		// Completion scheme 2 holds only one event here.
		final_room.setObjectforKey(scheme2_events, "completionevents2");
		quest_blueprint.setObjectforKey(final_room, "final_room");

		NSMutableDictionary current_quest = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_currentQuestInfo);
		current_quest.setObjectforKey(9, "current_quest_id");

		return quest_blueprint;
	}
}
