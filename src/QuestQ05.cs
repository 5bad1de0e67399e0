/*
 * Builds the blueprint for quest 2 on the snow tile set, with a fixed layout of one branch and
 * curviness 1, so the seed set at the start feeds no draws in this method. Monster tables are
 * scaled from one level below quest 2's minimum, and the objective table differs only by a true
 * second argument in its query. The final room runs two discover events and a second completion
 * list that includes a set-outro event. Generation also writes outro_event_id 0 to the transition
 * folder and quest id 2 to the current-quest folder.
 */
using System;

public class QuestQ05 : QuestBlueprint
{
	public override NSMutableDictionary generateDeck(QuestMillSetup questSetup)
	{
		EventManager em = EventManager.it();
		NSMutableDictionary quest_blueprint = new NSMutableDictionary();

		// Use the number of 100ns intervals since January 1, 1601 (UTC)
		int seed = (int)System.DateTime.Now.ToFileTime();
		RandomNumbers.Seed(seed);
		quest_blueprint.setObjectforKey(seed, "seed");

		//====================
		// Dungeon Configuration
		//====================

		// Get the minimum level of quest 2
		int quest_level = GlobalMembersQuestHelper.getMinimumLevelForQuest(2);
		// If quest 2's minimum level were 3, the tables would be built for level 2.
		int floor_level = quest_level - 1;

		// turn on 'no event zone' by tagging this event as an outro event
		GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder).setObjectforKey(0, "outro_event_id");

		quest_blueprint.setObjectforKey(WQTileSet.eWQTileSetOrcsGoblinsSnow, "tile_set_id");

		// Monster Table
		NSMutableDictionary dungeon_content = new NSMutableDictionary();

		dungeon_content.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(floor_level, false, 0, WQDenizen.eWQDenizenOrcsGoblins, WQDenizen.eWQDenizenNone, null)), GlobalMembersBlackboard.s_dungeonRandomMonsterTable);
		dungeon_content.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(floor_level, false, 0, WQDenizen.eWQDenizenOrcsGoblins, WQDenizen.eWQDenizenNone, null)), GlobalMembersBlackboard.s_dungeonDungeonRoomMonsterTable);
		// The objective table repeats the level query with the second argument true.
		dungeon_content.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(floor_level, true, 0, WQDenizen.eWQDenizenOrcsGoblins, WQDenizen.eWQDenizenNone, null)), GlobalMembersBlackboard.s_dungeonObjectiveRoomMonsterTable);

		// Blackboard
		quest_blueprint.setObjectforKey(dungeon_content, "blackboard");

		// Multi-Level Properties
		quest_blueprint.setObjectforKey(NSNumber.numberWithInt(7), "required_rooms");
		// Both layout values are constants here, unlike quests that take them mod 2 and mod 3 from
		// RandomNumbers.
		quest_blueprint.setObjectforKey(1, "dungeon_branches");
		quest_blueprint.setObjectforKey(1, "dungeon_curviness");

		NSMutableArray event_intro_array = NSMutableArray.arrayWithObjects(em.getEventDictionary(30), null);
		quest_blueprint.setObjectforKey(event_intro_array, "event_intro");

		// Final Room

		NSMutableDictionary final_room = new NSMutableDictionary();

		NSMutableArray final_room_events = new NSMutableArray();
		final_room_events.addObject(em.getEventDictionary(31));
		final_room_events.addObject(em.getEventDictionary(313));

		// Two discover events, 31 then 313, are kept in that order in a multi_event_on_discover
		// list.
		final_room.setObjectforKey(final_room_events, "multi_event_on_discover");

		final_room.setObjectforKey("og_objroom_01", "blueprint");

		NSMutableArray scheme1_events = new NSMutableArray();
		scheme1_events.addObject(EventManager.it().getEventDictionary(26));
		final_room.setObjectforKey(scheme1_events, "completionevents1");

		NSMutableArray scheme2_events = new NSMutableArray();
		scheme2_events.addObject(EventManager.it().getEventDictionary(62));
		// The set-outro event for 34 is second of four, and list order is preserved.
		scheme2_events.addObject(GlobalMembersEventHelper.createSetOutroEvent(34));
		scheme2_events.addObject(EventManager.it().getEventDictionary(85));
		scheme2_events.addObject(EventManager.it().getEventDictionary(84));

		final_room.setObjectforKey(scheme2_events, "completionevents2");
		quest_blueprint.setObjectforKey(final_room, "final_room");

		NSMutableDictionary current_quest = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_currentQuestInfo);
		// Quest id 2 matches the level lookup at the top.
		current_quest.setObjectforKey(2, "current_quest_id");

		return quest_blueprint;
	}
}
