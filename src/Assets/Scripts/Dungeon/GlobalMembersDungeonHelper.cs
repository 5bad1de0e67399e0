/*
 * Provides static helpers for building and running a dungeon. generateRoomDeck turns a layout
 * dictionary into an ordered list of room blueprint dictionaries, and calls itself again for the
 * branches that hang off junctions. Other helpers pack party units and a seeded dungeon
 * dictionary, read character sheets, talents and health bars from the database, and answer facing,
 * movement, mana and defeat questions during play. Several lookups keep per-id results in static
 * sorted dictionaries for the life of the process: once a lookup succeeds, later calls for that id
 * read the map instead of querying again.
 */
using System.Collections.Generic;
using ExtensionMethods;

public static class GlobalMembersDungeonHelper
{

	/// <summary>
	/// Per-character-sheet-id caches used by the getUnit… lookups below. Entries are only ever
	/// added, never removed or refreshed.
	/// </summary>
	internal static SortedDictionary<int, int> s_csidRaceMap = new SortedDictionary<int, int>();
	internal static SortedDictionary<int, int> s_csidLevelMap = new SortedDictionary<int, int>();
	internal static SortedDictionary<int, int> s_csidValueMap = new SortedDictionary<int, int>();
	internal static SortedDictionary<int, int> s_csidIconIDMap = new SortedDictionary<int, int>();
	internal static SortedDictionary<int, int> s_csidXPMap = new SortedDictionary<int, int>();
	/// <summary>
	/// Keyed by talent id. A talent with no metadata row is stored with cost 0, so the miss is
	/// cached too.
	/// </summary>
	internal static SortedDictionary<int, int> s_talentIDManaCostMap = new SortedDictionary<int, int>();
	internal static SortedDictionary<int, int> s_csidHealthBarIDMap = new SortedDictionary<int, int>();
	/// <summary>
	/// Maps a health bar id to its database row. The same dictionary instance is handed to every
	/// caller, so changing it changes the cached copy.
	/// </summary>
	internal static SortedDictionary<int, NSMutableDictionary> s_healthbarIDDataMap = new SortedDictionary<int, NSMutableDictionary>();

