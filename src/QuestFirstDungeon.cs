/*
 * Builds and returns the blueprint dictionary for the first dungeon. It seeds the shared random
 * generator, then fills in the tile set, monster tables, room counts, layout values, intro events
 * and a final room. It also writes to two global blackboard folders, the transition folder and the
 * current-quest folder, so calling generateDeck changes shared state even if the returned
 * dictionary is discarded. The seed must be set before the curviness draw, since that value comes
 * from the seeded sequence.
 */
using System;

public class QuestFirstDungeon : QuestBlueprint
{
	public override NSMutableDictionary generateDeck(QuestMillSetup questSetup)
	{
		EventManager em = EventManager.it();
		NSMutableDictionary quest_blueprint = new NSMutableDictionary();

		// Use the number of 100ns intervals since January 1, 1601 (UTC)
		int seed = (int)System.DateTime.Now.ToFileTime();
		// The seed is fixed before any RandomNumbers draw below and is recorded under "seed", so
		// the blueprint carries the value its random draws came from.
		RandomNumbers.Seed(seed);
		quest_blueprint.setObjectforKey(seed, "seed");

		// turn on 'no event zone' by tagging this event as an outro event
		GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder).setObjectforKey( 0 ,"outro_event_id");
		// Both flags go into the same global transition folder, which is looked up once per write;
		// they stay there after this method returns.
		GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder).setObjectforKey( true ,"do_not_replay");

		//====================
		// Dungeon Configuration
		//====================
		quest_blueprint.setObjectforKey( WQTileSet.eWQTileSetOrcsGoblinsClassic ,"tile_set_id");

		// Monster Table
		NSMutableDictionary dungeon_content = new NSMutableDictionary();
		// These queries use floor level 0 and eWQDenizenFirst as the first denizen, not a level
		// derived from getMinimumLevelForQuest. The random and dungeon-room tables come from
		// identical queries but separate generateStandardMonsterTable calls.
		dungeon_content.setObjectforKey( MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(0,false,0,WQDenizen.eWQDenizenFirst,WQDenizen.eWQDenizenNone ,null)) ,GlobalMembersBlackboard.s_dungeonRandomMonsterTable);
		dungeon_content.setObjectforKey( MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(0,false,0,WQDenizen.eWQDenizenFirst,WQDenizen.eWQDenizenNone ,null)) ,GlobalMembersBlackboard.s_dungeonDungeonRoomMonsterTable);
		// The objective-room table is built from the fixed query ID 343 rather than from a level
		// and denizen query.
		dungeon_content.setObjectforKey( MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQueryFromID(343)) ,GlobalMembersBlackboard.s_dungeonObjectiveRoomMonsterTable) ;		// Blackboard
		quest_blueprint.setObjectforKey( dungeon_content ,"blackboard");

		// Multi-Level Properties
		quest_blueprint.setObjectforKey( NSNumber.numberWithInt(6) ,"required_rooms");
		quest_blueprint.setObjectforKey( 0, "dungeon_branches");
		// This is the only random layout value in this quest: the remainder of the next draw
		// divided by 3, so a draw of 7 stores 1. Branches stay fixed at 0.
		quest_blueprint.setObjectforKey( (int)(RandomNumbers.NextNumber() % 3) ,"dungeon_curviness");

		NSMutableArray event_intro_array = new NSMutableArray();
		event_intro_array.addObject(em.getEventDictionary(313));
		event_intro_array.addObject(em.getEventDictionary(586));
		// Intro events keep their insertion order. The third is built by createSetOutroEvent
		// rather than looked up from EventManager.
		event_intro_array.addObject(GlobalMembersEventHelper.createSetOutroEvent(589));
		quest_blueprint.setObjectforKey( event_intro_array, "event_intro");

		// Final Room
		NSMutableDictionary final_room = new NSMutableDictionary();
		final_room.setObjectforKey( "og_objroom_05" ,"blueprint");

		NSMutableArray final_room_events = new NSMutableArray();
		final_room_events.addObject(em.getEventDictionary(588));
		final_room_events.addObject(em.getEventDictionary(23));

		// The final room takes a list under multi_event_on_discover rather than a single
		// event_on_discover entry.
		final_room.setObjectforKey( final_room_events ,"multi_event_on_discover");

		NSMutableArray scheme1_events = new NSMutableArray();
		scheme1_events.addObject(EventManager.it().getEventDictionary(26));
		final_room.setObjectforKey( scheme1_events ,"completionevents1");

		NSMutableArray scheme2_events = new NSMutableArray();
		scheme2_events.addObject(EventManager.it().getEventDictionary(62));
		scheme2_events.addObject(EventManager.it().getEventDictionary(85));
		scheme2_events.addObject(EventManager.it().getEventDictionary(84));
		final_room.setObjectforKey( scheme2_events ,"completionevents2");
		quest_blueprint.setObjectforKey( final_room ,"final_room");

		NSMutableDictionary current_quest = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_currentQuestInfo);
		// Records quest id 0 in the global current-quest folder as part of generation, before the
		// blueprint is returned.
		current_quest.setObjectforKey(0, "current_quest_id");

		return quest_blueprint;
	}

}
