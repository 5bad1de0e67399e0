/*
 * Builds the blueprint for quest 10 with a fixed layout and a branching structure. A junction room
 * carries its own branch ending in a nested final room, while the top-level final room ends the
 * main path. Monster tables come from a query with level -1 and the "Q04" argument, and the
 * objective table comes from a literal query clause. The seed is still set and stored, but nothing
 * in this method draws from RandomNumbers afterwards. Generation writes outro_event_id 0 to the
 * transition folder and quest id 10 to the current-quest folder.
 */
using System;

public class QuestQ04 : QuestBlueprint
{
	public override NSMutableDictionary generateDeck(QuestMillSetup questSetup)
	{
		EventManager em = EventManager.it();
		NSMutableDictionary quest_blueprint = new NSMutableDictionary();

		// Use the number of 100ns intervals since January 1, 1601 (UTC)
		int seed = (int)System.DateTime.Now.ToFileTime();
		RandomNumbers.Seed(seed);
		quest_blueprint.setObjectforKey(seed, "seed");

		// turn on 'no event zone' by tagging this event as an outro event
		GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder).setObjectforKey( 0 ,"outro_event_id");

		//====================
		// Dungeon Configuration
		//====================
		quest_blueprint.setObjectforKey( WQTileSet.eWQTileSetOrcsGoblinsMoss ,"tile_set_id");

		// Monster Table
		NSMutableDictionary dungeon_content = new NSMutableDictionary();

		// Unlike the level-based quests, this query passes -1 as the level, eWQDenizenNone for
		// both denizens and "Q04" as the last argument. getMinimumLevelForQuest is never called in
		// this method.
		dungeon_content.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(-1, false, 0, WQDenizen.eWQDenizenNone, WQDenizen.eWQDenizenNone, "Q04")), GlobalMembersBlackboard.s_dungeonRandomMonsterTable);

		dungeon_content.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(-1, false, 0, WQDenizen.eWQDenizenNone, WQDenizen.eWQDenizenNone, "Q04")), GlobalMembersBlackboard.s_dungeonDungeonRoomMonsterTable);

		// The objective table gets a literal clause, WHERE id=184, passed straight to
		// generateStandardMonsterTable instead of a query built by GetMonsterTableQueryFromID.
		dungeon_content.setObjectforKey(MonsterTable.generateStandardMonsterTable("WHERE id=184"), GlobalMembersBlackboard.s_dungeonObjectiveRoomMonsterTable);


		// Blackboard
		quest_blueprint.setObjectforKey(dungeon_content, "blackboard");

		// Multi-Level Properties
		quest_blueprint.setObjectforKey(NSNumber.numberWithInt(7), "required_rooms");
		// Branches and curviness are both fixed at 0, so no layout value here depends on the seed.
		quest_blueprint.setObjectforKey(0, "dungeon_branches");
		quest_blueprint.setObjectforKey(0, "dungeon_curviness");

		NSMutableArray event_intro_array = NSMutableArray.arrayWithObjects(em.getEventDictionary(240), null);
		quest_blueprint.setObjectforKey(event_intro_array, "event_intro");

		// Junction Room
		NSMutableDictionary junction_room = new NSMutableDictionary();

		// The junction's branch has a branch_size of 1 and is not a dead end. What lies at its end
		// is set through branch_dictionary below.
		junction_room.setObjectforKey("q04_junction", "blueprint");
		junction_room.setObjectforKey(1, "branch_size");
		junction_room.setObjectforKey(0, "dead_end");

		NSMutableArray junction_guard_events = new NSMutableArray();
		junction_guard_events.addObject(em.getEventDictionary(242));
		junction_room.setObjectforKey(junction_guard_events, "multi_event_on_discover");


		NSMutableDictionary final_room_item = new NSMutableDictionary();
		// This is the inner blueprint for the branch: one required room, ending in its own final
		// room.
		final_room_item.setObjectforKey(1, "required_rooms");

		NSMutableDictionary final_room = new NSMutableDictionary();
		// This nested final room belongs to the branch and is separate from the main-path final
		// room built later.
		final_room.setObjectforKey("og_objroom_04", "blueprint");
		// Final Room
		NSMutableArray final_room_events = new NSMutableArray();
		final_room_events.addObject(em.getEventDictionary(23));
		final_room.setObjectforKey(final_room_events, "multi_event_on_discover");

		NSMutableArray scheme2_events1 = new NSMutableArray();
		scheme2_events1.addObject(EventManager.it().getEventDictionary(26));
		final_room.setObjectforKey(scheme2_events1, "completionevents1");


		NSMutableArray scheme2_events = new NSMutableArray();
		scheme2_events.addObject(EventManager.it().getEventDictionary(390));
		// The branch's completion scheme 2 has the single event 390.
		final_room.setObjectforKey(scheme2_events, "completionevents2");

		final_room_item.setObjectforKey(final_room, "final_room");

		junction_room.setObjectforKey(final_room_item, "branch_dictionary");

		// The junction is stored under the key "5" in the top-level blueprint, next to the named
		// settings.
		quest_blueprint.setObjectforKey(junction_room, "5");

		// On guard room events
		NSMutableDictionary quest_blueprintusArray = new NSMutableDictionary();
		// This is the main-path final room, stored under the top-level "final_room" key. It uses
		// og_objroom_05, while the branch ends in og_objroom_04.
		quest_blueprintusArray.setObjectforKey("og_objroom_05", "blueprint");
		quest_blueprintusArray.setObjectforKey(em.getEventDictionary(23), "event_on_discover");

		NSMutableArray scheme1_events = new NSMutableArray();
		scheme1_events.addObject(EventManager.it().getEventDictionary(26));
		quest_blueprintusArray.setObjectforKey(scheme1_events, "completionevents1");


		// Scheme 2 on the main path opens with event 244 before the 62, 85, 84 run.
		NSMutableArray guard_scheme2_events = new NSMutableArray();
		guard_scheme2_events.addObject(EventManager.it().getEventDictionary(244));
		guard_scheme2_events.addObject(EventManager.it().getEventDictionary(62));
		guard_scheme2_events.addObject(EventManager.it().getEventDictionary(85));
		guard_scheme2_events.addObject(EventManager.it().getEventDictionary(84));

		quest_blueprintusArray.setObjectforKey(guard_scheme2_events, "completionevents2");

		quest_blueprint.setObjectforKey(quest_blueprintusArray, "final_room");

		NSMutableDictionary current_quest = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_currentQuestInfo);
		// Stores 10 as the current quest id. No level lookup in this method needs to match it.
		current_quest.setObjectforKey(10, "current_quest_id");

		return quest_blueprint;
	}
}
