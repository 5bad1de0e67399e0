// map icon effects of each dungeon colour, one a set of icons (IconType)
public static class GlobalMembersMapLocationRepresentation
{
	/// <summary>
	/// Each array is indexed by IconType: 0 orcs and goblins, 1 Averland, 2 Skaven. So
	/// c_whiteDungeonIntroIcon[(int)IconType.eAverlandIcons] is "white_dungeon_intro_averland", and
	/// the orc and goblin entry is the name with no suffix.
	/// </summary>
	public static string[] c_whiteDungeonIntroIcon = new string[] { "white_dungeon_intro", "white_dungeon_intro_averland", "white_dungeon_intro_skaven" };
	/// <summary>
	/// The idle, highlight and hide sets keep the same three-entry order as the intro set.
	/// </summary>
	public static string[] c_whiteDungeonIdleIcon = new string[] { "white_dungeon_idle", "white_dungeon_idle_averland", "white_dungeon_idle_skaven" };
	public static string[] c_whiteDungeonHighlightIcon = new string[] { "white_dungeon_highlighted", "white_dungeon_highlighted_averland", "white_dungeon_highlighted_skaven" };
	public static string[] c_whiteDungeonHideIcon = new string[] { "white_dungeon_hide", "white_dungeon_hide_averland", "white_dungeon_hide_skaven" };

	/// <summary>
	/// Red names differ from white only in the colour prefix; adding an IconType needs a new entry
	/// in all twelve arrays.
	/// </summary>
	public static string[] c_redDungeonIntroIcon = new string[] { "red_dungeon_intro", "red_dungeon_intro_averland", "red_dungeon_intro_skaven" };
	public static string[] c_redDungeonIdleIcon = new string[] { "red_dungeon_idle", "red_dungeon_idle_averland", "red_dungeon_idle_skaven" };
	public static string[] c_redDungeonHighlightIcon = new string[] { "red_dungeon_highlighted", "red_dungeon_highlighted_averland", "red_dungeon_highlighted_skaven" };
	public static string[] c_redDungeonHideIcon = new string[] { "red_dungeon_hide", "red_dungeon_hide_averland", "red_dungeon_hide_skaven" };

	/// <summary>
	/// Black sets close the list; a dungeon colour other than white, red or black has no icons
	/// here.
	/// </summary>
	public static string[] c_blackDungeonIntroIcon = new string[] { "black_dungeon_intro", "black_dungeon_intro_averland", "black_dungeon_intro_skaven" };
	public static string[] c_blackDungeonIdleIcon = new string[] { "black_dungeon_idle", "black_dungeon_idle_averland", "black_dungeon_idle_skaven" };
	public static string[] c_blackDungeonHighlightIcon = new string[] { "black_dungeon_highlighted", "black_dungeon_highlighted_averland", "black_dungeon_highlighted_skaven" };
	public static string[] c_blackDungeonHideIcon = new string[] { "black_dungeon_hide", "black_dungeon_hide_averland", "black_dungeon_hide_skaven" };
}
