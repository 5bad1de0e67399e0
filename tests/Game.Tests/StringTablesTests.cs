using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The string tables: every key the code, the layouts and the data name has its text in each of the five languages, and
// the screens of a new game show text, not keys.
public class StringTablesTests
{
	/// <summary>
	/// an upper-case word followed by at least one underscore part: "QUEST_TITLE_1" matches, "Gold"
	/// does not
	/// </summary>
	const string KeyShape = "^[A-Z][A-Z0-9]*(_[A-Z0-9]+)+$";

	// the columns of the data that the code hands to Localisation.GetLocalisedString (a value not shaped as a key is plain text)
	static readonly string[] s_keyColumns = {
		"SELECT architype, description FROM HeroTypes",
		"SELECT display_name FROM CharacterSheets",
		"SELECT display_name FROM Denizen",
		"SELECT name FROM MonsterTable",
		"SELECT action_text FROM RollConditions",
		"SELECT display_name FROM Quests",
		"SELECT name FROM QuestsBlack",
		"SELECT display_name FROM MapLocation",
		"SELECT name FROM MapLocationTypes",
		"SELECT name FROM ItemEquippableTypes",
		"SELECT display_name, description, rp_description FROM Items",
		"SELECT display_name, type_description FROM Abilities",
		"SELECT display_name, description, rp_description FROM Talents",
		"SELECT basic_description, subtitle, description_a, description_b, description_c FROM ExpansionPacks",
		"SELECT display_name FROM ExpansionPackTypes",
		"SELECT display_name FROM JournalContents",
		"SELECT journal_entry FROM JournalPages",
		"SELECT display_name FROM SettlementLocation",
		"SELECT display_name FROM Vendors",
		"SELECT display_text FROM Tutorials",
		"SELECT tip FROM Tips",
		"SELECT p1, p2, p3, p4, p5, p6, p7, p8, p9, p10, p11, p12, p13, p14, p15, p16, p17, p18, p19, p20 FROM Events",
	};

	[Fact]
	public void EveryKeyTheCodeTheLayoutsAndTheDataNameIsInAllFiveTables()
	{
		GameRunner.BootToOpeningScreen();
		string src = Path.Combine(ProjectRoot(), "src");
		SortedSet<string> keys = new SortedSet<string>();

		// the code's literal keys
		foreach (string file in Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories))
		{
			// only calls passing a single string literal are matched; keys built at run time are
			// not seen, and the index tables below cover those
			foreach (Match match in Regex.Matches(File.ReadAllText(file), "GetLocalisedString\\(\\s*\"([^\"]+)\"\\s*\\)"))
			{
				keys.Add(match.Groups[1].Value);
			}
		}
		// the code's tables of keys, picked by index
		AddKeysOf(keys, typeof(GlobalMembersBoardColourAsset), "s_characterPropertyNames");
		AddKeysOf(keys, typeof(GlobalMembersMetaGameEnums), "s_magicTypeNames");
		AddKeysOf(keys, typeof(GlobalMembersBlueQuestStatus), "s_difficultyDescription");
		AddKeysOf(keys, typeof(QuestMillSetup), "s_rumourTitles");

		// the labels a layout localises as it wakes (SetLabelText)
		foreach (string layout in Directory.GetFiles(Path.Combine(src, "Assets/Resources/Prefabs/UI"), "*.prefab"))
		{
			string text = null;
			bool localised = false;
			foreach (string raw in File.ReadAllLines(layout))
			{
				string line = raw.Trim();
				// this line marks a label that localises its text as it wakes
				if (line == "+ SetLabelText")
				{
					localised = true;
				}
				else if (line.StartsWith("text = "))
				{
					// the label's text is the key; the last text line seen before the object ends
					// is the one kept
					text = line.Substring("text = ".Length);
				}
				else if (line.Length > 0 && !line.StartsWith("#") && !line.StartsWith("+") && !line.Contains(" = "))
				{
					// the next object
					AddIf(keys, localised, text);
					text = null;
					localised = false;
				}
			}
			// the file's last object has no line after it to trigger recording, so it is recorded
			// here
			AddIf(keys, localised, text);
		}

		// the data's keys, and the use-by keys the items' warriors make
		foreach (string query in s_keyColumns)
		{
			SQLResult result = new SQLResult(Database.it().queryDatabase(query));
			for (int row = 0; row < result.getRowCount(); ++row)
			{
				for (int column = 0; column < result.getColumnCount(); ++column)
				{
					string value = result.stringForColumnIndex(row, column);
					// only values shaped as keys are added; anything else is plain text
					AddIf(keys, value != null && Regex.IsMatch(value, KeyShape), value);
				}
			}
		}
		SQLResult items = new SQLResult(Database.it().queryDatabase("SELECT id FROM Items"));
		for (int row = 0; row < items.getRowCount(); ++row)
		{
			string useBy = ItemManager.it().getTemplate(items.intForColumnIndex(row, 0)).getUseBy();
			AddIf(keys, !string.IsNullOrEmpty(useBy), useBy);
		}

		// and every table holds English's keys
		foreach (Match match in Regex.Matches(File.ReadAllText(Path.Combine(src, "Assets/Resources/Strings/English.txt")), "^\"([^\"]+)\"", RegexOptions.Multiline))
		{
			keys.Add(match.Groups[1].Value);
		}

