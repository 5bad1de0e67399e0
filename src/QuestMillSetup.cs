/*
 * Builds and reads white quests from the rumour mill. createQuest makes a dictionary holding the
 * location, a weighted random rumour type, primary and secondary denizens for that location, a
 * dungeon size and a details dictionary. An instance wraps such a dictionary and reads back the
 * rumour type, title, denizens and details.
 */
using ExtensionMethods;

// a white quest from the rumour mill: what it asks for, where, and who lives there
public class QuestMillSetup
{
	/// <summary>
	/// The entries are indexed by RumourType value, so their order has to match the enum for
	/// getQuestTitle.
	/// </summary>
	static string[] s_rumourTitles = new string[] { "RUMOUR_KILL", "RUMOUR_LEGENDARY_ITEM", "RUMOUR_RESCUE" };

	public QuestMillSetup(NSMutableDictionary dictionary)
	{
		m_dictionary = dictionary;
	}

	public static NSMutableDictionary createQuest(int locationID)
	{
		NSMutableDictionary quest = new NSMutableDictionary();

		RumourType rumourType = (RumourType)GlobalMembersMathsFunctions.GetRandomValueWeighted(GlobalMembersRumourMillEnums.s_rumourWeights, 3, 100);
		WQDenizen primaryDenizens = GlobalMembersRumourMillEnums.GetPrimaryDenizenForMapLocation(locationID);
		WQDenizen secondaryDenizens = GlobalMembersRumourMillEnums.GetSecondaryDenizensFromPrimaryDenizens(primaryDenizens);

		quest.setObjectforKey(locationID, "location_id");
		quest.setObjectforKey((int)rumourType, "rumour_type");
		quest.setObjectforKey((int)primaryDenizens, "primary_denizens");
		quest.setObjectforKey((int)secondaryDenizens, "secondary_denizens");
		// The remainder of 3 gives a dungeon size of 0, 1 or 2.
		quest.setObjectforKey((int)(RandomNumbers.NextNumber() % 3), "dungeon_size");

		NSMutableDictionary details = new NSMutableDictionary();
		if (rumourType == RumourType.eRumourLegendaryItem)
		{
			SQLResult items = new SQLResult(Database.it().queryDatabase("SELECT id FROM Items WHERE is_legendary=1"));
			int itemTemplateID = 0;
			if (items.getRowCount() > 0)
			{
				// Picks a random legendary item row; with 5 rows and a draw of 12, row 2 is used.
				// When no row exists, the id stays 0.
				itemTemplateID = items.intForColumnIndex(RandomNumbers.NextNumber() % items.getRowCount(), 0);
			}
			details.setObjectforKey(itemTemplateID, "item_template_id");
		}
		// details is stored for every rumour type, left empty except for legendary items, so
		// getQuestDetails finds it for quests made here.
		quest.setObjectforKey(details, "details");

		return quest;
	}

	public RumourType getQuestRumourType()
	{
		return (RumourType)m_dictionary.objectForKey("rumour_type").intValue();
	}

	public string getQuestTitle()
	{
		string title = Localisation.GetLocalisedString(s_rumourTitles[(int)getQuestRumourType()]);
		MapLocation location = MapLocationData.it().getMapLocation(m_dictionary.objectForKey("location_id").intValue());
		if (location == null)
		{
			return title;
		}
		// Gives "title: location name"; when the location isn't found, only the title is returned.
		return NSString.stringWithFormat("%: %", title, location.getDisplayName());
	}

	public WQDenizen getPrimaryDenizens()
	{
		return (WQDenizen)m_dictionary.objectForKey("primary_denizens").intValue();
	}

	public string getPrimaryDenizenString()
	{
		SQLResult result = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT display_name FROM Denizen WHERE id=%i", (int)getPrimaryDenizens())));
		if (result.getRowCount() == 0)
		{
			// An empty string is returned when no Denizen row has that id.
			return string.Empty;
		}
		return Localisation.GetLocalisedString(result.stringForColumnIndex(0, 0));
	}

	public NSMutableDictionary getQuestDetails()
	{
		return (NSMutableDictionary)m_dictionary.objectForKey("details");
	}

	NSMutableDictionary m_dictionary;
}