	/// <summary>
	/// Loads the blueprint filenames of the layout's tile set into one hand per tile type. It then
	/// builds required_rooms + optional_rooms entries, each from a per-index quota, from
	/// "final_room" for the last entry, or by a random draw. A junction, or any entry with a branch
	/// size, is followed straight away in the deck by a branch deck from a recursive call.
	/// </summary>
	public static NSMutableArray generateRoomDeck(Dice dice, NSMutableDictionary layoutDict)
	{
		// Sentinel kind meaning "type still to be chosen". It lies outside handArray and handSize,
		// so it must be replaced before either is indexed.
		const int randomTileType = 6;

		int tileSetID = 1;

		// Kept as the boxed value because it is written into every sub-layout, so branches use the
		// parent's tile set.
		DictionaryValueItem result = layoutDict.objectForKey("tile_set_id");
		if (result == null)
		{
			result = new DictionaryValueItem(NSNumber.numberWithInt(1));
		}

		tileSetID = result.intValue();

		NSMutableArray roomDeck = new NSMutableArray();

		NSMutableArray corners = new NSMutableArray();
		NSMutableArray connectors = new NSMutableArray();
		NSMutableArray junctions = new NSMutableArray();
		NSMutableArray rooms = new NSMutableArray();
		// Indexed by the integer tile type: positions 1 to 4 hold the four lists, and 0 and 5 are
		// null.
		NSMutableArray[] handArray = new NSMutableArray[] { null, corners, connectors, junctions, rooms, null };

		// Ordering by tiletype_id keeps the rows of each type contiguous, which the grouping loop
		// below relies on.
		string query = NSString.stringWithFormat("SELECT tiletype_id,filename FROM Blueprints WHERE tileset_id=%i AND tiletype_id<%i ORDER BY tiletype_id", tileSetID, WQTileType.eWQTileTypeObjectiveRoom);
		SQLResult queryResult_1 = new SQLResult(Database.it().queryDatabase(query));

		int row = 0;
		int rowCount = queryResult_1.getRowCount();
		WQTileType currentType = WQTileType.eWQTileTypeCorner;
		// Outer i walks the type values. The inner loop files consecutive rows while their type
		// equals i, and currentType starts as corner, so row 0 is filed with the corners before
		// any type is read. Example: row types [1,1,2,3] give two entries at i=1, one at i=2, and
		// one at i=3, where row reaches rowCount and both loops end.
		for (int i = 0; i < 6 && row < rowCount; i++)
		{
			while ((int)currentType == i)
			{
				string name = queryResult_1.stringForColumnIndex(row, 1);
				handArray[i].addObject(name);
				row++;
				if (row == rowCount)
				{
					break;
				}
				currentType = (WQTileType)queryResult_1.intForColumnIndex(row, 0);
			}
		}

		int requiredRooms = layoutDict.objectForKey("required_rooms").intValue();
		int optionalRooms = layoutDict.objectForKey("optional_rooms").intValue();
		int roomCount = requiredRooms + optionalRooms;

		// Remaining draws per type. Corners are limited by dungeon_curviness and junctions by
		// dungeon_branches. The -1 slots only go more negative when decremented and never reach 0,
		// so they are unlimited, and the 0 slots can never be drawn.
		int[] handSize = new int[] { 0, layoutDict.objectForKey("dungeon_curviness").intValue(), -1, layoutDict.objectForKey("dungeon_branches").intValue(), -1, 0 };
		int branchSize = layoutDict.objectForKey("branch_size").intValue();
		// A branch_size of 0 falls back to 3 branch rooms.
		if (branchSize == 0)
		{
			branchSize = 3;
		}

		// Length of the current run of non-room tiles since the last room.
		int corridors = 0;
		int prevType = (int)WQTileType.eWQTileTypeRoom;
		for (int i = 0; i < roomCount; i++)
		{
			NSMutableDictionary quota = null;
			// Quotas are keyed by the index as a string ("0", "1", …), except the last entry,
			// which reads "final_room".
			if (i < roomCount - 1)
			{
				quota = (NSMutableDictionary)layoutDict.objectForKey(NSNumber.numberWithInt(i).stringValue());
			}
			else
			{   // this is the presumed exit
				quota = (NSMutableDictionary)layoutDict.objectForKey("final_room");
			}

			// Random default, overwritten whenever a quota supplies dead_end.
			int dead_end = RandomNumbers.NextNumber();
			int branchSizeOverride = 0;
			int variant = -1;

			int kind = randomTileType;
			string blueprint = null;
			if (quota != null)
			{
				// A named blueprint fixes the tile and skips random selection. Its kind comes from
				// substrings of the name; for example, a name containing both "room" and "obj"
				// becomes an objective room.
				blueprint = (string)quota.objectForKey("blueprint");
				if (blueprint != null)
				{
					DictionaryValueItem variantValue = quota.objectForKey("variant");
					if (variantValue != null)
					{
						variant = variantValue.intValue();
					}
					branchSizeOverride = quota.objectForKey("branch_size").intValue();
					dead_end = quota.objectForKey("dead_end").intValue();

					// Counted first and then reset below if the name turns out to be a room.
					corridors++;

					if (blueprint.Contains("room"))
					{
						kind = (int)WQTileType.eWQTileTypeRoom;
						corridors = 0;

						if (blueprint.Contains("obj"))
						{
							kind = (int)WQTileType.eWQTileTypeObjectiveRoom;
						}
					}
					else if (blueprint.Contains("junc"))
					{
						kind = (int)WQTileType.eWQTileTypeJunction;
					}
					else if (blueprint.Contains("corner"))
					{
						kind = (int)WQTileType.eWQTileTypeCorner;
					}
					else
					{
						kind = (int)WQTileType.eWQTileTypeCorridor;
					}
					prevType = randomTileType;
				}
				else
				{
					// A quota with a type but no blueprint fixes the kind, and a random piece of
					// that kind is still drawn below.
					DictionaryValueItem result_1 = quota.objectForKey("type");
					if (result_1 != null)
					{
						kind = result_1.intValue();
						branchSizeOverride = quota.objectForKey("branch_size").intValue();
						dead_end = quota.objectForKey("dead_end").intValue();
					}
				}
			}

			bool isEvented = false;
			if (blueprint == null)
			{
				if (kind == randomTileType)
				{
					// When no quota decides it, the first tile of every deck, branches included,
					// is a corridor.
					if (i == 0)
					{
						kind = (int)WQTileType.eWQTileTypeCorridor;
					}
					else
					{
						// There are three rejection loops. The innermost rerolls a room or corner
						// that repeats the previous kind. The middle one rejects kinds with no
						// draws left. The outer one rejects any kind below room once more than one
						// non-room tile has come in a row. Example: with corridors = 2, a corridor
						// roll repeats until a room-or-higher kind with draws left is chosen.
						do
						{
							do
							{
								// select a random type, but not the same room or corner twice in a row
								do
								{
									kind = (int)dice.roll(1, 5);
								}
								while (kind == prevType && (kind == (int)WQTileType.eWQTileTypeRoom || kind == (int)WQTileType.eWQTileTypeCorner));

								// check there are still some of this type left
							}
							while (handSize[kind] == 0);

							// after a sequence of corridors a room must follow
						}
						while (kind < (int)WQTileType.eWQTileTypeRoom && corridors > 1);
					}
				}
				// dice.roll(1, n) minus one is used as a zero-based index into this type's
				// filenames.
				NSArray pieces = handArray[kind];
				// choose which one of this type
				int which = (int)dice.roll(1, pieces.count()) - 1;
				// add it
				blueprint = pieces.objectAtIndex(which).ToString();

				// Rooms are always evented and end the corridor run. A junction takes the default
				// branch size only when no quota override was given, which triggers branch
				// generation below.
				switch ((WQTileType)kind)
				{
					case WQTileType.eWQTileTypeRoom:
					case WQTileType.eWQTileTypeObjectiveRoom:
						isEvented = true;
						corridors = 0;
						break;
					case WQTileType.eWQTileTypeJunction:
						if (branchSizeOverride == 0)
						{
							branchSizeOverride = branchSize;
						}
						corridors++;
						break;
					case WQTileType.eWQTileTypeCorner:
					case WQTileType.eWQTileTypeCorridor:
						corridors++;
						break;
					default:
						break;
				}
				// events
				if (dice.roll(1, 10) == 1)
				{
					isEvented = true;
				}

				// Uses up one draw of this kind. Only the corner and junction budgets can reach
				// zero.
				handSize[kind]--;
			}
			// tiletype records the final kind, including kinds derived from a blueprint name.
			NSMutableDictionary room = getRoomDictionary(blueprint);
			room.setObjectforKey(kind, "tiletype");

			// A variant from a blueprint quota pins the first variant and turns off shuffling for
			// this room.
			if (variant >= 0)
			{
				room.setObjectforKey(NSNumber.numberWithBool(true), "noshuffle");
				room.setObjectforKey(NSNumber.numberWithInt(variant), "firstvariant");
			}

			bool forcePlacement = layoutDict.objectForKey("forceplacement").boolValue();
			room.setObjectforKey(forcePlacement, "forceplacement");

			NSMutableDictionary eventOnDiscover = null;
			NSMutableArray multiEventOnDiscover = null;
			if (quota != null)
			{
				// A quota's own firstvariant is written after the variant step, so it replaces the
				// value set there.
				DictionaryValueItem firstVariant = quota.objectForKey("firstvariant");
				if (firstVariant != null)
				{
					room.setObjectforKey(firstVariant, "firstvariant");
				}

				eventOnDiscover = (NSMutableDictionary)quota.objectForKey("event_on_discover");
				multiEventOnDiscover = (NSMutableArray)quota.objectForKey("multi_event_on_discover");
			}
			// Scripted discover events take priority over random ones. A single event_on_discover
			// is used instead of multi_event_on_discover when both exist, and completion events
			// are copied only from the quota.
			if (eventOnDiscover != null || multiEventOnDiscover != null)
			{
				if (eventOnDiscover != null)
				{
					room.setObjectforKey(eventOnDiscover, "reveal");
				}
				else
				{
					room.setObjectforKey(multiEventOnDiscover, "multiple_reveal");
				}
				NSMutableArray ce1 = (NSMutableArray)quota.objectForKey("completionevents1");
				if (ce1 != null)
				{
					room.setObjectforKey(ce1, "completionevents1");
				}
				NSMutableArray ce2 = (NSMutableArray)quota.objectForKey("completionevents2");
				if (ce2 != null)
				{
					room.setObjectforKey(ce2, "completionevents2");
				}

			}
			else if (i != 0 && isEvented)
			{
				// some kind of event, collect the completion events
				room.setObjectforKey(EventManager.it().getEventDictionary(22), "reveal");
				// Default reveal and completion events, fetched by fixed ids, apply only to
				// evented entries after the first, and only when the quota supplied no discover
				// event.
				NSMutableArray ce1 = new NSMutableArray();
				ce1.addObject(EventManager.it().getEventDictionary(26));
				room.setObjectforKey(ce1, "completionevents1");
				NSMutableArray ce2 = new NSMutableArray();
				ce2.addObject(EventManager.it().getEventDictionary(62));
				room.setObjectforKey(ce2, "completionevents2");
			}

			// The room is added before its branch, so the branch tiles come right after it in the
			// deck.
			roomDeck.addObject(room);

			prevType = kind;
			// Any entry with a branch size (from a quota or the junction default) gets its own
			// sub-deck. A missing branch_dictionary is replaced by a minimal layout whose
			// required_rooms equals the branch size.
			if (branchSizeOverride != 0)
			{
				room.setObjectforKey(NSNumber.numberWithInt(branchSizeOverride), "branch_size");
				room.setObjectforKey(NSNumber.numberWithInt(dead_end), "dead_end");

				NSMutableDictionary subLayout = (NSMutableDictionary)(quota == null ? null : quota.objectForKey("branch_dictionary"));
				if (subLayout == null)
				{
					subLayout = new NSMutableDictionary();
					subLayout.setObjectforKey(NSNumber.numberWithInt(branchSizeOverride), "required_rooms");
				}
				// When present, this writes into the quota's branch_dictionary itself, so the
				// parent tile set replaces any tile_set_id that dictionary held.
				subLayout.setObjectforKey(result, "tile_set_id");

				// The recursion shares the same dice, so branch draws use the same random sequence
				// as the main deck.
				NSMutableArray branchDeck = generateRoomDeck(dice, subLayout);

				roomDeck.addObjectsFromArray(branchDeck);
			}
		}
		return roomDeck;
	}

/// <summary>
/// Walks the four dungeon party slots, skipping empty slots (0) and warriors with no unit. Each
/// unit is saved, then its dictionary is copied and reset as a mini placed by player 1, starting in
/// placement then idle.
/// </summary>
public static NSMutableArray createPartyUnitArray(Party party, ePlayerType playerType)
	{
		NSMutableArray unitArray = new NSMutableArray();

		for (int i = 0; i < 4; i++)
		{
			WQWarriorType index = party.getCurrentDungeonParty(i);

			if (index == 0)
			{
				continue;
			}

			Unit partyUnit = party.getWarriorUnit(index);

			if (partyUnit == null)
			{
				continue;
			}

			partyUnit.prepareForSave();
			// Edits go to the copy from copyMutableDeep, not to the dictionary the unit returned.
			NSMutableDictionary dict = partyUnit.getDictionary().copyMutableDeep();
			dict.setObjectforKey(NSMutableArray.arrayWithObjects(UnitStatePlacementST.getNameStatic(), UnitStateIdle.getNameStatic(), null), "states");
			dict.setObjectforKey(NSNumber.numberWithInt(1), "player");
			dict.setObjectforKey(true, "mini");

			// strip out item stuff, because we don't want them doing stuff yet...
			NSMutableArray talents = (NSMutableArray)dict.objectForKey("talents");
			// Only the first inventory talent is removed. The loop stops right after removing so
			// it does not keep enumerating the array it just changed.
			foreach (NSMutableDictionary talent in talents)
			{
				string type = (string)talent.objectForKey("type");
				if (type != null && type.Equals(UnitTalentInventory.getNameStatic()))
				{
					talents.removeObject(talent);
					break;
				}
			}
			unitArray.addObject(dict);
		}

		return unitArray;
	}

