using System;

// lays out a dungeon: the quest's blueprint class makes the layout, then the room deck is dealt from it
public class DungeonCreator
{
	public DungeonCreator()
	{
	}

	// the dungeon at a map location: its story quest, the region's black quest, or else the rumour mill's white quest
	public NSMutableDictionary createDungeonForLocation(int locationID)
	{
		int questID = GlobalMembersQuestHelper.getQuestForMapLocation(locationID);
		if (questID != 0)
		{
			string creatorClass = GlobalMembersQuestHelper.getQuestDungeonGeneratorClass(questID);
			if (!string.IsNullOrEmpty(creatorClass))
			{
				return createDungeonWithCreatorClass(creatorClass);
			}
		}

		for (WQMapRegion region = WQMapRegion.eWQMapRegionFirst; region < WQMapRegion.eWQMapRegionMax; ++region)
		{
			if (GlobalMembersQuestHelper.getBlackQuestMapLocation(region) != locationID)
			{
				continue;
			}
			string creatorClass = GlobalMembersQuestHelper.getBlackQuestDungeonGeneratorClass(region);
			if (!string.IsNullOrEmpty(creatorClass))
			{
				return createDungeonWithCreatorClass(creatorClass);
			}
		}

		// a dungeon the rumour mill has offered no quest for (a blue quest's) gets one made as the mill makes them
		NSMutableDictionary questDictionary = Adventure.it().getQuestGenerationStatus().getQuestSetupForLocation(locationID);
		if (questDictionary == null)
		{
			questDictionary = QuestMillSetup.createQuest(locationID);
		}
		return dealRoomDeck(createWhiteQuestLayout(locationID, questDictionary));
	}

	public NSMutableDictionary createDungeonWithCreatorClass(string creatorClass)
	{
		Type type = Type.GetType(creatorClass);
		if (type == null)
		{
			return null;
		}
		QuestBlueprint blueprint = (QuestBlueprint)Activator.CreateInstance(type);
		return dealRoomDeck(blueprint.generateDeck(null));
	}

	private NSMutableDictionary createWhiteQuestLayout(int locationID, NSMutableDictionary questDictionary)
	{
		QuestMillSetup questSetup = new QuestMillSetup(questDictionary);
		WQDenizen primaryDenizens = questSetup.getPrimaryDenizens();
		WQDenizen secondaryDenizens = (WQDenizen)questDictionary.objectForKey("secondary_denizens").intValue();
		WQTileSet tileSet = GlobalMembersRumourMillEnums.GetDungeonTileSet(locationID, primaryDenizens);
		int level = GlobalMembersRumourMillEnums.GetCorrectedAverageDungeonLevel(locationID, primaryDenizens);

		// no outro (a failed quest) until the objective room is won
		GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder).setObjectforKey(0, "outro_event_id");
		// no story quest (as the quest classes set theirs)
		GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_currentQuestInfo).setObjectforKey(0, "current_quest_id");

		NSMutableDictionary layout = new NSMutableDictionary();
		layout.setObjectforKey((int)tileSet, "tile_set_id");
		layout.setObjectforKey(GlobalMembersRumourMillEnums.GetDungeonRequiredRooms((DungeonSize)questDictionary.objectForKey("dungeon_size").intValue()), "required_rooms");
		layout.setObjectforKey(0, "dungeon_branches");
		layout.setObjectforKey((int)(RandomNumbers.NextNumber() % 3), "dungeon_curviness");

		NSMutableDictionary dungeonContent = new NSMutableDictionary();
		dungeonContent.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(level, false, 0, primaryDenizens, secondaryDenizens, null)), GlobalMembersBlackboard.s_dungeonRandomMonsterTable);
		dungeonContent.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(level, false, 0, primaryDenizens, secondaryDenizens, null)), GlobalMembersBlackboard.s_dungeonDungeonRoomMonsterTable);
		dungeonContent.setObjectforKey(MonsterTable.generateStandardMonsterTable(GlobalMembersRumourMillEnums.GetMonsterTableQuery(level, true, 0, primaryDenizens, WQDenizen.eWQDenizenNone, null)), GlobalMembersBlackboard.s_dungeonObjectiveRoomMonsterTable);
		layout.setObjectforKey(dungeonContent, "blackboard");

		// the objective room, with its monsters and the way out once they are beaten, as the story quests have it
		NSMutableDictionary finalRoom = new NSMutableDictionary();
		finalRoom.setObjectforKey(GlobalMembersRumourMillEnums.GetRandomObjectiveRoom(tileSet), "blueprint");
		finalRoom.setObjectforKey(EventManager.it().getEventDictionary(23), "event_on_discover");
		NSMutableArray scheme1Events = new NSMutableArray();
		scheme1Events.addObject(EventManager.it().getEventDictionary(26));
		finalRoom.setObjectforKey(scheme1Events, "completionevents1");
		NSMutableArray scheme2Events = new NSMutableArray();
		scheme2Events.addObject(EventManager.it().getEventDictionary(62));
		scheme2Events.addObject(GlobalMembersEventHelper.createSetOutroEvent(238));
		scheme2Events.addObject(EventManager.it().getEventDictionary(85));
		scheme2Events.addObject(EventManager.it().getEventDictionary(84));
		finalRoom.setObjectforKey(scheme2Events, "completionevents2");
		layout.setObjectforKey(finalRoom, "final_room");

		return layout;
	}

	// the layout's blackboard goes to the dungeon's blackboard folder and its rooms are dealt into "rooms"
	private NSMutableDictionary dealRoomDeck(NSMutableDictionary layout)
	{
		if (layout == null)
		{
			return null;
		}

		NSMutableDictionary content = (NSMutableDictionary)layout.objectForKey("blackboard");
		if (content != null)
		{
			GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder).addEntriesFromDictionary(content);
		}

		Dice dice = new Dice();
		DictionaryValueItem seed = layout.objectForKey("seed");
		dice.setSeed(seed != null ? seed.intValue() : (int)DateTime.Now.ToFileTime());
		NSMutableArray rooms = GlobalMembersDungeonHelper.generateRoomDeck(dice, layout);
		layout.setObjectforKey(rooms, "rooms");

		return layout;
	}
}
