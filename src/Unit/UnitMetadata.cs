/*
 * Keeps a unit's saved progression state: its type ID, level, XP, dungeon earnings, blessing and
 * death flags, abilities and long-term talents. The constructor copies values out of the backing
 * dictionary into fields, and the mutators work only on those fields, so prepareForSave must run
 * before the dictionary is stored. Per-type data such as race, description and icon IDs is not
 * cached; each getter queries the HeroTypes table by the warrior type ID. Ability and long-term
 * talent changes also add talents to, or remove them from, the owning unit. Earnings during a
 * dungeon are held apart, and transferFromDungeon moves the XP into the normal XP path through
 * addXP.
 */
using ExtensionMethods;
using Parse;
using Parse.Unity;
using UnityEngine;

public class UnitMetadata 
{
	public UnitMetadata(NSMutableDictionary dictionary, Unit owner)
	{
		m_owner = owner;
		m_dictionary = dictionary;

		// Every key is read without a presence check except died_in_dungeon, which defaults to
		// false when absent.
		m_warriorTypeID = (WQWarriorType)dictionary.objectForKey("id").intValue();
		m_level = dictionary.objectForKey("level").intValue();
		m_xp = dictionary.objectForKey("xp").intValue();
		m_xpOverflow = dictionary.objectForKey("xp_overflow").intValue();
		m_xpDungeon = dictionary.objectForKey("xp_dungeon").intValue();
		m_goldDungeon = dictionary.objectForKey("gold_dungeon").intValue();
		m_abilityCount = dictionary.objectForKey("ability_count").intValue();
		m_abilities = (NSMutableDictionary)dictionary.objectForKey("abilities");
		m_longtermTalents = (NSMutableArray)dictionary.objectForKey("longterm_talents");
		m_hasReceivedBlessing = dictionary.objectForKey("has_received_blessing").boolValue();

		DictionaryValueItem diedItem = dictionary.objectForKey("died_in_dungeon");
		m_diedInDungeon = false;
		if (diedItem != null)
			m_diedInDungeon = diedItem.boolValue();
	}

	public virtual void Dispose()
	{
		// Releases the two containers the constructor took from the dictionary.
		m_longtermTalents.release();
		m_abilities.release();
	}
	
	/// <summary>
	/// The warrior type ID is not written back; it is only read at construction.
	/// </summary>
	public void prepareForSave()
	{
		//save variables back to their appropriate dictionary
		m_dictionary.setObjectforKey(NSNumber.numberWithInt(m_level), "level");
		m_dictionary.setObjectforKey(NSNumber.numberWithInt(m_xp), "xp");
		m_dictionary.setObjectforKey(NSNumber.numberWithInt(m_xpOverflow), "xp_overflow");
		m_dictionary.setObjectforKey(NSNumber.numberWithInt(m_xpDungeon), "xp_dungeon");
		m_dictionary.setObjectforKey(NSNumber.numberWithInt(m_goldDungeon), "gold_dungeon");
		m_dictionary.setObjectforKey(m_abilities, "abilities");
		m_dictionary.setObjectforKey(NSNumber.numberWithInt(m_abilityCount), "ability_count");
		m_dictionary.setObjectforKey(m_longtermTalents, "longterm_talents");
		m_dictionary.setObjectforKey(m_hasReceivedBlessing, "has_received_blessing");
		m_dictionary.setObjectforKey(m_diedInDungeon, "died_in_dungeon");
	}
	
	//retrievers
	public WQWarriorType getWarriorTypeID()
	{
		return m_warriorTypeID;
	}
	
	public string getArchetype()
	{
		// Each call runs a fresh query and reads row 0, column 0 of the result; the other
		// HeroTypes getters below follow the same pattern.
		string query = NSString.stringWithFormat("SELECT architype FROM HeroTypes WHERE id=%i", m_warriorTypeID);
		SQLResult result = new SQLResult(Database.it().queryDatabase(query));
		return Localisation.GetLocalisedString(result.stringForColumnIndex(0, 0));
	}
	
