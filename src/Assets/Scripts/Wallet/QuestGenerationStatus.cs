/*
 * Keeps the quest setups offered at white-dungeon locations, in two dictionaries keyed by location
 * ID as a string: saved quests and the current batch of generated quests.
 * generateNewQuestsAtLocation clears the current batch. It then asks
 * getFreeWhiteDungeonSlotsAtLocation for the linked white-dungeon locations that have no saved
 * quest, and gives each one a new quest whose title is not already in the batch.
 * getQuestSetupForLocation checks saved quests first, so a saved quest hides a current quest for
 * the same location. Both dictionaries and two ints go through _saveDictionary and the dictionary
 * constructor under fixed keys.
 */
using ExtensionMethods;
public class QuestGenerationStatus
{
	/// <summary>
	/// Quest dictionaries keyed by location ID string. A key here removes that location from the
	/// free slots and wins in getQuestSetupForLocation. Nothing in this class adds entries.
	/// </summary>
	private NSMutableDictionary m_savedQuests;
	/// <summary>
	/// Emptied and refilled as a whole on each generateNewQuestsAtLocation call.
	/// </summary>
	private NSMutableDictionary m_currentWhiteQuests;
	private int m_currentBlueQuestLocation;
	private int m_blueQuestSeed;

	public QuestGenerationStatus()
	{
		m_currentBlueQuestLocation = 0;
		m_blueQuestSeed = 0;
		
		m_savedQuests = new NSMutableDictionary();
		
		m_currentWhiteQuests = new NSMutableDictionary();
		// Both dictionaries must exist before this call, because generation clears the current
		// quests and reads the saved ones.
		generateNewQuestsAtLocation(37);
	}

	public QuestGenerationStatus(NSMutableDictionary dictionary)
	{
		// isSaving is fixed false, so only the load branches run. A null dictionary leaves both
		// dictionaries null, and later calls that touch them need them set.
		bool isSaving = false;
		if(dictionary != null)
		{
			if(isSaving) { dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_currentBlueQuestLocation), "m_currentBlueQuestLocation"); } else { GlobalMembersNSNumberHelper.NSNumberToValue(GlobalMembersSaveLoad.ObjectForKey<int>(dictionary, "m_currentBlueQuestLocation", 0), ref m_currentBlueQuestLocation); }
			if(isSaving) { dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_blueQuestSeed), "m_blueQuestSeed"); } else { GlobalMembersNSNumberHelper.NSNumberToValue(GlobalMembersSaveLoad.ObjectForKey<int>(dictionary, "m_blueQuestSeed", 0), ref m_blueQuestSeed); }
			m_savedQuests = (NSMutableDictionary)(dictionary.objectForKey("m_savedQuests"));
			m_currentWhiteQuests = (NSMutableDictionary)(dictionary.objectForKey("m_currentWhiteQuests"));
		}
	}

	public virtual void Dispose()
	{
		m_currentWhiteQuests.release();
		m_savedQuests.release();
	}

	public virtual void _saveDictionary(NSMutableDictionary dictionary)
	{
		// isSaving is fixed true, so only the save branches run. The keys match the ones the
		// loading constructor reads.
		bool isSaving = true;
		if(isSaving) { dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_currentBlueQuestLocation), "m_currentBlueQuestLocation"); } else { GlobalMembersNSNumberHelper.NSNumberToValue(GlobalMembersSaveLoad.ObjectForKey<int>(dictionary, "m_currentBlueQuestLocation", 0), ref m_currentBlueQuestLocation); }
		if(isSaving) { dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_blueQuestSeed), "m_blueQuestSeed"); } else { GlobalMembersNSNumberHelper.NSNumberToValue(GlobalMembersSaveLoad.ObjectForKey<int>(dictionary, "m_blueQuestSeed", 0), ref m_blueQuestSeed); }
		dictionary.setObjectforKey(m_savedQuests, "m_savedQuests");
		dictionary.setObjectforKey(m_currentWhiteQuests, "m_currentWhiteQuests");
	}

	public void generateNewQuestsAtLocation(int currentLocationID)
	{
		// Clearing first means isDuplicate compares only against quests placed earlier in this
		// same call.
		m_currentWhiteQuests.removeAllObjects();

		NSMutableArray freeSlots = getFreeWhiteDungeonSlotsAtLocation(currentLocationID);
		foreach(int locationID in freeSlots)
		{
			NSMutableDictionary quest = QuestMillSetup.createQuest(locationID.intValue());
			QuestMillSetup setupQuest = new QuestMillSetup(quest);
			// Regenerates until createQuest gives a title not yet used in this batch. The loop has
			// no other exit.
			while (isDuplicate(setupQuest))
			{
				quest = QuestMillSetup.createQuest(locationID.intValue());
				setupQuest = new QuestMillSetup(quest);
			}
			m_currentWhiteQuests.setObjectforKey(quest, locationID.stringValue());
		}
	}

	public NSMutableArray getFreeWhiteDungeonSlotsAtLocation(int locationID)
	{
		// Follows the location links from currentLocationID; only the destination IDs are read.
		string zSql = NSString.stringWithFormat(@"SELECT end_location_id FROM linkLocationNetwork WHERE start_location_id=%i", locationID);
		SQLResult sqlResult = new SQLResult(Database.it().queryDatabase(zSql));
		
		NSMutableArray locationIDs = new NSMutableArray();
		for(int i = 0; i < sqlResult.getRowCount(); i++)
		{
			int endLocationID = sqlResult.intForColumnIndex(i, 0);
			MapLocation ml = MapLocationData.it().getMapLocation(endLocationID);
			// A linked location counts as free only if it is a white dungeon and has no saved
			// quest. For example, links to 5 (white, unsaved) and 6 (white, saved) yield just 5.
			if(ml.getLocationType().isWhiteDungeon() == false)
			{
				continue;
			}
			DictionaryValueItem savedVal = m_savedQuests.objectForKey(endLocationID.stringValue());
			if(savedVal != null)
			{
				continue;
			}
			locationIDs.addObject(endLocationID);
		}
		
		return locationIDs;
	}

	public NSMutableDictionary getQuestSetupForLocation(int locationID)
	{
		// Saved quests take priority. The result is null when neither dictionary has the key.
		NSMutableDictionary saveQuest = (NSMutableDictionary)(m_savedQuests.objectForKey(locationID.stringValue()));
		if(saveQuest != null)
		{
			return saveQuest;
		}
		
		NSMutableDictionary quest = (NSMutableDictionary)(m_currentWhiteQuests.objectForKey(locationID.stringValue()));
		return quest;
	}

	private bool isDuplicate(QuestMillSetup quest)
	{
		// Each stored quest is wrapped in a QuestMillSetup to read its title. Titles match by
		// exact string equality.
		foreach(NSMutableDictionary curQuestDict in m_currentWhiteQuests.Values)
		{
			QuestMillSetup curQuest = new QuestMillSetup(curQuestDict);
			if(curQuest.getQuestTitle().Equals(quest.getQuestTitle()))
			{
				return true;
			}
		}
		
		return false;
	}
}