	/// <summary>
	/// Seeds the shared RandomNumbers generator from the current time and records the raw seed
	/// under "dice". The unit array is wrapped as the single player entry, player 0.
	/// </summary>
	public static NSMutableDictionary createDungeonDictionary(NSMutableArray unitArray, eChoreographerType gameType)
	{
		NSMutableDictionary dict = new NSMutableDictionary();
		// The long file time is cast to int, which in the default unchecked context keeps only the
		// low 32 bits and can be negative.
		int dice = (int)System.DateTime.Now.ToFileTime();

		RandomNumbers.Seed(dice / 1234);
		dict.setObjectforKey(NSNumber.numberWithInt(dice), "dice");

		dict.setObjectforKey(NSNumber.numberWithInt((int)gameType), "choreographer");

		NSMutableDictionary players = new NSMutableDictionary();
		players.setObjectforKey(unitArray, "units");
		players.setObjectforKey(NSNumber.numberWithInt(0), "player");

		dict.setObjectforKey(NSMutableArray.arrayWithObject(players), "units");

		return dict;
	}

	/// \brief	get the mini dictionary from the kitname and character sheet
	public static NSMutableDictionary getMiniDictionary(int characterSheetTableID)
	{
		// Reads kit_name from the first row for this id and loads that kit's "mini" file.
		string query = NSString.stringWithFormat("SELECT * FROM CharacterSheets WHERE id=%i", characterSheetTableID);
		SQLResult queryResult = new SQLResult(Database.it().queryDatabase(query));
		string kitName = queryResult.stringForColumn(0, "kit_name");

		string path = AssetManager.getFilePath(kitName, "mini");
		NSMutableDictionary mini = NSMutableDictionary.dictionaryWithContentsOfFile(path);

		return mini;
	}