	public string getDescription()
	{
		string query = NSString.stringWithFormat("SELECT description FROM HeroTypes WHERE id=%i", m_warriorTypeID);
		SQLResult result = new SQLResult(Database.it().queryDatabase(query));
		return Localisation.GetLocalisedString(result.stringForColumnIndex(0, 0));
	}

	public WQRace getRace()
	{
		string query = NSString.stringWithFormat("SELECT raceID FROM HeroTypes WHERE id=%i", m_warriorTypeID);
		SQLResult result = new SQLResult(Database.it().queryDatabase(query));
		return (WQRace)result.intForColumnIndex(0, 0);
	}
			
	public int getCharacterIconID()
	{
		string query = NSString.stringWithFormat("SELECT character_icon_id FROM HeroTypes WHERE id=%i", m_warriorTypeID);
		SQLResult result = new SQLResult(Database.it().queryDatabase(query));
		return result.intForColumnIndex(0, 0);
	}

	public int getCharacterIconBigID()
	{
		string query = NSString.stringWithFormat("SELECT character_icon_big_id FROM HeroTypes WHERE id=%i", m_warriorTypeID);
		SQLResult result = new SQLResult(Database.it().queryDatabase(query));
		return result.intForColumnIndex(0, 0);
	}
	
	public int getCharacterIconDisabledID()
	{
		string query = NSString.stringWithFormat("SELECT character_icon_disabled_id FROM HeroTypes WHERE id=%i", m_warriorTypeID);
		SQLResult result = new SQLResult(Database.it().queryDatabase(query));
		return result.intForColumnIndex(0, 0);
	}

	public int getCSID()
	{
		string query = NSString.stringWithFormat("SELECT csID FROM HeroTypes WHERE id=%i", m_warriorTypeID);
		SQLResult result = new SQLResult(Database.it().queryDatabase(query));
		return result.intForColumnIndex(0, 0);
	}


	//mutators
	public void addDungeonXP(int xp)
	{
		m_xpDungeon += xp;
	}
	
	public void transferFromDungeon()
	{
		// Dungeon XP goes through addXP, so the level cap and overflow rules apply to it, while
		// dungeon gold is zeroed here without being credited anywhere.
		addXP(m_xpDungeon);
		m_xpDungeon = 0;
		m_goldDungeon = 0;
		m_hasReceivedBlessing = false;
	}
	
	public int getDungeonXP()
	{
		return m_xpDungeon;
	}
	
	public void addDungeonGold(int gold)
	{
		m_goldDungeon += gold;
	}
	
	public int getDungeonGold()
	{
		return m_goldDungeon;
	}
	
	public void addXP(int xp)
	{
		// Level 7 is the cap, and at the cap XP is ignored. XP past the current level's maximum
		// moves into overflow, so m_xp never exceeds that maximum. Example: with a maximum of 100,
		// m_xp 90 plus 30 gives 120, so overflow gains 20 and m_xp becomes 100.
		if (m_level >= 7)
			return;
		
		int xpToNextLevel = GlobalMembersLevelHelper.getXPToNextLevel(this);
		if (xpToNextLevel == -1)
			return;
		
		m_xp += xp;
		int overflowXP = m_xp - GlobalMembersLevelHelper.getMaxXPForLevel(m_level);
		if (overflowXP > 0)
		{
			m_xpOverflow += overflowXP;
			m_xp -= overflowXP;
		}
		
		//if at 6, just track, don't cap
		if (m_level + 1 >= 7)
		{
			// At level 6 the next level-up resets XP to zero anyway, so any overflow is dropped.
			m_xpOverflow = 0;
			return;
		}
		
		// Overflow is capped at half the next level's maximum. Example: if that maximum is 300,
		// overflow stops at 150.
		int maxOverflow = GlobalMembersLevelHelper.getMaxXPForLevel(m_level + 1) / 2;
		if (m_xpOverflow > maxOverflow)
		{
			m_xpOverflow = maxOverflow;
		}
	}
	
	public bool canLevelUp()
	{
		if (m_level >= 7)
		{
			return false;
		}
		else
		{
			// Since addXP clamps m_xp to this maximum, this is true only once m_xp equals it.
			return (m_xp >= GlobalMembersLevelHelper.getMaxXPForLevel(m_level));
		}
	}
	
