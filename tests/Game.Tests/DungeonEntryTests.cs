using System;
using UnityEngine;
using Xunit;

// Quests, the party select, entering a dungeon and generating it.
public class DungeonEntryTests
{
	/// <summary>
	/// The generator classes the deck test walks. A quest class missing here goes unchecked.
	/// </summary>
	static readonly string[] s_generators = new string[] {
		"QuestQ01", "QuestQ02", "QuestQ03", "QuestQ04", "QuestQ05", "QuestQ06", "QuestQ07", "QuestQ08",
		"QuestQS01", "QuestQS02", "QuestQS03", "QuestQS04", "QuestQS05", "QuestQS06", "QuestQS07", "QuestQS08",
		"QuestQ25", "QuestBlackReikland", "QuestFirstDungeon", "QuestTutorial" };

	// On the map a dungeon is entered through the party select: the warriors tapped there are the dungeon's party,
	// and the game swaps to the dungeon made for the location's quest with those warriors in it.
	[Fact]
	public void PartySelectSetsTheDungeonPartyAndEntersTheDungeon()
	{
		BootToNewAdventure();
		GameControl.it().swapGameView(new GameViewInit("MetaGameController", "StandardLoadingController", GameViewOptions.optionsWithName("Meta Game Controller")), 0.0f);
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is MetaGameController && MapScreen.isActive(); }, 300, "the map");
		GameRunner.Step(30);

		// the party stands at a red dungeon; entering it opens the party select with the four warriors ready
		MapScreen.it().pushState(MetaGameStateFactory.it().createObject("dungeon_enter"));
		GameRunner.StepUntil(delegate { return GameObject.Find("m_readyButton") != null; }, 100, "the party select");
		Party party = Adventure.it().getParty();
		Assert.Equal(4, party.getDungeonPartyCount());

		// every card tapped leaves the party, and with nobody left the ready button is off
		tapWarriorCard(WQWarriorType.eWQWarriorNorseMarauder);
		tapWarriorCard(WQWarriorType.eWQWarriorElfWaywatcher);
		tapWarriorCard(WQWarriorType.eWQWarriorDwarfIronbreaker);
		tapWarriorCard(WQWarriorType.eWQWarriorGreyWizard);
		Assert.Equal(0, party.getDungeonPartyCount());
		Assert.False(GameObject.Find("m_readyButton").GetComponent<UIButton>().isEnabled);

		// every warrior of the party has a card; a tapped warrior takes the first free place (the 5th and the 11th here)
		Assert.Equal(11, party.getPartyCount());
		int cards = 0;
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
		{
			cards += label.name == "m_warriorName" ? 1 : 0;
		}
		Assert.Equal(11, cards);
		// The order tapped is the order of the dungeon party and of the dungeon's player units
		// below.
		tapWarriorCard(WQWarriorType.eWQWarriorDwarfTrollslayer);
		tapWarriorCard(WQWarriorType.eWQWarriorWitchHunter);
		Assert.Equal(2, party.getDungeonPartyCount());
		Assert.True(GameObject.Find("m_readyButton").GetComponent<UIButton>().isEnabled);
		Assert.Equal(WQWarriorType.eWQWarriorDwarfTrollslayer, party.getCurrentDungeonParty(0));
		Assert.Equal(WQWarriorType.eWQWarriorWitchHunter, party.getCurrentDungeonParty(1));

		GameRunner.Tap("m_readyButton");
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is DungeonController && Dungeon.isActive(); }, 300, "the dungeon");

		UnitGroup players = Dungeon.it().getPlayerUnitGroup();
		Assert.Equal(2, players.getUnitCount());
		// Unit i of the dungeon is the warrior in place i of the party select.
		Assert.Equal(party.getWarriorUnit(WQWarriorType.eWQWarriorDwarfTrollslayer).getName(), players.getUnit(0).getName());
		Assert.Equal(party.getWarriorUnit(WQWarriorType.eWQWarriorWitchHunter).getName(), players.getUnit(1).getName());
		// quest 3 at this location: QuestQ01's six rooms at least
		Assert.True(Dungeon.it().getRoomCount() >= 6);

		// the party takes its places in the first room and, past the quest's opening page, the first turn begins
		DungeonRunner.TapThroughTheIntro();
		GameRunner.StepUntil(delegate { return Dungeon.it().getState() is DungeonStatePlayerTurn; }, 300, "the player's turn");
		Assert.True(players.getUnit(0).isPlaced() && players.getUnit(1).isPlaced());
	}

	// a tap on the party select's card of that warrior (the card showing the warrior's name)
	private static void tapWarriorCard(WQWarriorType warriorType)
	{
		string name = Adventure.it().getParty().getWarriorUnit(warriorType).getName();
		foreach (NGUIButtonCallback callback in UnityEngine.Object.FindObjectsOfType<NGUIButtonCallback>())
		{
			// A card's root has no parent, so it is skipped rather than searched.
			Transform nameLabel = callback.transform.parent != null ? callback.transform.parent.Find("m_warriorName") : null;
			// The first m_button next to a label with that name is tapped, so two warriors of one
			// name would hit the same card.
			if (callback.gameObject.name == "m_button" && nameLabel != null && nameLabel.GetComponent<UILabel>().text == name)
			{
				callback.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				GameRunner.Step(1);
				return;
			}
		}
		Assert.True(false, "No card for " + name);
	}

	// Every quest's generator deals a deck with the rooms it names, a branch after each junction, and its final room last.
	[Fact]
	public void EveryQuestGeneratorDealsTheRoomsAndFinalRoomItsBlueprintAsksFor()
	{
		BootToNewAdventure();

		foreach (string generator in s_generators)
		{
			// A fresh creator for each generator, so nothing dealt for one quest carries into the
			// next.
			NSMutableDictionary layout = new DungeonCreator().createDungeonWithCreatorClass(generator);
			Assert.True(layout != null, generator + " made no layout");
			NSMutableArray rooms = (NSMutableArray)layout.objectForKey("rooms");
			Assert.True(rooms != null && rooms.count() > 0, generator + " dealt no rooms");

			int dealt = checkDeck(generator, rooms, 0, layout);
			// Rooms past what the blueprint and its branches account for fail here as well as
			// rooms missing.
			Assert.True(dealt == rooms.count(), generator + ": " + rooms.count() + " rooms dealt, the blueprint accounts for " + dealt);
		}
	}

	// The monster tables a quest puts on the dungeon's blackboard follow the query rules: the level is one-based,
	// objective rooms only from objective rows, either denizen, and rows with a filter only when the quest names it.
	[Fact]
	public void MonsterTablesFollowLevelObjectiveDenizenAndFilterRules()
	{
		BootToNewAdventure();

		// quest 1 (minimum level 1): level 1, orcs and goblins; its objective room from the objective row
		checkMonsterTables("QuestQ03", new int[] { 1 }, new int[] { 1 }, new int[] { 11 });
		// quest 27 (minimum level 3): rat-kin or critters a level below for wandering monsters
		checkMonsterTables("QuestQS02", new int[] { 22, 42 }, new int[] { 23 }, new int[] { 197 });
		// a filter names its rows whatever their level; without one the filtered rows of that level stay out
		checkMonsterTables("QuestQS04", new int[] { 52 }, new int[] { 52 }, new int[] { 53 });
		// Null: the quest must put no objective table on the blackboard.
		checkMonsterTables("QuestBlackReikland", new int[] { 54 }, new int[] { 26 }, null);
		// a table named by id
		checkMonsterTables("QuestQ01", new int[] { 1 }, new int[] { 1 }, new int[] { 185 });
	}

	private static void checkMonsterTables(string generator, int[] randomIDs, int[] roomIDs, int[] objectiveIDs)
	{
		// Cleared first, so tables left by the previous generator cannot pass for this one's.
		GlobalMembersBlackboard.clearBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder);
		new DungeonCreator().createDungeonWithCreatorClass(generator);
		NSMutableDictionary dungeonFolder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder);
		checkTable(generator, "random", randomIDs, (NSMutableArray)dungeonFolder.objectForKey(GlobalMembersBlackboard.s_dungeonRandomMonsterTable));
		checkTable(generator, "room", roomIDs, (NSMutableArray)dungeonFolder.objectForKey(GlobalMembersBlackboard.s_dungeonDungeonRoomMonsterTable));
		checkTable(generator, "objective", objectiveIDs, (NSMutableArray)dungeonFolder.objectForKey(GlobalMembersBlackboard.s_dungeonObjectiveRoomMonsterTable));
	}

	private static void checkTable(string generator, string which, int[] expected, NSMutableArray table)
	{
		if (expected == null)
		{
			Assert.True(table == null, generator + " has a " + which + " table");
			return;
		}
		Assert.True(table != null, generator + " has no " + which + " table");
		// Ids are compared in order as space-joined strings, e.g. {22, 42} gives "22 42 ".
		string found = "";
		foreach (object id in table)
		{
			found += ExtensionMethods.Extensions.intValue(id) + " ";
		}
		string wanted = "";
		foreach (int id in expected)
		{
			wanted += id + " ";
		}
		Assert.True(found == wanted, generator + " " + which + " table: " + found + "instead of " + wanted);
	}

	// walks the deck as the layout lays it out: each main-line room against its numbered quota (the last against
	// "final_room"), and the branch dealt after a room with a branch size; answers the index after the last room
	private static int checkDeck(string generator, NSMutableArray rooms, int index, NSMutableDictionary layout)
	{
		// For example, 4 required and 2 optional give 6 rooms: quotas "0" to "4", then
		// "final_room".
		int roomCount = layout.objectForKey("required_rooms").intValue() + layout.objectForKey("optional_rooms").intValue();
		Assert.True(roomCount > 0, generator + " asks for no rooms");
		for (int i = 0; i < roomCount; ++i)
		{
			Assert.True(index < rooms.count(), generator + ": the deck ends before room " + i + " of " + roomCount);
			NSMutableDictionary room = (NSMutableDictionary)rooms.objectAtIndex(index++);
			// Quota keys are the room's index as a decimal string. A room with no quota is dealt
			// but not checked.
			NSMutableDictionary quota = (NSMutableDictionary)layout.objectForKey(i < roomCount - 1 ? i.ToString() : "final_room");
			if (quota != null)
			{
				checkRoom(generator + " room " + i, room, quota);
			}

			int branchSize = room.objectForKey("branch_size").intValue();
			// Only a junction without a named blueprint must have a branch. A named junction may
			// end the line.
			if ((WQTileType)room.objectForKey("tiletype").intValue() == WQTileType.eWQTileTypeJunction && (quota == null || quota.objectForKey("blueprint") == null))
			{
				Assert.True(branchSize > 0, generator + " room " + i + ": a junction without a branch");
			}
			if (branchSize > 0)
			{
				// A branch without its own blueprint needs only branchSize rooms. optional_rooms
				// is left out, and a missing key reads as 0.
				NSMutableDictionary branch = quota != null ? (NSMutableDictionary)quota.objectForKey("branch_dictionary") : null;
				if (branch == null)
				{
					branch = new NSMutableDictionary();
					branch.setObjectforKey(branchSize, "required_rooms");
				}
				// The branch's rooms sit in the deck right after its room, ahead of the next
				// main-line room.
				index = checkDeck(generator + " branch " + i, rooms, index, branch);
			}
		}
		return index;
	}

	private static void checkRoom(string where, NSMutableDictionary room, NSMutableDictionary quota)
	{
		string blueprint = (string)quota.objectForKey("blueprint");
		if (blueprint != null)
		{
			WQTileType kind = WQTileType.eWQTileTypeCorridor;
			// Checked in this order: a name holding both "room" and "junc" counts as a room. A
			// name matching none counts as a corridor.
			if (blueprint.Contains("room"))
			{
				kind = blueprint.Contains("obj") ? WQTileType.eWQTileTypeObjectiveRoom : WQTileType.eWQTileTypeRoom;
			}
			else if (blueprint.Contains("junc"))
			{
				kind = WQTileType.eWQTileTypeJunction;
			}
			else if (blueprint.Contains("corner"))
			{
				kind = WQTileType.eWQTileTypeCorner;
			}
			Assert.True((WQTileType)room.objectForKey("tiletype").intValue() == kind, where + ": " + blueprint + " dealt as " + (WQTileType)room.objectForKey("tiletype").intValue());

			NSMutableDictionary file = GlobalMembersDungeonHelper.getRoomDictionary(blueprint);
			Assert.True(file != null, where + ": no room file " + blueprint);
			// The kind alone does not tell rooms apart, so the dealt size must match the named
			// room file.
			Assert.True(file.objectForKey("width").intValue() == room.objectForKey("width").intValue() && file.objectForKey("height").intValue() == room.objectForKey("height").intValue(), where + ": not the room " + blueprint);
		}
		else if (quota.objectForKey("type") != null)
		{
			Assert.True(room.objectForKey("tiletype").intValue() == quota.objectForKey("type").intValue(), where + ": not of the type asked for");
		}

		checkSame(where, quota, "event_on_discover", room, "reveal");
		// The multiple reveal is checked only when the quest gives no single one.
		if (quota.objectForKey("event_on_discover") == null)
		{
			checkSame(where, quota, "multi_event_on_discover", room, "multiple_reveal");
		}
		checkSame(where, quota, "completionevents1", room, "completionevents1");
		checkSame(where, quota, "completionevents2", room, "completionevents2");
	}

	private static void checkSame(string where, NSMutableDictionary quota, string quotaKey, NSMutableDictionary room, string roomKey)
	{
		// Keys the quest leaves out are not checked.
		object wanted = quota.objectForKey(quotaKey).GetObject();
		if (wanted != null)
		{
			// The room must hold the quest's own event object, not an equal copy.
			Assert.True(ReferenceEquals(wanted, room.objectForKey(roomKey).GetObject()), where + ": " + roomKey + " is not the quest's " + quotaKey);
		}
	}

	// a new game in the first slot as the opening screen makes it (slot chosen, OverlayCreateParty.createNewSave, then unloadGameView)
	private static void BootToNewAdventure()
	{
		GameRunner.BootToOpeningScreen();
		GameRunner.NewAdventure("Dungeon Party");
	}
}