	/// \brief	get the room dictionary from the room name
	public static NSMutableDictionary getRoomDictionary(string roomName)
	{
		// Resolves the name with the "blueprint" extension and loads it as a dictionary.
		// generateRoomDeck relies on this for every deck entry.
		string path = AssetManager.getFilePath(roomName, "blueprint");
		NSMutableDictionary room = NSMutableDictionary.dictionaryWithContentsOfFile(path);

		return room;
	}

	public static NSMutableDictionary getHealthbarDictionaryForHealthbarWithID(int healthbarID)
	{
		// On first request, row 0 of the Healthbars query is cached and returned. Later requests
		// return the cached instance.
		if (!s_healthbarIDDataMap.ContainsKey(healthbarID))
		{
			SQLResult queryResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM Healthbars WHERE Healthbars.id=%i", healthbarID)));

			NSMutableDictionary healthbarDict = queryResult.getSQLRow(0);

			s_healthbarIDDataMap.Add(healthbarID, healthbarDict);

			return healthbarDict;
		}
		else
		{
			return s_healthbarIDDataMap[healthbarID];
		}
	}

	/// <summary>
	/// Chains two cached lookups: character sheet id to health bar id, then health bar id to row.
	/// </summary>
	public static NSMutableDictionary getHealthbarDictionaryForUnitWithCSID(int csid)
	{
		int healthbarID = getHealthbarIDForUnitWithCSID(csid);

		return getHealthbarDictionaryForHealthbarWithID(healthbarID);
	}