	public bool isMaxLevel()
	{
		return m_level >= 7;
	}

	public void levelUp()
	{
		// My is warrior already max level
		if (m_level >= 7)
		{
			return;
		}
		
		// The level is raised before the alias, highest-level and achievement calls, so those all
		// see the new level.
		if (!canLevelUp())
		{
			return;
		}
		
		// Gain a level
		m_level = m_level + 1;
		
		// Do a pass through the player's warriors and reassign aliases accordingly
		AliasManager.it().regeneratePartyAliases();
		
		// Assume this warrior has been at the highest level at which they have been in the party to date
		Adventure.it().getParty().updateHighestLevelReached();
		
		// Tell anyone who is listening
		AchievementManager.it().eventTriggered(eAchievementEvent.eWarriorLevelUp, m_owner);
		
		// Set our XP for the next level
		if (m_level >= 7)
		{
			// Reset the XP as we are asympotically approaching level six
			m_xp = 0;
			m_xpOverflow = 0;
		}
		else
		{
			// Set to the overflow
			m_xp = m_xpOverflow;
			// Stored overflow becomes the starting XP of the new level. Example: overflow 20 gives
			// m_xp 20 and overflow 0.
			m_xpOverflow = 0;
		}
	}
	
	public int getLevel()
	{
		return m_level;
	}
	
	public int getXP()
	{
		return m_xp;
	}
	
	public int hasReceivedBlessing()
	{
		// Returns 1 or 0 rather than a bool.
		return (m_hasReceivedBlessing ? 1 : 0);
	}
	
	public void setReceivedBlessing(bool blessing)
	{
		m_hasReceivedBlessing = blessing;
	}
	
	public bool didDieInDungeon()
	{
		return m_diedInDungeon;
	}
	
	public void setDidDieInDungeon(bool died)
	{
		m_diedInDungeon = died;
	}

	public NSMutableDictionary getAbilities()
	{
		return m_abilities;
	}
	
	public void addAbility(int abilityID, int startingAbilityIndex = -1)
	{
		// Keys are the string form of a slot index. An explicit index overwrites that slot and
		// leaves m_abilityCount alone. Otherwise the ability goes into slot m_abilityCount and the
		// count rises. Example: count 2 writes key "2" and the count becomes 3.
		if (startingAbilityIndex > -1)
			m_abilities.setObjectforKey(abilityID, ExtensionMethods.Extensions.stringValue(startingAbilityIndex));
		else
		{
			m_abilities.setObjectforKey(abilityID, ExtensionMethods.Extensions.stringValue(m_abilityCount));
			m_abilityCount++;
		}
		
		GlobalMembersAbilityHelper.AddAbilityTalentToUnit(m_owner, abilityID);
	}
	
	public void changeAbility(int abilityID, int startingAbilityIndex)
	{
		// The ability in this slot has its talent removed from the owner before the new ID
		// replaces it in the slot.
		var oldAbility = m_abilities.objectForKey(ExtensionMethods.Extensions.stringValue(startingAbilityIndex));
		GlobalMembersAbilityHelper.RemoveAbilityTalentFromUnit(m_owner, oldAbility.intValue());
		m_abilities.setObjectforKey(abilityID, ExtensionMethods.Extensions.stringValue(startingAbilityIndex));
		GlobalMembersAbilityHelper.AddAbilityTalentToUnit(m_owner, abilityID);
	}

	public void replaceAbility(int oldAbilityID, int newAbilityID)
	{
		// Only the first slot holding oldAbilityID is changed, and the method returns right after
		// writing it, so the enumeration does not go on past the change. If no slot matches,
		// nothing happens.
		foreach (var key in m_abilities.Keys)
		{
			var abilityID = m_abilities.objectForKey(key);

			if (abilityID.intValue() == oldAbilityID)
			{
				m_abilities.setObjectforKey(newAbilityID, key);
				GlobalMembersAbilityHelper.RemoveAbilityTalentFromUnit(m_owner, oldAbilityID);
				GlobalMembersAbilityHelper.AddAbilityTalentToUnit(m_owner, newAbilityID);
				return;
			}
		}
	}

