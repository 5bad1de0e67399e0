using Xunit;
using static MapRunner;

// Every story quest the game has: a settlement of its region gives it (the quests it hosts in tier order, the next once
// the one before is taken), its place shows on the map, and its dungeon can be won.
public class StoryQuestsTests
{
	// one quest of each region not tried elsewhere: the Lowmarch's A Debt of Iron (9, QuestQ02, whose last page leaves the
	// party in the dungeon), Millbrook's second quest; the Westvale's first, at Westgate; the Southfold's first, at Southmere
	[Fact]
	public void EachRegionsSettlementGivesAQuestWhoseDungeonIsReachedAndWon()
	{
		BootToSettlement("Story Party");
		ReadTheQuestGiven("The Broken Gate");
		LeaveTheSettlement();
		ArriveAt(37);
		ReadTheQuestGiven("A Debt of Iron");
		LeaveTheSettlement();
		WinTheQuestAt(46, "A Debt of Iron");
		// quest 9 is A Debt of Iron, and winning its dungeon marks it completed
		Assert.Equal(WQQuestStatus.eQuestCompleted, GlobalMembersQuestHelper.getQuestStatus(9));

		FastTravelTo("m_reiklandButton");
		ReadTheQuestGiven("Whiskers in the Dark");
		LeaveTheSettlement();
		WinTheQuestAt(96, "Whiskers in the Dark");
		Assert.Equal(WQQuestStatus.eQuestCompleted, GlobalMembersQuestHelper.getQuestStatus(25));

		FastTravelTo("m_averlandButton");
		ReadTheQuestGiven("Lanterns Below");
		LeaveTheSettlement();
		WinTheQuestAt(51, "Lanterns Below");
		Assert.Equal(WQQuestStatus.eQuestCompleted, GlobalMembersQuestHelper.getQuestStatus(11));
	}

	// each Quests row with a dungeon generator: its place, a red dungeon of the quest's region (GlobalMembersQuestHelper's
	// region lists); a settlement of that region hosts it (among its other quests, in its tier order), a road joins the
	// two, and its give event starts the quest
	[Fact]
	public void EveryStoryQuestHasAPlaceInItsRegionAndASettlementThereThatGivesIt()
	{
		GameRunner.BootToOpeningScreen();
		GameRunner.NewAdventure("Story Party");
		SQLResult quests = new SQLResult(Database.it().queryDatabase("SELECT id FROM Quests WHERE dungeon_generator != ''"));
		// at least 17 story quests; fewer means rows are missing from Quests
		Assert.True(quests.getRowCount() >= 17);
		for (int row = 0; row < quests.getRowCount(); ++row)
		{
			int questID = quests.intForColumn(row, "id");
			int region = RegionOf(questID);
			// RegionOf returns 0 when no region lists the quest
			Assert.True(region != 0, "quest " + questID + " is in no region");

			int place = GlobalMembersQuestHelper.getMapLocationForQuest(questID);
			Assert.Equal(questID, GlobalMembersQuestHelper.getQuestForMapLocation(place));
			// "Type region": type 5 is the red dungeon, in the quest's own region
			Assert.Equal("5 " + region, TypeAndRegion(place));

			int settlement = new SQLResult(Database.it().queryDatabase("SELECT associated_settlement_id FROM Quests WHERE id=" + questID)).intForColumnIndex(0, 0);
			// type 1 is a settlement, in the same region as its quest
			Assert.Equal("1 " + region, TypeAndRegion(settlement));
			// read in row order, a settlement's quests go down in tier, so that each is given once the one before is taken
			NSMutableArray hosted = GlobalMembersQuestHelper.getQuestsHostedAtSettlement(settlement);
			Assert.Contains(questID, hosted);
			for (int i = 1; i < hosted.count(); ++i)
			{
				// tiers must strictly fall, so two hosted quests with the same tier fail
				Assert.True(GlobalMembersQuestHelper.getQuestTier((int)hosted.objectAtIndex(i - 1)) > GlobalMembersQuestHelper.getQuestTier((int)hosted.objectAtIndex(i)), "the quests of " + settlement + " are not in descending tiers");
			}
			// exactly two rows: one road in each direction between the settlement and the place
			Assert.Equal(2, new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM linkLocationNetwork WHERE (start_location_id=%i AND end_location_id=%i) OR (start_location_id=%i AND end_location_id=%i)", settlement, place, place, settlement))).getRowCount());

			NSMutableDictionary give = EventManager.it().getEventDictionary(GlobalMembersQuestHelper.getGiveQuestEventID(questID));
			Assert.Equal(EventQuestUpdate.getNameStatic(), give.objectForKey("type").stringValue());
			Assert.Equal(questID, give.objectForKey("quest_id").intValue());
			Assert.Equal((int)WQQuestStatus.eQuestAccepted, give.objectForKey("quest_status").intValue());
		}
	}

	private static int RegionOf(int questID)
	{
		// the regions are walked from First up to, but not including, Max
		for (WQMapRegion region = WQMapRegion.eWQMapRegionFirst; region < WQMapRegion.eWQMapRegionMax; ++region)
		{
			NSArray questIDs = GlobalMembersQuestHelper.getQuestIDArrayForRegion(region);
			// a region with no quest list counts as empty
			foreach (object entry in questIDs ?? new NSArray())
			{
				// an entry is a quest, or a choice of quests
				if ((entry is NSArray && ((NSArray)entry).Contains(questID)) || questID.Equals(entry))
				{
					return (int)region;
				}
			}
		}
		return 0;
	}

	private static string TypeAndRegion(int locationID)
	{
		SQLResult location = new SQLResult(Database.it().queryDatabase("SELECT Type, map_region_id FROM MapLocation WHERE id=" + locationID));
		// with no row, the result names the missing ID, so the failing assertion shows which
		// location is absent
		return location.getRowCount() == 1 ? location.intForColumn(0, "Type") + " " + location.intForColumn(0, "map_region_id") : "no place " + locationID;
	}
}
