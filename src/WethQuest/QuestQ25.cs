/*
 * Builds the settings map for an orc-and-goblin dungeon for quest id 35 whose final room depends
 * on the current party. generateDeck seeds RandomNumbers from the clock, then scores the four
 * dungeon-party slots toward a fire, ice or lair theme and picks the best-scoring theme. That one
 * choice drives the tile set, the objective-room monster table, one discover event and the final
 * room's blueprint. Monster levels come from the quest's minimum level. The finished map is
 * returned, while the quest id and a reset outro id are written to shared blackboard folders.
 */
using System;
using UnityEngine;

public class QuestQ25 : QuestBlueprint {

	public QuestQ25()
	{

	}

	public override NSMutableDictionary generateDeck(QuestMillSetup questSetup)
	{
		EventManager eventManager = EventManager.it ();
		NSMutableDictionary blueprintToModifierMap = new NSMutableDictionary ();

		// set seed
		int seed = ( int ) DateTime.Now.ToFileTime ();
		RandomNumbers.Seed ( seed );
		blueprintToModifierMap.setObjectforKey ( seed, "seed" );

		GlobalMembersBlackboard.getBlackboardFolder ( GlobalMembersBlackboard.s_dungeonTransitionTempFolder ).setObjectforKey ( NSNumber.numberWithInt ( 0 ), "outro_event_id" );

		// determine theme
		// be smart about this and rate the players preference between fire, ice, and lair. 
		// assign it to be used by this dungeon
		int zoneToGenerateFrom = GlobalMembersQuestHelper.getMinimumLevelForQuest ( 35 );
		// difficulty is one below the quest's minimum level; for example, a minimum of 4 gives
		// monster tables queried at level 3. The same value feeds both standard monster tables
		// below.
		int difficulty = zoneToGenerateFrom - 1;

		// Fire is the fallback: it stays selected when every score is 0, for instance when no
		// party slot holds a warrior type listed in the switch.
		Q25ObjectiveRoom selectFinalBossRoomTheme = Q25ObjectiveRoom.eQ25Fire;

		int fireScore = 0;
		int iceScore = 0;
		int lairScore = 0;
		// Each of the four party slots adds points to all three scores by its warrior type, and
		// types without a case add nothing. Example: ArchMage, BrightWizard, DwarfIronbreaker and
		// ElfWaywatcher give fire 2+3+10+5=20, ice 10+10+3+7=30 and lair 2+3+2+10=17, so ice is
		// chosen.
		for ( int index = 0; index < 4; ++index )
		{
			switch ( Adventure.it ().getParty ().getCurrentDungeonParty ( index ) )
			{
				case WQWarriorType.eWQWarriorArchMage:
				{
					fireScore += 2;
					iceScore += 10;
					lairScore += 2;
					break;
				}
				case WQWarriorType.eWQWarriorBrightWizard:
				{
					fireScore += 3;
					iceScore += 10;
					lairScore += 3;
					break;
				}
				case WQWarriorType.eWQWarriorDwarfIronbreaker:
				{
					fireScore += 10;
					iceScore += 3;
					lairScore += 2;
					break;
				}
				case WQWarriorType.eWQWarriorDwarfTrollslayer:
				{
					fireScore += 7;
					iceScore += 4;
					lairScore += 4;
					break;
				}
				case WQWarriorType.eWQWarriorElfWaywatcher:
				{
					fireScore += 5;
					iceScore += 7;
					lairScore += 10;
					break;
				}
				case WQWarriorType.eWQWarriorGreyWizard:
				{
					fireScore += 2;
					iceScore += 10;
					lairScore += 3;
					break;
				}
				case WQWarriorType.eWQWarriorFirst:
				{
					fireScore += 10;
					iceScore += 2;
					lairScore += 5;
					break;
				}
				case WQWarriorType.eWQWarriorOgreIrongut:
				{
					fireScore += 10;
					iceScore += 1;
					lairScore += 1;
					break;
				}
				case WQWarriorType.eWQWarriorShadowWarrior:
				{
					fireScore += 4;
					iceScore += 4;
					lairScore += 10;
					break;
				}
				case WQWarriorType.eWQWarriorWarriorPriest:
				{
					fireScore += 4;
					iceScore += 2;
					lairScore += 7;
					break;
				}
				case WQWarriorType.eWQWarriorWitchHunter:
				{
					fireScore += 5;
					iceScore += 5;
					lairScore += 8;
					break;
				}
			}
		}

		int bestScore = 0;

		// Walks the themes from eQ25Fire up to eNumValues and keeps the highest score. Because
		// bestScore starts at 0 and the test is strict, a theme needs a positive score to be
		// chosen. A tie keeps the theme reached first, so with fire and ice both at 20, fire is
		// kept.
		for ( Q25ObjectiveRoom theme = Q25ObjectiveRoom.eQ25Fire; theme < Q25ObjectiveRoom.eNumValues; ++theme ) 
		{
			int score = 0;
			switch( theme ) 
			{
			case Q25ObjectiveRoom.eQ25Fire:
			{
				score = fireScore;
				break;
			}
			case Q25ObjectiveRoom.eQ25Ice:
			{
				score = iceScore;
				break;
			}
			case Q25ObjectiveRoom.eQ25Lair:
			{
				score = lairScore;
				break;
			}
			}

			if( bestScore < score ) 
			{
				bestScore = score;
				selectFinalBossRoomTheme = theme;
			}
		}

		// Fire maps to the fire tile set, ice to snow and lair to classic. The default case also
		// gives classic.
		switch( selectFinalBossRoomTheme ) 
		{
		case Q25ObjectiveRoom.eQ25Fire:
		{
			blueprintToModifierMap.setObjectforKey ( WQTileSet.eWQTileSetOrcsGoblinsFire, "tile_set_id" );
			break;
		}
		case Q25ObjectiveRoom.eQ25Ice:
		{
			blueprintToModifierMap.setObjectforKey ( WQTileSet.eWQTileSetOrcsGoblinsSnow, "tile_set_id" );
			break;
		}
		case Q25ObjectiveRoom.eQ25Lair:
		{
			blueprintToModifierMap.setObjectforKey ( WQTileSet.eWQTileSetOrcsGoblinsClassic, "tile_set_id" );
			break;
		}
		default:
		{
			blueprintToModifierMap.setObjectforKey ( WQTileSet.eWQTileSetOrcsGoblinsClassic, "tile_set_id" );
			break;
		}
		}

		//setup blackboard
		NSMutableDictionary blackboard = new NSMutableDictionary ();
		// The random and dungeon-room tables use the same query: orcs and goblins at the computed
		// difficulty with no second denizen.
		blackboard.setObjectforKey ( MonsterTable.generateStandardMonsterTable ( GlobalMembersRumourMillEnums.GetMonsterTableQuery ( difficulty, false, 0, WQDenizen.eWQDenizenOrcsGoblins, WQDenizen.eWQDenizenNone, null ) ), GlobalMembersBlackboard.s_dungeonRandomMonsterTable );
		blackboard.setObjectforKey ( MonsterTable.generateStandardMonsterTable ( GlobalMembersRumourMillEnums.GetMonsterTableQuery ( difficulty, false, 0, WQDenizen.eWQDenizenOrcsGoblins, WQDenizen.eWQDenizenNone, null ) ), GlobalMembersBlackboard.s_dungeonDungeonRoomMonsterTable );
		blackboard.setObjectforKey ( MonsterTable.generateStandardMonsterTable ( GlobalMembersRumourMillEnums.GetMonsterTableQueryFromID ( 1042 ) ), GlobalMembersBlackboard.s_dungeonObjectiveRoomMonsterTable);
		// The objective-room monster table follows the theme. Fire and ice both use query id 1044,
		// lair uses 1029, and the default uses 1044.
		switch ( selectFinalBossRoomTheme ) 
		{
		case Q25ObjectiveRoom.eQ25Fire:
		{
			blackboard.setObjectforKey ( MonsterTable.generateStandardMonsterTable ( GlobalMembersRumourMillEnums.GetMonsterTableQueryFromID ( 1044 ) ), GlobalMembersBlackboard.s_dungeonObjectiveRoomMonsterTable );
			break;
		}
		case Q25ObjectiveRoom.eQ25Ice:
		{
			blackboard.setObjectforKey ( MonsterTable.generateStandardMonsterTable ( GlobalMembersRumourMillEnums.GetMonsterTableQueryFromID ( 1044 ) ), GlobalMembersBlackboard.s_dungeonObjectiveRoomMonsterTable );
			break;
		}
		case Q25ObjectiveRoom.eQ25Lair:
		{
			blackboard.setObjectforKey ( MonsterTable.generateStandardMonsterTable ( GlobalMembersRumourMillEnums.GetMonsterTableQueryFromID ( 1029 ) ), GlobalMembersBlackboard.s_dungeonObjectiveRoomMonsterTable );
			break;
		}
		default:
		{
			blackboard.setObjectforKey ( MonsterTable.generateStandardMonsterTable ( GlobalMembersRumourMillEnums.GetMonsterTableQueryFromID ( 1044 ) ), GlobalMembersBlackboard.s_dungeonObjectiveRoomMonsterTable );
			break;
		}
		}
		blueprintToModifierMap.setObjectforKey ( blackboard, "blackboard" );

		// set up require room count
		blueprintToModifierMap.setObjectforKey ( 7, "required_rooms");

		// setup branching
		blueprintToModifierMap.setObjectforKey ( 2, "dungeon_branches" );
		// Unlike the Skaven quests, which draw branches and curviness from RandomNumbers, this
		// dungeon fixes 2 branches and curviness 1. It also passes required_rooms as a plain int
		// rather than an NSNumber.
		blueprintToModifierMap.setObjectforKey ( 1, "dungeon_curviness" );

		// add intro event
		NSMutableArray introEvent = NSMutableArray.arrayWithObjects ( new object[] { eventManager.getEventDictionary ( 1290 ), null } );
		blueprintToModifierMap.setObjectforKey ( introEvent, "event_intro" );

		//add blueprint room and event
		NSMutableDictionary roomToEventsMap = new NSMutableDictionary();
		// The final room's discover list always starts with events 313 and 23. It then appends one
		// theme event: 1291 for fire and default, 1292 for ice, 1293 for lair.
		NSMutableArray multiEventOnDiscover = new NSMutableArray();
		multiEventOnDiscover.addObject(eventManager.getEventDictionary(313));
		multiEventOnDiscover.addObject(eventManager.getEventDictionary(23));
		switch ( selectFinalBossRoomTheme ) 
		{
		case Q25ObjectiveRoom.eQ25Fire:
		{
			multiEventOnDiscover.addObject(eventManager.getEventDictionary(1291));
			break;
		}
		case Q25ObjectiveRoom.eQ25Ice:
		{
			multiEventOnDiscover.addObject(eventManager.getEventDictionary(1292));
			break;
		}
		case Q25ObjectiveRoom.eQ25Lair:
		{
			multiEventOnDiscover.addObject(eventManager.getEventDictionary(1293));
			break;
		}
		default:
		{
			multiEventOnDiscover.addObject(eventManager.getEventDictionary(1291));
			break;
		}
		}
		roomToEventsMap.setObjectforKey ( multiEventOnDiscover, "multi_event_on_discover" );
		// The blueprint per theme is og_firechasm_01 for fire and default, og_objroom_01 for ice,
		// and og_objroom_03 for lair.
		switch ( selectFinalBossRoomTheme ) 
		{
		case Q25ObjectiveRoom.eQ25Fire:
		{
			roomToEventsMap.setObjectforKey ( "og_firechasm_01", "blueprint" );
			break;
		}
		case Q25ObjectiveRoom.eQ25Ice:
		{
			roomToEventsMap.setObjectforKey ( "og_objroom_01", "blueprint" );
			break;
		}
		case Q25ObjectiveRoom.eQ25Lair:
		{
			roomToEventsMap.setObjectforKey ( "og_objroom_03", "blueprint" );
			break;
		}
		default:
		{
			roomToEventsMap.setObjectforKey ( "og_firechasm_01", "blueprint" );
			break;
		}
		}
		NSMutableArray completionEvents = new NSMutableArray();
		completionEvents.addObject(EventManager.it().getEventDictionary(26));
		roomToEventsMap.setObjectforKey(completionEvents, "completionevents1");

		// The second completion list runs event 1294, a createReceiveItemEvent built from 1063, an
		// outro set to 1295, then 85 and 84, in that order.
		NSMutableArray scenario2CompletionEvent = new NSMutableArray();
		scenario2CompletionEvent.addObject(EventManager.it().getEventDictionary(1294));
		scenario2CompletionEvent.addObject(GlobalMembersEventHelper.createReceiveItemEvent(1063));
		scenario2CompletionEvent.addObject ( GlobalMembersEventHelper.createSetOutroEvent ( 1295 ) );
		scenario2CompletionEvent.addObject(EventManager.it().getEventDictionary(85));
		scenario2CompletionEvent.addObject(EventManager.it().getEventDictionary(84));
		roomToEventsMap.setObjectforKey(scenario2CompletionEvent, "completionevents2");
		// No indexed rooms are added in this quest; the themed room is the only room entry and
		// goes under final_room.
		blueprintToModifierMap.setObjectforKey(roomToEventsMap, "final_room");


		// set current quest id and save quest dungeon data blackboard
		NSMutableDictionary saveBlackboard = GlobalMembersBlackboard.getBlackboardFolder ( GlobalMembersBlackboard.s_currentQuestInfo );
		// Quest id 35 matches the id passed to getMinimumLevelForQuest at the top of the method.
		saveBlackboard.setObjectforKey( 35, "current_quest_id" );

		return blueprintToModifierMap;
	}
}