	public bool doesUnitHaveAbility(int abilityID)
	{
		var abilities = m_abilities.Values;

		// Scans every stored value in a linear pass.
		foreach (DictionaryValueItem ability in abilities)
		{
			if (ability.intValue() == abilityID)
			{
				return true;
			}
		}

		return false;
	}
	
	public void addLongTermTalent(int talentID, int numOfDungeons)
	{
		// The record is appended before the talent lookup, so if the Talents query does not return
		// exactly one row, the record stays but no talent is given to the unit.
		NSMutableDictionary longTermTalent = new NSMutableDictionary();
		longTermTalent.setObjectforKey(numOfDungeons, "dungeons_left");
		longTermTalent.setObjectforKey(talentID, "talent_id");
		m_longtermTalents.addObject(longTermTalent);
		
		string query = NSString.stringWithFormat("SELECT * FROM Talents WHERE id=%i", talentID);
		SQLResult result = new SQLResult(Database.it().queryDatabase(query));
		if (result.getRowCount() != 1)
		{
			return;
		}

		NSMutableDictionary convertedDictionary = UnitTalentFactory.it().convertSQLDictionaryToGameDictionary("base_talent_name", result.getSQLRow(0));
		IUnitTalent talent = UnitTalentFactory.it().createObject(convertedDictionary);
		talent.addToUnitPermanent(m_owner);
	}

	public void decreaseLongTermTalents()
	{
		NSMutableArray talentsToRemove = new NSMutableArray();
		
		// Walks every talent category below 7 on the owner. Example: a matching record with
		// dungeons_left 3 drops to 2 and is kept, while one with 1 drops to 0, so its record is
		// removed and the talent is queued.
		for (WQTalentCategory category = WQTalentCategory.eWQTalentCategoryFirst; (int)category < 7; category++)
		{
			UnitTalentList talents = m_owner.getTalentList(category);
			foreach (IUnitTalent talent in talents)
			{
				NSMutableDictionary longTermTalent = getLongTermTalentForID(talent.getID());
				if (longTermTalent == null)
					continue;

				int dungeonsLeft = longTermTalent.objectForKey("dungeons_left").intValue();
				dungeonsLeft--;
				longTermTalent.setObjectforKey(dungeonsLeft, "dungeons_left");
				if (dungeonsLeft < 1)
				{
					int index = m_longtermTalents.indexOfObject(longTermTalent);
					m_longtermTalents.removeObjectAtIndex(index);
					talentsToRemove.addObject(NSValue.valueWithPointer(talent));
				}
			}
		}
		
		// Queued talents are taken off the unit only after all category lists have been walked.
		foreach (NSValue talent in talentsToRemove)
		{
			IUnitTalent removeTalent = (IUnitTalent)talent.pointerValue();
			removeTalent.removeFromUnitPermanent();
		}
	}
	
	public NSMutableArray getLongTermTalentsArray()
	{
		return m_longtermTalents;
	}
	
	public void DEBUG_printStatus()
	{
		foreach (string key in m_abilities.Keys)
		{
		}
	}

	//helpers
	private NSMutableDictionary getLongTermTalentForID(int talentID)
	{
		// Returns the first record whose talent_id matches, or null; with duplicate IDs only the
		// first record is ever decremented.
		foreach (NSMutableDictionary dict in m_longtermTalents)
		{
			if (dict.objectForKey("talent_id").intValue() == talentID)
				return dict;
		}
		
		return null;
	}

	private WQWarriorType m_warriorTypeID;

	//cached values
	private int m_level;
	private int m_xp;
	/// <summary>
	/// XP earned beyond the current level's maximum; it becomes the next level's starting XP.
	/// </summary>
	private int m_xpOverflow;
	private int m_xpDungeon;
	private int m_goldDungeon;
	private bool m_hasReceivedBlessing;
	private bool m_diedInDungeon;

	private NSMutableDictionary m_abilities;
	/// <summary>
	/// Next free slot index used by addAbility when no index is given.
	/// </summary>
	private int m_abilityCount;

	private NSMutableArray m_longtermTalents;

	private Unit m_owner;
	/// <summary>
	/// Backing store read by the constructor and written by prepareForSave.
	/// </summary>
	private NSMutableDictionary m_dictionary;
}