	/// <summary>
	/// Builds a fresh unit dictionary from the character sheet row. Stats go under "0" to "16" in a
	/// fixed order, with the last three set to 0, the same slot keys createStatModTalent fills.
	/// Talents are then added: built-in move and hit talents, then randomly weighted talents, each
	/// with its dependents.
	/// </summary>
	public static NSMutableDictionary createUnitDictionaryFromCSID(int csid)
	{
		int moves = 0;
		int wounds = 0;

		NSMutableDictionary dict = new NSMutableDictionary();
		NSMutableDictionary charSheet = new NSMutableDictionary();


		string query = NSString.stringWithFormat("SELECT * FROM CharacterSheets WHERE id=%i", csid);
		SQLResult csQuery = new SQLResult(Database.it().queryDatabase(query));

		moves = (int)csQuery.intForColumn(0, "move");
		int weapon_skill = (int)csQuery.intForColumn(0, "weapon_skill");
		int ballistic_skill = (int)csQuery.intForColumn(0, "ballistic_skill");
		int strength = (int)csQuery.intForColumn(0, "strength");
		int damage_dice = (int)csQuery.intForColumn(0, "damage_dice");
		int toughness = (int)csQuery.intForColumn(0, "toughness");
		wounds = (int)csQuery.intForColumn(0, "wounds");
		int initiative = (int)csQuery.intForColumn(0, "initiative");
		int attacks = (int)csQuery.intForColumn(0, "attacks");
		int luck = (int)csQuery.intForColumn(0, "luck");
		int willpower = (int)csQuery.intForColumn(0, "willpower");
		int wisdom = (int)csQuery.intForColumn(0, "wisdom");
		int escape_pinning = (int)csQuery.intForColumn(0, "escape_pinning");
		int ranged_attacks = (int)csQuery.intForColumn(0, "ranged_attacks");

		charSheet.setObjectforKey(NSNumber.numberWithInt(moves), NSNumber.numberWithInt(0).stringValue());
		charSheet.setObjectforKey(NSNumber.numberWithInt(weapon_skill), NSNumber.numberWithInt(1).stringValue());
		charSheet.setObjectforKey(NSNumber.numberWithInt(ballistic_skill), NSNumber.numberWithInt(2).stringValue());
		charSheet.setObjectforKey(NSNumber.numberWithInt(strength), NSNumber.numberWithInt(3).stringValue());
		charSheet.setObjectforKey(NSNumber.numberWithInt(damage_dice), NSNumber.numberWithInt(4).stringValue());
		charSheet.setObjectforKey(NSNumber.numberWithInt(toughness), NSNumber.numberWithInt(5).stringValue());
		charSheet.setObjectforKey(NSNumber.numberWithInt(wounds), NSNumber.numberWithInt(6).stringValue());
		charSheet.setObjectforKey(NSNumber.numberWithInt(initiative), NSNumber.numberWithInt(7).stringValue());
		charSheet.setObjectforKey(NSNumber.numberWithInt(attacks), NSNumber.numberWithInt(8).stringValue());
		charSheet.setObjectforKey(NSNumber.numberWithInt(luck), NSNumber.numberWithInt(9).stringValue());
		charSheet.setObjectforKey(NSNumber.numberWithInt(willpower), NSNumber.numberWithInt(10).stringValue());
		charSheet.setObjectforKey(NSNumber.numberWithInt(wisdom), NSNumber.numberWithInt(11).stringValue());
		charSheet.setObjectforKey(NSNumber.numberWithInt(escape_pinning), NSNumber.numberWithInt(12).stringValue());
		charSheet.setObjectforKey(NSNumber.numberWithInt(ranged_attacks), NSNumber.numberWithInt(13).stringValue());
		charSheet.setObjectforKey(NSNumber.numberWithInt(0), NSNumber.numberWithInt(14).stringValue());
		charSheet.setObjectforKey(NSNumber.numberWithInt(0), NSNumber.numberWithInt(15).stringValue());
		charSheet.setObjectforKey(NSNumber.numberWithInt(0), NSNumber.numberWithInt(16).stringValue());

		dict.setObjectforKey(charSheet, "charactersheet");
		charSheet.release();

		string identityString = csQuery.stringForColumn(0, "display_name");
		dict.setObjectforKey(identityString, "name");
		dict.setObjectforKey(csid, "csid");
		dict.setObjectforKey(csQuery.intForColumn(0, "is_enemy"), "is_enemy");

		NSMutableArray states = NSMutableArray.arrayWithObject("idle");
		dict.setObjectforKey(states, "states");

		NSMutableArray talents = new NSMutableArray();
		// A unit with zero moves gets no move_st talent, and one with zero wounds gets no gethit
		// talent.
		if (moves != 0)
		{
			NSMutableDictionary greetings = new NSMutableDictionary();
			greetings.setObjectforKey("move_st", "type");
			talents.addObject(greetings);
		}
		if (wounds != 0)
		{
			NSMutableDictionary greetings = new NSMutableDictionary();
			greetings.setObjectforKey("gethit", "type");
			greetings.setObjectforKey(NSNumber.numberWithInt(wounds), "wounds");
			talents.addObject(greetings);
		}

		// grab up to 12 talents in there
		for (int i = 0; i < 12; i++)
		{
			// Group i holds talents with use_weighting equal to i. One row is chosen with
			// Dungeon's rand() modulo the row count; for example, 3 rows and rand() = 10 picks row
			// 1. The first empty group ends the loop, so later groups are skipped even if filled.
			query = NSString.stringWithFormat("SELECT talent_id FROM linkCharacterTalent WHERE character_id=%i AND use_weighting=%i", csid, i);

			SQLResult queryResult_1 = new SQLResult(Database.it().queryDatabase(query));

			long count = queryResult_1.getRowCount();
			if (count == 0)
			{
				break;
			}
			int selected = (int)(Dungeon.it().rand() % count);

			NSMutableDictionary row = queryResult_1.getSQLRow(selected);

			int talentID = row.objectForKey("talent_id").intValue();

			string talentQuery = NSString.stringWithFormat("SELECT * FROM Talents WHERE id=%i", talentID);
			SQLResult talentQueryResult = new SQLResult(Database.it().queryDatabase(talentQuery));
			NSMutableDictionary talent = UnitTalentFactory.it().convertSQLDictionaryToGameDictionary("base_talent_name", talentQueryResult.getSQLRow(0));
			talents.addObject(talent);
			// now get dependent talents

			query = NSString.stringWithFormat("SELECT dependent_talent_id FROM linkTalentDependencies WHERE talent_id=%i", talentID);

			// Every dependent of the chosen talent is appended. A dependent shared by two chosen
			// talents is added twice.
			SQLResult queryResult_2 = new SQLResult(Database.it().queryDatabase(query));
			int depcount = queryResult_2.getRowCount();
			for (int j = 0; j < depcount; j++)
			{
				string dependentTalentQuery = NSString.stringWithFormat("SELECT * FROM Talents WHERE id=%i", queryResult_2.intForColumnIndex(j, 0));
				SQLResult dependentTalentQueryResult = new SQLResult(Database.it().queryDatabase(dependentTalentQuery));
				NSMutableDictionary dependency = UnitTalentFactory.it().convertSQLDictionaryToGameDictionary("base_talent_name", dependentTalentQueryResult.getSQLRow(0));
				talents.addObject(dependency);
			}
		}

		dict.setObjectforKey(talents, "talents");
		// Random whole-degree facing converted to radians. For example, 90 gives 90 / 180 × π =
		// π/2.
		dict.setObjectforKey(NSNumber.numberWithFloat((RandomNumbers.NextNumber() % 360) / 180.0f * (float)System.Math.PI), "facing");
		return dict;

	}

	/// <summary>
	/// Loads the kit asset and asks it for a random mini. The first element of the filled array is
	/// an NSValue whose pointer is the mesh instance.
	/// </summary>
	public static RenderableInstanceMesh createRenderableInstanceMeshForKitPart(string kitName)
	{
		AssetInit key = new AssetInit(eAssetType.eAssetTypeKit);
		key.setFilename(kitName);
		key.setExtension("kit");

		AssetHandle kitWithMinisHandle = AssetManager.it().getAsset(key);

		KitAsset kitWithMinis = kitWithMinisHandle.getAsset<KitAsset>();

		NSMutableArray array = new NSMutableArray();
		kitWithMinis.generateRandomMini(ref array);

		NSValue pointerValue = (NSValue)array.objectAtIndex(0);

		RenderableInstanceMesh instance = (RenderableInstanceMesh)pointerValue.pointerValue();

		return instance;
	}

