/*
 * Reads quest definitions from the Quests and QuestsBlack tables and keeps per-player quest state
 * in two blackboard folders, one for status numbers and one for completion flags. Ordinary quests
 * are keyed by their ID as a string, and each region's black quest by "Black_" followed by the
 * region number, so both kinds share the folders without clashing. Region progress is measured
 * against hard-coded quest lists in getQuestIDArrayForRegion, and isBlackQuestToBeShown combines
 * those counts with stored black quest statuses to pick at most one region. Most database getters
 * return 0 or null unless exactly one row matches.
 */
using System;
using UnityEngine;

public static class GlobalMembersQuestHelper
{
	public static WQQuestStatus getQuestStatus(int questID)
	{
		var questStatusBlackboard = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_questStatusFolder);
		var questStatus = questStatusBlackboard.objectForKey(ExtensionMethods.Extensions.stringValue((NSNumber.numberWithInt(questID))));

		if(questStatus == null)
		{
			// A quest with no stored status counts as undiscovered.
			return WQQuestStatus.eWQQuestStatusUndiscovered;
		}

		return (WQQuestStatus)questStatus.intValue();
	}

	public static string getQuestStatusString(int questID)
	{
		var status = getQuestStatus(questID);
		switch(status)
		{
			case WQQuestStatus.eWQQuestStatusDiscovered:
			{
				return "QUEST_STATE_DISCOVERED";
			}
			case WQQuestStatus.eWQQuestStatusStarted:
			{
				return "QUEST_STATE_STARTED";
			}
			case WQQuestStatus.eWQQuestStatusFailed:
			{
				return "QUEST_STATE_FAILED";
			}
			case WQQuestStatus.eWQQuestStatusCompleted:
			{
				return "QUEST_STATE_COMPLETED";
			}
		}


		// Undiscovered and any value without a case fall through to null, so callers must handle a
		// null key.
		return null;
	}

	public static void setQuestStatus(int questID, WQQuestStatus status)
	{
		var questStatusBlackboard = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_questStatusFolder);
		questStatusBlackboard.setObjectforKey(NSNumber.numberWithInt((int)status), ExtensionMethods.Extensions.stringValue(NSNumber.numberWithInt(questID)));
	}

	public static bool isQuestComplete(int questID)
	{
		var questsCompleteBlackboard = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_questsCompletedFolder);
		var questComplete = questsCompleteBlackboard.objectForKey(ExtensionMethods.Extensions.stringValue((NSNumber.numberWithInt(questID))));

		if(questComplete == null)
		{
			return false;
		}

		return questComplete.boolValue();
	}

	/// <summary>
	/// One-way: once a quest is flagged complete, later calls return early, so the flag cannot be
	/// cleared and the achievement event fires at most once per quest. A stored false can still be
	/// replaced by true.
	/// </summary>
	public static void setQuestCompleteFlag(int questID, bool isComplete)
	{
		if(isQuestComplete(questID))
		{
			return;
		}

		var questsCompleteBlackboard = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_questsCompletedFolder);
		questsCompleteBlackboard.setObjectforKey(NSNumber.numberWithBool(isComplete), ExtensionMethods.Extensions.stringValue(NSNumber.numberWithInt(questID)));

		if(isComplete)
		{
			AchievementManager.it().eventTriggered(eAchievementEvent.eQuestCompleted, questID);
		}
	}

	public static NSMutableArray getQuestsHostedAtSettlement(int settlementID)
	{
		NSMutableArray questsHosted = new NSMutableArray();
		string query = NSString.stringWithFormat("SELECT id FROM Quests WHERE associated_settlement_id=%i", settlementID);
		var queryResult = new SQLResult(Database.it().queryDatabase(query));
		for(int i = 0; i < queryResult.getRowCount(); ++i)
		{
			int questID = queryResult.intForColumn(i, "id");
			questsHosted.addObject(questID);
		}
		return questsHosted;
	}

	public static int getHighestQuestTier(int settlementID)
	{
		NSMutableArray questsHosted = getQuestsHostedAtSettlement(settlementID);
		//Face it, no one was ever going to have this many tiers!
		int maxTier = -999;

		foreach(var qh in questsHosted)
		{
			// Each hosted quest costs a separate tier query; with no hosted quests the loop never
			// runs and -999 is returned.
			int quest = getQuestTier(ExtensionMethods.Extensions.intValue(qh));
			if(quest > maxTier)
			{
				maxTier = quest;
			}
		}

		return maxTier;
	}

	public static int getMapLocationForQuest(int questID)
	{
		string query = NSString.stringWithFormat("SELECT map_location_id FROM Quests WHERE id=%i", questID);
		var result = new SQLResult(Database.it().queryDatabase(query));

		// Zero matching rows and several matching rows both give 0.
		if(result.getRowCount() != 1)
		{
			//Quest Data must be missing
			return 0;
		}

		int questLocationID = result.intForColumnIndex(0, 0);

		return questLocationID;
	}

	public static int getMinimumLevelForQuest(int questID)
	{
		string query = NSString.stringWithFormat("SELECT minimum_level FROM Quests WHERE id=%i", questID);
		var result = new SQLResult(Database.it().queryDatabase(query));

		if(result.getRowCount() != 1)
		{
			//Quest Data must be missing
			return 0;
		}

		int questMinLevel = result.intForColumnIndex(0, 0);

		return questMinLevel;
	}

	public static int getQuestForMapLocation(int mapLocationID)
	{
		string query = NSString.stringWithFormat("SELECT id FROM Quests WHERE map_location_id=%i", mapLocationID);
		var result = new SQLResult(Database.it().queryDatabase(query));

		// A map location that hosts more than one quest also gives 0 rather than the first match.
		if(result.getRowCount() != 1)
		{
			//Quest Data must be missing
			return 0;
		}

		int questID = result.intForColumn(0, "id");

		return questID;
	}

	public static string getQuestDungeonGeneratorClass(int questID)
	{
		string query = NSString.stringWithFormat("SELECT dungeon_generator FROM Quests WHERE id=%i", questID);
		var result = new SQLResult(Database.it().queryDatabase(query));

		if(result.getRowCount() != 1)
		{
			//Quest Data must be missing
			return null;
		}

		var questDungeonGen = result.stringForColumnIndex(0, 0);

		return questDungeonGen;
	}

	public static string getQuestName(int questID)
	{
		string query = NSString.stringWithFormat("SELECT display_name FROM Quests WHERE id=%i", questID);
		var result = new SQLResult(Database.it().queryDatabase(query));

		// Reads row 0 with no row-count check.
		return result.stringForColumnIndex(0, 0);
	}

	public static int getQuestTier(int questID)
	{
		string query = NSString.stringWithFormat("SELECT quest_tier FROM Quests WHERE id=%i", questID);
		var result = new SQLResult(Database.it().queryDatabase(query));

		if(result.getRowCount() != 1)
		{
			//Quest Data must be missing
			return 0;
		}

		int questTier = result.intForColumn(0, "quest_tier");

		return questTier;
	}

	public static int getGiveQuestEventID(int questID)
	{
		string query = NSString.stringWithFormat("SELECT give_quest_event_id FROM Quests WHERE id=%i", questID);
		var result = new SQLResult(Database.it().queryDatabase(query));

		if(result.getRowCount() != 1)
		{
			//Quest Data must be missing
			return 0;
		}

		int eventID = result.intForColumn(0, "give_quest_event_id");

		return eventID;
	}

	public static string getQuestPrerequisite(int questID)
	{
		string query = NSString.stringWithFormat("SELECT quest_prerequisite FROM Quests WHERE id=%i", questID);
		var result = new SQLResult(Database.it().queryDatabase(query));

		if(result.getRowCount() != 1)
		{
			//Quest Data must be missing
			return null;
		}

		var prerequisite = result.stringForColumn(0, "quest_prerequisite");

		return prerequisite;
	}

	public static bool doesPlayerHavePrerequisitesForQuest(int questID)
	{
		// Prerequisites are a comma list of names that must all be held in the adventure's
		// prerequisite set; for example, "keyA, keyB" becomes "keyA,keyB" and needs both.
		var fromDb = getQuestPrerequisite(questID);
		var prerequisite = StringFunctions.initWithString(fromDb);
		ExtensionMethods.Extensions.release(fromDb);
		// A null prerequisite string means the quest has no requirements.
		if(prerequisite == null)
		{
			return true;
		}

		//Remove whitespace to allow easier reading of the prereq strings without the fear of breaking the algorithm through having a space
		prerequisite = prerequisite.Replace(" ", string.Empty);

		var commaSplit = ExtensionMethods.Extensions.componentsSeparatedByString(prerequisite, ",");

		foreach(string s in commaSplit)
		{
			if(s.Equals(string.Empty))
			{
				//Two consecutive commas result in an empty string, which must not count as a prerequisite.
				continue;
			}

			// The first missing prerequisite fails the whole check.
			if(!Adventure.it().getPrerequisiteSet().hasPrerequisite(s))
			{
				return false;
			}
		}

		return true;
	}

	public static WQMapLocationTypes getQuestLocationTypeFromID(int questID)
	{
		// White dungeon is the fallback for IDs of 0 or below and for a location with no
		// MapLocation row.
		var locationType = WQMapLocationTypes.eWQLocationTypeWhiteDungeon;

		if(questID > 0)
		{
			string query = NSString.stringWithFormat("SELECT map_location_id FROM Quests WHERE id=%i", questID);
			var result = new SQLResult(Database.it().queryDatabase(query));

			// Reads row 0 directly; only the Type lookup below checks that a row came back.
			var locationID = result.intForColumnIndex(0, 0);

			query = NSString.stringWithFormat("SELECT Type FROM MapLocation WHERE id=%i", locationID);
			result = new SQLResult(Database.it().queryDatabase(query));

			if(result.getRowCount() > 0)
			{
				locationType = (WQMapLocationTypes)result.intForColumnIndex(0, 0);
			}
		}

		return locationType;
	}

	public static int getCompletedRedQuestsForRegion(WQMapRegion regionID)
	{
		//Don't consider black quests for this function: the region's quest list holds its red quests only
		int completedQuests = getCompleteQuestsForRegion(regionID);

		return completedQuests;
	}

	public static int getCompleteQuestsForRegion(WQMapRegion regionID)
	{
		int completedQuests = 0;

		var questIDs = getQuestIDArrayForRegion(regionID);

		if(questIDs == null)
		{
			return 0;
		}

		// Each entry is either a quest ID or a nested array of alternatives, and a group counts
		// once if any of its members is complete. In the first region, completing quest 19, 20 or
		// both adds one.
		foreach(var qID in questIDs)
		{
			var isNumber = qID is System.ValueType;
			var isArray = qID is NSArray;
			if(isNumber)
			{
				System.ValueType num = (System.ValueType) qID;
				var isCompleted = isQuestComplete(ExtensionMethods.Extensions.intValue(num));
				if(isCompleted)
				{
					completedQuests++;
				}
			}
			else if(isArray)
			{
				var availableQuests = (NSArray)qID;
				foreach(System.ValueType num in availableQuests)
				{
					var isCompleted = isQuestComplete(ExtensionMethods.Extensions.intValue(num));
					if(isCompleted)
					{
						completedQuests++;
						// Stops at the first completed alternative so the group is not counted
						// twice.
						break;
					}
				}
			}
		}

		return completedQuests;
	}

	public static int getRedQuestCountForRegion(WQMapRegion regionID)
	{
		var questIDs = getQuestIDArrayForRegion(regionID);

		if(questIDs == null)
		{
			return 0;
		}

		// Counts top-level entries, so an alternatives group counts as one quest, matching how
		// getCompleteQuestsForRegion counts it.
		return questIDs.count();
	}

	public static NSArray getQuestIDArrayForRegion(WQMapRegion regionID)
	{
		NSArray questIDs = null;

		switch(regionID)
		{
			case WQMapRegion.eWQMapRegionFirst:
			{
				// Eight single quests plus the 19/20 alternatives group.
				questIDs = NSArray.arrayWithObjects(1, 2, 3, 4, 5, 9, 10, 18, NSArray.arrayWithObjects(19, 20, null), null);
			}
			break;
			case WQMapRegion.eWQMapRegionReikland:
			{
				questIDs = NSArray.arrayWithObjects(25, 26, 27, 28, 29, 30, 31, 32, 33, null);
			}
			break;
			case WQMapRegion.eWQMapRegionAverland:
			{
				questIDs = NSArray.arrayWithObjects(6, 7, 11, 12, 13, 14, 15, 16, 21, 22, 23, 34, 35, null);
			}
			break;
			// Other regions have no list, so callers receive null and report 0.
			default:
			break;
		}

		return questIDs;
	}

	public static WQMapRegion isBlackQuestToBeShown()
	{
		//Figure out if we should show this black quest
		var regionToShow = WQMapRegion.eWQMapRegionNone;

		// Regions are checked in enum order while their integer value is below 5, and the first
		// region that qualifies wins.
		for(var i = WQMapRegion.eWQMapRegionFirst; (int)i < 5; i++)
		{
			//Is the region undiscovered? if so we shouldn't do anything, we should show the other regions quests first.
			var blackStatus = getBlackQuestStatus(i);
			// Skips regions whose stored black quest status is numerically 2 or higher.
			if((int)blackStatus >= 2)
			{
				continue;
			}

			var regionID = i;
			// Wissenland is scored against Averland's quest list.
			if(regionID == WQMapRegion.eWQMapRegionWissenland)
			{
				regionID = WQMapRegion.eWQMapRegionAverland;
			}


			var completeCount = getCompleteQuestsForRegion(regionID);

			// A region needs at least one completed quest; this also stops regions without a list,
			// where both counts are 0, from qualifying.
			if(completeCount < 1)
			{
				continue;
			}

			var totalCount = getRedQuestCountForRegion(regionID);


			// completeCount can only reach totalCount when every entry, alternatives groups
			// included, is done.
			if(completeCount >= totalCount)
			{
				//If we've completed all the region quests, we must be applicable for this black quest to show
				regionToShow = i;
				break;
			}
		}

		//Early out if we haven't found a region to show
		if(regionToShow == 0)
		{
			// Reached when no region in the loop qualified.
			return WQMapRegion.eWQMapRegionNone;
		}

		//Region to show is set if we've complete as many quests for some region. Check if we've at least trashed the settlements for the previous regions.
		NSArray<NSArray<WQMapRegion>> reqs = new NSArray<NSArray<WQMapRegion>>
		{
			new NSArray<WQMapRegion>{}, //We've already done all the requirements 
			new NSArray<WQMapRegion>{}, //We've already done all the requirements 
			new NSArray<WQMapRegion>{WQMapRegion.eWQMapRegionFirst},
			new NSArray<WQMapRegion>{WQMapRegion.eWQMapRegionFirst, WQMapRegion.eWQMapRegionAverland},
			new NSArray<WQMapRegion>{} //This is the other way around as it's the last region to require trashing
		};


		// Indexed by the region's integer value: value 3 requires the First and Averland black
		// quests to have status 5 or higher, while values 0, 1 and 4 carry no requirements.
		var requirements = reqs.objectAtIndex((int)regionToShow);

		//Check if the Settlements are complete
		foreach(WQMapRegion region in requirements)
		{
			var blackStatus = getBlackQuestStatus((WQMapRegion)(ExtensionMethods.Extensions.intValue(region)));
			// Any required region whose black quest status is below 5 hides the black quest.
			if((int)blackStatus < 5)
			{
				return WQMapRegion.eWQMapRegionNone;
			}
		}

		return regionToShow;
	}

	public static WQQuestStatus getBlackQuestStatus(WQMapRegion regionID)
	{
		var questStatusBlackboard = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_questStatusFolder);
		// Shares the status folder with ordinary quests; the Black_ prefix keeps the keys apart.
		var questStatus = questStatusBlackboard.objectForKey(NSString.stringWithFormat("Black_%i", regionID));

		if(questStatus == null)
		{
			return WQQuestStatus.eWQQuestStatusUndiscovered;
		}

		return (WQQuestStatus)questStatus.intValue();
	}

	public static void setBlackQuestStatus(WQMapRegion regionID, WQQuestStatus status)
	{
		var questStatusBlackboard = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_questStatusFolder);
		questStatusBlackboard.setObjectforKey(NSNumber.numberWithInt((int) status), NSString.stringWithFormat("Black_%i", regionID));
	}

	public static int getBlackQuestMapLocation(WQMapRegion regionID)
	{
		string query = NSString.stringWithFormat("SELECT location_id FROM QuestsBlack WHERE region_id=%i", regionID);
		var result = new SQLResult(Database.it().queryDatabase(query));

		// Expects exactly one QuestsBlack row per region and returns 0 otherwise.
		if(result.getRowCount() != 1)
		{
			//Quest Data must be missing
			return 0;
		}

		return result.intForColumnIndex(0, 0);
	}

	public static int getBlackQuestAssociatedSettlementMapLocation(WQMapRegion regionID)
	{
		string query = NSString.stringWithFormat("SELECT associated_settlement_id FROM QuestsBlack WHERE region_id=%i", regionID);
		var result = new SQLResult(Database.it().queryDatabase(query));

		if(result.getRowCount() != 1)
		{
			//Quest Data must be missing
			return 0;
		}

		return result.intForColumnIndex(0, 0);
	}



	public static bool isBlackQuestComplete(WQMapRegion regionID)
	{
		var questsCompleteBlackboard = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_questsCompletedFolder);
		var questComplete = questsCompleteBlackboard.objectForKey(NSString.stringWithFormat("Black_%i", regionID));

		if(questComplete == null)
		{
			return false;
		}

		return questComplete.boolValue();
	}

	public static void setBlackQuestCompleteFlag(WQMapRegion regionID, bool isComplete)
	{
		// Same one-way behaviour as setQuestCompleteFlag, with its own achievement event carrying
		// the region number.
		if(isBlackQuestComplete(regionID))
		{
			return;
		}

		var questsCompleteBlackboard = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_questsCompletedFolder);
		questsCompleteBlackboard.setObjectforKey(NSNumber.numberWithBool(isComplete), NSString.stringWithFormat("Black_%i", regionID));


		if(isComplete)
		{
			AchievementManager.it().eventTriggered(eAchievementEvent.eBlackQuestCompleted, (int) regionID);
		}
	}

	public static string getBlackQuestName(WQMapRegion regionID)
	{
		string query = NSString.stringWithFormat("SELECT name FROM QuestsBlack WHERE region_id=%i", regionID);
		// This getter and the three after it read row 0 with no row-count check.
		var result = new SQLResult(Database.it().queryDatabase(query));

		return result.stringForColumnIndex(0, 0);
	}

	public static int getBlackQuestIntroEventID(WQMapRegion regionID)
	{
		string query = NSString.stringWithFormat("SELECT intro_event_id FROM QuestsBlack WHERE region_id=%i", regionID);
		var result = new SQLResult(Database.it().queryDatabase(query));

		return result.intForColumnIndex(0, 0);
	}

	public static int getMinimumLevelForBlackQuest(WQMapRegion regionID)
	{
		string query = NSString.stringWithFormat("SELECT minimum_level FROM QuestsBlack WHERE region_id=%i", regionID);
		var result = new SQLResult(Database.it().queryDatabase(query));

		return result.intForColumnIndex(0, 0);
	}

	public static string getBlackQuestDungeonGeneratorClass(WQMapRegion regionID)
	{
		string query = NSString.stringWithFormat("SELECT dungeon_generator FROM QuestsBlack WHERE region_id=%i", regionID);
		var result = new SQLResult(Database.it().queryDatabase(query));

		return result.stringForColumnIndex(0, 0);
	}
}
