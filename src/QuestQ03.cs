/*
 * Builds the blueprint for quest 1: a seven-room orcs-and-goblins dungeon with level-based monster
 * tables, one intro event and a final room whose second completion list includes a set-outro
 * event. The objective table reuses the level query with its second argument set to true instead
 * of a fixed ID. Generation also writes outro_event_id 0 into the transition folder and quest id 1
 * into the current-quest folder. The seed is set before the two random layout draws so both come
 * from it.
 */
using System;


public class QuestQ03 : QuestBlueprint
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

		// Get the minimum level of quest 1
		int quest_level = GlobalMembersQuestHelper.getMinimumLevelForQuest(1);
		// Monster levels sit one below the quest's minimum level; a minimum of 1 would give floor
		// level 0.
		int floor_level = quest_level - 1;

		// turn on 'no event zone' by tagging this event as an outro event
		GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder).setObjectforKey(0, "outro_event_id");

		// Dungeon
		quest_blueprint.setObjectforKey( WQTileSet.eWQTileSetOrcsGoblinsClassic ,"tile_set_id");

		// Dungeon Monster Table
		NSMutableDictionary dungeon_content = new NSMutableDictionary();

		dungeon_content.setObjectforKey( MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(floor_level,false,0,WQDenizen.eWQDenizenOrcsGoblins,WQDenizen.eWQDenizenNone ,null)) ,GlobalMembersBlackboard.s_dungeonRandomMonsterTable);
		dungeon_content.setObjectforKey( MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(floor_level,false,0,WQDenizen.eWQDenizenOrcsGoblins,WQDenizen.eWQDenizenNone ,null)) ,GlobalMembersBlackboard.s_dungeonDungeonRoomMonsterTable);
		// The only difference from the two queries above is the second argument, true, which is
		// the objective room's query.
		dungeon_content.setObjectforKey( MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(floor_level,true,0,WQDenizen.eWQDenizenOrcsGoblins,WQDenizen.eWQDenizenNone ,null)) ,GlobalMembersBlackboard.s_dungeonObjectiveRoomMonsterTable);
		quest_blueprint.setObjectforKey( dungeon_content ,"blackboard");

		// Multi - Level Properties
		quest_blueprint.setObjectforKey( NSNumber.numberWithInt(7) ,"required_rooms");
		// Branches takes the first draw mod 2 and curviness the second mod 3. With draws 5 and 8,
		// they become 1 and 2.
		quest_blueprint.setObjectforKey( (int)(RandomNumbers.NextNumber() % 2) ,"dungeon_branches");
		quest_blueprint.setObjectforKey( (int)(RandomNumbers.NextNumber() % 3) ,"dungeon_curviness");

		// Initial events
		NSMutableArray event_intro_array = NSMutableArray.arrayWithObjects(em.getEventDictionary(7), null);
		quest_blueprint.setObjectforKey(event_intro_array, "event_intro");

		// On guard room events
		NSMutableDictionary quest_blueprintusArray = new NSMutableDictionary();

		// This dictionary is the final room, whatever its name suggests: it is stored under
		// "final_room" below.
		quest_blueprintusArray.setObjectforKey(em.getEventDictionary(23), "event_on_discover");

		quest_blueprintusArray.setObjectforKey("og_objroom_02", "blueprint");

		NSMutableArray completionevents1 = new NSMutableArray();
		completionevents1.addObject(EventManager.it().getEventDictionary(26));
		quest_blueprintusArray.setObjectforKey( completionevents1 ,"completionevents1");

		NSMutableArray completionevents2 = new NSMutableArray();
		completionevents2.addObject(EventManager.it().getEventDictionary(62));
		completionevents2.addObject(EventManager.it().getEventDictionary(24));
		// The set-outro event for 11 sits between 24 and 84. Array order is kept, so moving it
		// changes where it falls in the completion sequence.
		completionevents2.addObject(GlobalMembersEventHelper.createSetOutroEvent(11));
		completionevents2.addObject(EventManager.it().getEventDictionary(84));
		quest_blueprintusArray.setObjectforKey( completionevents2 ,"completionevents2");

		quest_blueprint.setObjectforKey( quest_blueprintusArray ,"final_room");
		NSMutableDictionary current_quest = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_currentQuestInfo) ;
		// Quest id 1 matches the level lookup at the top.
		current_quest.setObjectforKey( 1 ,"current_quest_id");

		return quest_blueprint;
	}
}