	/// <summary>
	/// Yaw angles for each direction, consistent with getFacing below. eDirectionS is 0,
	/// eDirectionE is π/2, eDirectionW is -π/2, eDirectionFirst is π, and the diagonals are
	/// quarter-turn steps between them. Unlisted values give 0.
	/// </summary>
	public static float getFacingFromDirection(eDirection direction)
	{
		switch (direction)
		{
			case eDirection.eDirectionFirst:
				return (float)System.Math.PI;
			case eDirection.eDirectionE:
				return (float)System.Math.PI / 2.0f;
			case eDirection.eDirectionS:
				return 0.0f;
			case eDirection.eDirectionW:
				return -(float)System.Math.PI / 2.0f;
			case eDirection.eDirectionStraightLast:
				return (float)System.Math.PI * 3.0f / 4.0f;
			case eDirection.eDirectionSE:
				return (float)System.Math.PI / 4.0f;
			case eDirection.eDirectionNW:
				return -(float)System.Math.PI * 3.0f / 4.0f;
			case eDirection.eDirectionSW:
				return -(float)System.Math.PI / 4.0f;
			default:

				return 0.0f;
		}
	}

	public static float getFacing(Unit from, Unit to)
	{
		// Facing oneself keeps the current facing and avoids a zero-length direction.
		if (from == to)
		{
			return from.getFacing();
		}

		return getFacing(from, to.getPosition());
	}

	/// <summary>
	/// Returns π minus the angle between the direction to the target and +y, negated when the
	/// target lies toward -x. Examples: a target along -y gives 0, along +x gives π/2, along -x
	/// gives -π/2, and along +y gives π.
	/// </summary>
	public static float getFacing(Unit from, UnityEngine.Vector4 to)
	{
		UnityEngine.Matrix4x4 fromTransform = from.getTransform();

		// Create direction to target
		UnityEngine.Vector4 directionToTarget = VectorMathHelpers.Vector4Subtract(to, fromTransform.GetColumn(3));
		// Directions of length 0.01 or less are left unnormalised, so no near-zero length is
		// divided by.
		if (VectorMathHelpers.Vector4Length(directionToTarget) > 0.01f)
		{
			directionToTarget = VectorMathHelpers.Vector4Normalize(directionToTarget);
		}

		// Get object direction
		UnityEngine.Vector4 forwardDirection = new UnityEngine.Vector4(0.0f, 1.0f, 0.0f, 1.0f);
		float dot = VectorMathHelpers.Vector4DotProduct(directionToTarget, forwardDirection);
		// Rounding can push dot slightly above 1, where Mathf.Acos returns NaN.
		if (dot > 1.0f)
		{
			dot = 1.0f;
		}

		// Angle between vectors
		float angleGoal = (float)System.Math.PI - UnityEngine.Mathf.Acos(dot);

		// Sign
		if (directionToTarget.x < 0.0f)
		{
			angleGoal = -angleGoal;
		}

		return angleGoal;
	}

	/// <summary>
	/// Checkerboard parity of the truncated x + y: odd sums give true. (-1 + 0) % 2 is -1 in C#,
	/// which is not 0, so it still counts as odd.
	/// </summary>
	public static bool pseudoFlipCoin(UnityEngine.Vector4 keyPos)
	{
		bool setting = !(((int)keyPos.x + (int)keyPos.y) % 2 == 0);

		return setting;
	}

	public static int getDungeonLevel()
	{
		return Adventure.it().getParty().getAverageLevelOfDungeonParty();
	}

	/// <summary>
	/// A miss (not exactly one row) returns 0 without caching, so the query runs again next time.
	/// </summary>
	public static int getUnitRace(int csid)
	{
		if (s_csidRaceMap.ContainsKey(csid))
		{
			return s_csidRaceMap[csid];
		}

		string query = NSString.stringWithFormat("SELECT race_id FROM CharacterSheets WHERE id=%i", csid);
		SQLResult queryResult = new SQLResult(Database.it().queryDatabase(query));

		if (queryResult.getRowCount() != 1)
		{
			return 0;
		}

		int race = queryResult.intForColumnIndex(0, 0);

		s_csidRaceMap.Add(csid, race);

		return race;
	}

	/// <summary>
	/// Same caching as getUnitRace, reading the gold column.
	/// </summary>
	public static int getUnitValue(int csid)
	{
		if (s_csidValueMap.ContainsKey(csid))
		{
			return s_csidValueMap[csid];
		}

		string query = NSString.stringWithFormat("SELECT gold FROM CharacterSheets WHERE id=%i", csid);
		SQLResult queryResult = new SQLResult(Database.it().queryDatabase(query));

		if (queryResult.getRowCount() != 1)
		{
			return 0;
		}

		int value = queryResult.intForColumnIndex(0, 0);

		s_csidValueMap.Add(csid, value);

		return value;
	}

	/// <summary>
	/// Same caching, reading ui_portrait. A non-single result returns 0 uncached.
	/// </summary>
	public static int getUnitIconID(int csid)
	{
		if (s_csidIconIDMap.ContainsKey(csid))
		{
			return s_csidIconIDMap[csid];
		}

		string query = NSString.stringWithFormat("SELECT ui_portrait FROM CharacterSheets WHERE id=%i", csid);

		SQLResult queryResult = new SQLResult(Database.it().queryDatabase(query));

		if (queryResult.getRowCount() != 1)
		{
			return 0;
		}

		int iconID = queryResult.intForColumnIndex(0, 0);

		s_csidIconIDMap.Add(csid, iconID);

		return iconID;
	}

	/// <summary>
	/// Same caching, reading xp. A non-single result returns 0 uncached.
	/// </summary>
	public static int getUnitXPAwarded(int csid)
	{
		if (s_csidXPMap.ContainsKey(csid))
		{
			return s_csidXPMap[csid];
		}

		string query = NSString.stringWithFormat("SELECT xp FROM CharacterSheets WHERE id=%i", csid);

		SQLResult queryResult = new SQLResult(Database.it().queryDatabase(query));

		if (queryResult.getRowCount() != 1)
		{
			return 0;
		}

		int xp = queryResult.intForColumnIndex(0, 0);

		s_csidXPMap.Add(csid, xp);

		return xp;
	}

