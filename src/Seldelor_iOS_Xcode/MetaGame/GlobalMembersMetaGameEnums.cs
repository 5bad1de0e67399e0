/// <summary>
/// Shared game tables: the section keys of a saved game, HUD, map and spell sound names, warrior
/// class display names and magic-type localisation keys, item-quality name colours, two highlight
/// colours, and each map region's highest dungeon level. The arrays are read by position, so their
/// order must follow the enums that index them; for example
/// eMetaSaveKey.eMetaSaveKeySettlementsVisited, 8, picks "settlements_visited". s_itemQuality has
/// four entries, the first two both white, and s_mapRegionMaxLevel gives region index 0 a top level
/// of 10.
/// </summary>
public static class GlobalMembersMetaGameEnums
{
	// the sections of a saved game
	public static string[] c_metaSaveKey = new string[]
	{
		"adventure",
		"party",
		"map_status",
		"achievements",
		"prerequisites",
		"blackboard",
		"quest_generation",
		"aliases",
		"settlements_visited",
		"critters_killed",
		"greenskins_killed",
		"skavens_killed",
		"runes_inscribed"
	};

	// sound effects
	public static string s_hud_select = "HUD_Select";
	/// <summary>
	/// Sound names are handed unchanged to AudioManager.playSFX, as the settlement screens do with
	/// s_hud_option, so renaming one changes which sound is asked for.
	/// </summary>
	public static string s_hud_confirm = "HUD_Confirm";
	public static string s_hud_back = "HUD_Back";
	public static string s_hud_option = "HUD_Option";
	public static string s_hud_error = "HUD_Error";
	public static string s_hud_gold = "HUD_Gold";
	public static string s_hud_equip_weapon = "HUD_Equip_Weapon";
	public static string s_hud_event_appear = "HUD_Event_Appear";
	public static string s_hud_event_disappear = "HUD_Event_Disappear";
	/// <summary>
	/// Map sounds use the same by-name lookup as the HUD ones.
	/// </summary>
	public static string s_map_select_location = "Map_Select_Location";
	public static string s_map_point_drop = "Map_Point_Drop";
	public static string s_map_location_discovered = "Map_Location_Discovered";
	/// <summary>
	/// Spell and buff sounds follow the same rule.
	/// </summary>
	public static string s_spell_teleport = "Spell_Teleport";
	public static string s_spell_sleep = "Spell_Sleep";
	public static string s_positive_buff = "Positive_Buff";
	public static string s_negative_buff = "Negative_Buff";

	// by WQWarriorType
	public static string[] s_warriorTypeNames = new string[]
	{
		"None",
		"Norse Marauder",
		"Elf Waywatcher",
		"Dwarf Ironbreaker",
		"Grey Wizard",
		"Dwarf Trollslayer",
		"Warrior Priest",
		"Arch Mage",
		"Bright Wizard",
		"Shadow Warrior",
		"Ogre Irongut",
		"Witch Hunter"
	};

	// by WQMagicType; localisation keys
	public static string[] s_magicTypeNames = new string[]
	{
		"LOC_MAGIC_NONE",
		"LOC_MAGIC_OFFENSIVE",
		"LOC_MAGIC_DEFENSIVE",
		"LOC_MAGIC_BLESSED",
		"LOC_MAGIC_WINDS",
		"LOC_MAGIC_FAITH"
	};

	// by WQItemQuality: the colour of an item's name
	public static UIColor[] s_itemQuality = new UIColor[]
	{
		UIColor.colorWithRedgreenbluealpha(1.0f, 1.0f, 1.0f, 1.0f),
		UIColor.colorWithRedgreenbluealpha(1.0f, 1.0f, 1.0f, 1.0f),
		UIColor.colorWithRedgreenbluealpha(0.2f, 0.6f, 1.0f, 1.0f),
		UIColor.colorWithRedgreenbluealpha(1.0f, 0.75f, 0.1f, 1.0f)
	};

	/// <summary>
	/// Highlight green, kept apart from the quality colours and not picked by any quality index.
	/// </summary>
	public static UIColor s_colourHighlightGreen = UIColor.colorWithRedgreenbluealpha(0.2f, 0.8f, 0.2f, 1.0f);
	/// <summary>
	/// Highlight red, with a little green and blue mixed in, so it is not pure red.
	/// </summary>
	public static UIColor s_colourHighlightRed = UIColor.colorWithRedgreenbluealpha(0.85f, 0.15f, 0.1f, 1.0f);

	// by WQMapRegion: the highest dungeon level a region's quests reach
	public static int[] s_mapRegionMaxLevel = new int[] { 10, 4, 6, 8, 10 };
}