		StringTable table = GameObject.Find("StringTable").GetComponent<StringTable>();
		foreach (Localisation.SupportedLanguages language in new Localisation.SupportedLanguages[] { Localisation.SupportedLanguages.eLanguageEnglish, Localisation.SupportedLanguages.eLanguageFrench, Localisation.SupportedLanguages.eLanguageGerman, Localisation.SupportedLanguages.eLanguageItalian, Localisation.SupportedLanguages.eLanguageSpanish })
		{
			Localisation.SetLanguage(language);
			// without a reload the table would keep the previous language's strings
			table.ReloadStrings();
			List<string> missing = new List<string>();
			foreach (string key in keys)
			{
				if (!StringTable.ContainsKey(key))
				{
					missing.Add(key);
				}
			}
			// the missing keys are collected first, so one failure lists all of them for the
			// language
			Assert.True(missing.Count == 0, language + " has no text for " + missing.Count + " keys: " + string.Join(", ", missing));
		}
	}

	// From the start, in English or in the language chosen on the settings screen: the opening intro of a new game; then
	// (the game started again) the map, the village, the inventory and an item's card; then (again) the dungeon's HUD.
	[Theory]
	[InlineData(null)]
	[InlineData("french")]
	public void TheScreensOfANewGameShowTextAndNoBareKeys(string languageButton)
	{
		GameRunner.BootToOpeningScreen();
		GameRunner.StepUntilTheMenuShows();
		// null stays in the default language, English
		if (languageButton != null)
		{
			// kept so that the wait below can tell when a new opening screen has replaced this one
			OpeningScreenController before = (OpeningScreenController)GameControl.it().getCurrentGameViewController();
			GameRunner.Tap("settingsButton");
			GameRunner.StepUntilShowing(OverlayComponentType.eOverlaySettings);
			GameRunner.Step(3);
			GameRunner.Tap(languageButton);
			GameRunner.Tap("m_OKButton");
			GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is OpeningScreenController && GameControl.it().getCurrentGameViewController() != before; }, 300, "the opening screen again");
			GameRunner.StepUntilTheMenuShows();
		}
		// read after any switch; the final check shows the language survives both restarts
		Localisation.SupportedLanguages language = Localisation.GetLanguage();
		AssertNoBareKeys("the opening screen");
		GameRunner.StartNewGameFromTheMenu(false);
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewTextLarge; }, 300, "the opening intro");
		AssertNoBareKeys("the opening intro");

		GameRunner.Restart();
		MapRunner.NewPartyOnTheMap("Reading Party");
		Adventure.it().getParty().createNewWarriorSet();
		AssertNoBareKeys("the map");
		MapRunner.TapMapLocation(37);
		AssertNoBareKeys("the village's card");
		GameRunner.Tap("settlementTravelButton");
		GameRunner.StepUntil(delegate { return SettlementScreen.it().isInSettlement(); }, 900, "the settlement's square");
		AssertNoBareKeys("the settlement");
		GameRunner.Tap("m_inventoryButton");
		GameRunner.StepUntilShowing(OverlayComponentType.eOverlayCharacterView);
		GameRunner.Step(2);
		// the first socket of the green inventory view holds the item whose card is checked
		InventoryTests.Press(InventoryTests.Sockets("m_greenInventoryView")[0]);
		GameRunner.StepUntilShowing(OverlayComponentType.eOverlayItemCard);
		AssertNoBareKeys("an item's card");

		GameRunner.Restart();
		DungeonRunner.EnterDungeonWithANewParty();
		DungeonRunner.StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		AssertNoBareKeys("the dungeon");
		Assert.Equal(language, Localisation.GetLanguage());
	}

	// the labels showing: some text, and none a string key (or holding one) in place of its text
	static void AssertNoBareKeys(string where)
	{
		// the steps let the labels fill before they are read
		GameRunner.Step(10);
		int shown = 0;
		List<string> bare = new List<string>();
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
		{
			if (!string.IsNullOrEmpty(label.text))
			{
				++shown;
				// the word boundaries also catch a key embedded in longer text
				if (Regex.IsMatch(label.text, "\\b[A-Z][A-Z0-9]*(_[A-Z0-9]+)+\\b"))
				{
					bare.Add(label.name + ": " + label.text);
				}
			}
		}
		// guards against passing on a screen that shows nothing
		Assert.True(shown > 0, "no text on " + where);
		Assert.True(bare.Count == 0, where + " shows keys: " + string.Join(" / ", bare));
	}


	static void AddIf(SortedSet<string> keys, bool condition, string key)
	{
		// null keys are skipped, so callers can pass lookups that found nothing
		if (condition && key != null)
		{
			keys.Add(key);
		}
	}

	static void AddKeysOf(SortedSet<string> keys, Type type, string field)
	{
		foreach (string key in (string[])type.GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null))
		{
			AddIf(keys, key.Length > 0, key);
		}
	}

	// the folder of the project (src/ beside tests/)
	static string ProjectRoot()
	{
		DirectoryInfo folder = new DirectoryInfo(AppContext.BaseDirectory);
		// walks up from the output folder until src/Game.csproj is found; if none exists up to the
		// root, Parent becomes null and the loop throws
		while (!File.Exists(Path.Combine(folder.FullName, "src", "Game.csproj")))
		{
			folder = folder.Parent;
		}
		return folder.FullName;
	}
}