	/// <summary>
	/// Finds the health bar joined to this character sheet. Row 0 is read and cached without
	/// checking the row count.
	/// </summary>
	public static int getHealthbarIDForUnitWithCSID(int csid)
	{
		if (!s_csidHealthBarIDMap.ContainsKey(csid))
		{
			SQLResult queryResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT Healthbars.id FROM Healthbars INNER JOIN CharacterSheets ON CharacterSheets.healthbar_id=Healthbars.id AND CharacterSheets.id=%i", csid)));
			int healthbarID = queryResult.intForColumnIndex(0, 0);

			s_csidHealthBarIDMap.Add(csid, healthbarID);

			return healthbarID;
		}
		else
		{
			return s_csidHealthBarIDMap[csid];
		}
	}

	/// <summary>
	/// Not cached. The stored display name is passed through localisation as a key, while the
	/// "Monster" fallback is returned as is.
	/// </summary>
	public static string getUnitDisplayName(int csid)
	{
		string query = NSString.stringWithFormat("SELECT display_name FROM CharacterSheets WHERE id=%i", csid);
		SQLResult queryResult = new SQLResult(Database.it().queryDatabase(query));

		if (queryResult.getRowCount() != 1)
		{
			return "Monster";
		}

		string nameString = Localisation.GetLocalisedString(queryResult.stringForColumnIndex(0, 0));

		return nameString;
	}

	public static string getBackingNameForTileSetWithID(int tileSetID)
	{
		SQLResult result = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT backing_texture_name FROM TileSets WHERE id=%i", tileSetID)));

		return result.stringForColumnIndex(0, 0);
	}

	/// <summary>
	/// The target must exist, be alive and be placed. Ranged owners may hit any visible unit,
	/// others only adjacent ones.
	/// </summary>
	public static bool enemyCanAttackItsTarget(Unit unit)
	{
		if (unit.getTarget() == null || !unit.getTarget().isAlive() || !unit.getTarget().isPlaced())
		{
			return false;
		}

		UnitList possibleTargets = new UnitList();
		if (unit.getOwner().isRanged())
		{
			unit.getListOfVisibleUnits(possibleTargets);
		}
		else
		{
			unit.getListOfAdjacentUnits(possibleTargets);
		}

		return possibleTargets.Contains(unit.getTarget());
	}

	/// <summary>
	/// Scans the four diagonal directions for `to`. A diagonal step is allowed only when both
	/// orthogonal tiles flanking the corner exist and are neighbours of both tiles, so corners
	/// cannot be cut. If `to` is not a diagonal neighbour, the scan ends at 8 and falls to the
	/// default false.
	/// </summary>
	public static bool isDiagonalMoveValid(DungeonTile from, DungeonTile to)
	{
		// actually a graph is the right data structure for this, but for these only 4 neighbors so cheap to just check it out for now
		int first;
		// Values 4 to 7, cast to eDirection, are the four diagonal cases handled in the switch
		// below.
		for (first = 4; first < 8; first++)
		{
			if (from.getNeighbour((eDirection)first) == to)
			{
				break;
			}
		}

		if (first == 0)
		{
			return false;
		}

		switch ((eDirection)first)
		{
			case eDirection.eDirectionStraightLast:
				return from.getNeighbour(eDirection.eDirectionFirst) != null
					&& from.getNeighbour(eDirection.eDirectionFirst) == to.getNeighbour(eDirection.eDirectionW)
					&& from.getNeighbour(eDirection.eDirectionE) != null
					&& from.getNeighbour(eDirection.eDirectionE) == to.getNeighbour(eDirection.eDirectionS);

			case eDirection.eDirectionSE:
				// For eDirectionSE, from's S neighbour must be to's W neighbour, and from's E
				// neighbour must be to's eDirectionFirst neighbour.
				return from.getNeighbour(eDirection.eDirectionS) != null
					&& from.getNeighbour(eDirection.eDirectionS) == to.getNeighbour(eDirection.eDirectionW)
					&& from.getNeighbour(eDirection.eDirectionE) != null
					&& from.getNeighbour(eDirection.eDirectionE) == to.getNeighbour(eDirection.eDirectionFirst);

			case eDirection.eDirectionSW:
				return from.getNeighbour(eDirection.eDirectionS) != null
					&& from.getNeighbour(eDirection.eDirectionS) == to.getNeighbour(eDirection.eDirectionE)
					&& from.getNeighbour(eDirection.eDirectionW) != null
					&& from.getNeighbour(eDirection.eDirectionW) == to.getNeighbour(eDirection.eDirectionFirst);

			case eDirection.eDirectionNW:
				return from.getNeighbour(eDirection.eDirectionFirst) != null
					&& from.getNeighbour(eDirection.eDirectionFirst) == to.getNeighbour(eDirection.eDirectionE)
					&& from.getNeighbour(eDirection.eDirectionW) != null
					&& from.getNeighbour(eDirection.eDirectionW) == to.getNeighbour(eDirection.eDirectionS);

			default:
				return false;
		}
	}

	/// <summary>
	/// The factory gets a deep copy, so the new talent does not share the TalentManager's
	/// dictionary.
	/// </summary>
	public static IUnitTalent createTalentWithID(int talentID)
	{
		NSDictionary talentDictionary = TalentManager.it().getDictionaryForTalentWithID(talentID);

		NSMutableDictionary talentCopy = talentDictionary.copyMutableDeep();

		IUnitTalent outTalent = UnitTalentFactory.it().createObject(talentCopy);

		return outTalent;
	}

