// the blackboard: named folders of values that quests, events and the dungeon share; it lives in the adventure and is saved with the game
public static class GlobalMembersBlackboard
{
	// folders
	public static string s_dungeonFolder = "dungeon";
	public static string s_dungeonTransitionTempFolder = "dungeon_transition_temp";
	public static string s_currentQuestInfo = "current_quest_info";
	public static string s_eventGlobals = "event_globals";
	public static string s_eventTempFolder = "event_temp";
	public static string s_questsCompletedFolder = "quests_completed";
	public static string s_questStatusFolder = "quest_status";
	public static string s_settlementLocationEvents = "settlement_location_events";
	public static string s_legacyEventsAvailable = "legacy_events_available";
	public static string s_retiredWarriors = "retired_warriors";
	public static string s_deadWarriorsHardcore = "dead_warriors_hardcore";

	// keys of the monster tables a quest leaves in the dungeon folder
	public static string s_dungeonRandomMonsterTable = "random_monster_table";
	public static string s_dungeonDungeonRoomMonsterTable = "dungeon_room_monster_table";
	public static string s_dungeonObjectiveRoomMonsterTable = "objective_room_monster_table";

	// used while no adventure is running
	private static NSMutableDictionary s_blackboard = new NSMutableDictionary();

	public static NSMutableDictionary createNewAdventureBlackboard()
	{
		return new NSMutableDictionary();
	}

	public static NSMutableDictionary getBlackboard()
	{
		if (Adventure.isActive() && Adventure.it().getBlackboard() != null)
		{
			return Adventure.it().getBlackboard();
		}
		return s_blackboard;
	}

	public static NSMutableDictionary getBlackboardFolder(string folderName)
	{
		NSMutableDictionary blackboard = getBlackboard();
		NSMutableDictionary folder = (NSMutableDictionary)blackboard.objectForKey(folderName);
		if (folder == null)
		{
			folder = new NSMutableDictionary();
			blackboard.setObjectforKey(folder, folderName);
		}
		return folder;
	}

	public static void clearBlackboardFolder(string folderName)
	{
		getBlackboard().removeObjectForKey(folderName);
	}
}