	public static IUnitTalent createAndAddTalentToUnit(Unit target, int talentID)
	{
		IUnitTalent talent = createTalentWithID(talentID);
		talent.addToUnitPermanent(target);

		return talent;
	}

	/// <summary>
	/// endState and hitCount are passed straight to addToUnitTemporary, which decides when the
	/// talent ends.
	/// </summary>
	public static IUnitTalent createAndAddTalentToUnitTemporary(Unit target, int talentID, string endState, int hitCount)
	{
		IUnitTalent talent = createTalentWithID(talentID);
		talent.addToUnitTemporary(target, endState, hitCount);

		return talent;
	}

	public static IUnitTalent createAndAddStatModTalentToUnitTemporary(Unit target, string endState, int hitCount, NSMutableArray propertyModifiers)
	{
		IUnitTalent talent = createStatModTalent(propertyModifiers);
		talent.addToUnitTemporary(target, endState, hitCount);

		return talent;
	}

	/// <summary>
	/// propertyModifiers must hold at least 17 entries. Entry i becomes the modifier under key "i",
	/// the same slot key createUnitDictionaryFromCSID uses for that stat.
	/// </summary>
	public static IUnitTalent createStatModTalent(NSMutableArray propertyModifiers)
	{
		NSMutableDictionary talentDict = new NSMutableDictionary();
		// populate the stat modifiers by table
		for (int i = 0; i < 17; i++)
		{
			string charSheetPropAsString = NSString.stringWithFormat("%i", i);
			talentDict.setObjectforKey(propertyModifiers[i], charSheetPropAsString);
		}

		talentDict.setObjectforKey("stat_modifier", "type");
		talentDict.setObjectforKey(1, "invisiblestatus");

		IUnitTalent modTalent = UnitTalentFactory.it().createObject(talentDict);

		return modTalent;
	}

	/// <summary>
	/// The stun talent needs only its type, and it is attached temporarily like the other temporary
	/// helpers.
	/// </summary>
	public static IUnitTalent createAndAddAIStunTalentToUnitTemporary(Unit target, string endState, int hitCount)
	{
		NSMutableDictionary talentDict = new NSMutableDictionary();
		talentDict.setObjectforKey("apply_stun_on_ai", "type");

		IUnitTalent modTalent = UnitTalentFactory.it().createObject(talentDict);
		modTalent.addToUnitTemporary(target, endState, hitCount);

		return modTalent;
	}

	public static int getManaCostForTalent(int talentID)
	{
		// This starting 1 is always replaced: by the cached value, the row value, or 0 when there
		// is no row.
		int manaCost = 1;

		if (s_talentIDManaCostMap.ContainsKey(talentID))
		{
			manaCost = s_talentIDManaCostMap[talentID];
		}
		else
		{
			string query = NSString.stringWithFormat("SELECT mana_cost FROM linkTalentMetadata WHERE talent_id=%i", talentID);
			SQLResult queryResult = new SQLResult(Database.it().queryDatabase(query));
			if (queryResult.getRowCount() != 0)
			{
				manaCost = queryResult.intForColumnIndex(0, 0);
			}
			else
			{
				manaCost = 0;
			}

			s_talentIDManaCostMap.Add(talentID, manaCost);
		}

		return manaCost;
	}

	/// <summary>
	/// Adds the value of each alter_power_cost talent to the base cost, then clamps the total at 0.
	/// A non-zero base never drops below 1. Example: base 3 with modifiers totalling -5 gives -2,
	/// then 0, then 1. Every such talent must be a UnitTalentWithValue or the cast throws.
	/// </summary>
	public static int getManaCostForTalent(Unit caster, int talentID)
	{
		int manaCost = getManaCostForTalent(talentID);

		UnitTalentList talentList = new UnitTalentList();
		caster.getTalentList("alter_power_cost", talentList);

		int manaMod = manaCost;
		foreach (IUnitTalent talent in talentList)
		{
			UnitTalentWithValue valueTalent = (UnitTalentWithValue)talent;
			manaMod += (int)valueTalent.getValue();
		}

		if (manaMod < 0)
		{
			manaMod = 0;
		}

		if (manaMod == 0 && manaCost != 0)
		{
			manaMod = 1;
		}

		return manaMod;
	}

	/// <summary>
	/// A power of zero or less, or a unit with no power store, always counts as affordable.
	/// Otherwise wind power plus additional power must reach the amount.
	/// </summary>
	public static bool unitHasPower(Unit unit, int power)
	{
		if (power <= 0)
		{
			return true;
		}

		UnitTalentPowerStore powerStore = unit.getPowerStore();
		if (powerStore == null)
		{
			return true;
		}

		int totalPower = powerStore.getWindPower() + powerStore.getAdditionalPower();

		return totalPower >= power;
	}

	/// <summary>
	/// Returns false while there are no unit groups or any player unit is alive. A missing player
	/// group counts as all dead. Each call that gets past these checks creates and pushes a new
	/// finished state and returns true.
	/// </summary>
	public static bool checkForDungeonDefeated()
	{
		if (Dungeon.it().getUnitGroupCount() == 0)
		{
			return false;
		}

		UnitGroup playerUnitGroup = Dungeon.it().getPlayerUnitGroup();
		if (playerUnitGroup != null)
		{
			int playerUnitCount = playerUnitGroup.getUnitCount();

			for (int i = 0; i < playerUnitCount; i++)
			{
				Unit currentUnit = playerUnitGroup.getUnit(i);

				if (currentUnit.isAlive())
				{
					return false;
				}
			}
		}

		// if we get here, then we're all dead, so the dungeon is lost
		DungeonState defeatState = DungeonStateFactory.it().createObject(DungeonStateDungeonFinished.getNameStatic());
		if (defeatState != null)
		{
			Dungeon.it().pushState(defeatState);
		}

		return true;
	}
}
