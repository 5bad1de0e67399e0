/*
 * Keeps a dictionary from alias names to strings and substitutes each <name> in text with its
 * value. The singleton is reference-counted through a static count, and replaceAliasesStatic
 * returns text unchanged when no manager exists. regeneratePartyAliases rebuilds the warrior and
 * leader aliases from the adventure's party. loadAliases calls it after restoring saved entries,
 * so these aliases follow the current party rather than the save.
 */
using System.Collections.Generic;

// names that texts refer to as <alias>: set by the game (party warriors, quest rewards, controller buttons) and saved with the adventure
public class AliasManager
{
	public static int s_refCount;

	private NSMutableDictionary m_aliases;

	public AliasManager()
	{
		m_aliases = new NSMutableDictionary();
	}

	private static AliasManager s_singleton = null;
	public static AliasManager initialise()
	{
		if (s_singleton == null)
		{
			s_singleton = new AliasManager();
		}
		s_singleton.addReference();
		return s_singleton;
	}

	public static void destroy(int forced = 0)
	{
		s_singleton.removeReference();
		if (s_singleton.getReferenceCount() == 0 || forced != 0)
		{
			s_singleton = null;
		}
	}

	public static AliasManager it()
	{
		return s_singleton;
	}

	public static bool isActive()
	{
		return s_singleton != null;
	}

	protected void removeReference(int count = 1)
	{
		s_refCount -= count;
	}

	public void addReference()
	{
		s_refCount++;
	}

	public int getReferenceCount()
	{
		return s_refCount;
	}

	// AliasManager
	public void setAlias(string alias, string value)
	{
		m_aliases.setObjectforKey(value, alias);
	}

	public string replaceAliases(string text)
	{
		// With no '<' in the text no alias can match, so the dictionary is not walked.
		if (string.IsNullOrEmpty(text) || text.IndexOf('<') < 0)
		{
			return text;
		}
		foreach (KeyValuePair<string, DictionaryValueItem> alias in m_aliases)
		{
			// Each alias is replaced in one pass. A value that itself contains <x> is expanded
			// only if alias x is visited after it.
			text = text.Replace("<" + alias.Key + ">", alias.Value.stringValue());
		}
		return text;
	}

	public static string replaceAliasesStatic(string text)
	{
		if (s_singleton == null)
		{
			return text;
		}
		return s_singleton.replaceAliases(text);
	}

	// <warrior_1> to <warrior_4> name the warriors of the dungeon party by slot, <party_leader> the one of highest level
	public void regeneratePartyAliases()
	{
		if (!Adventure.isActive() || Adventure.it().getParty() == null)
		{
			return;
		}
		Party party = Adventure.it().getParty();

		Unit leader = null;
		for (int slot = 0; slot < 4; ++slot)
		{
			string alias = NSString.stringWithFormat("warrior_%i", new object[] { slot + 1 });
			WQWarriorType warriorType = party.getCurrentDungeonParty(slot);
			Unit warrior = warriorType != WQWarriorType.eWQWarriorNone ? party.getWarriorUnit(warriorType) : null;
			if (warrior == null)
			{
				// An empty slot removes its alias so texts cannot show a name left from an earlier
				// party.
				m_aliases.removeObjectForKey(alias);
				continue;
			}
			setAlias(alias, warrior.getName());
			// Strictly greater keeps the earliest slot on ties. For example, levels 3, 5, 5 make
			// slot 2 the leader.
			if (leader == null || warrior.getMetadata().getLevel() > leader.getMetadata().getLevel())
			{
				leader = warrior;
			}
		}

		if (leader != null)
		{
			setAlias("party_leader", leader.getName());
		}
		else
		{
			m_aliases.removeObjectForKey("party_leader");
		}
	}

	// save / load
	public NSMutableDictionary saveAliases()
	{
		NSMutableDictionary dictionary = new NSMutableDictionary();
		// Returns a new dictionary, so later additions or removals on either one do not change the
		// other.
		dictionary.addEntriesFromDictionary(m_aliases);
		return dictionary;
	}

	public void loadAliases(NSMutableDictionary dictionary)
	{
		m_aliases.removeAllObjects();
		if (dictionary != null)
		{
			m_aliases.addEntriesFromDictionary(dictionary);
		}
		regeneratePartyAliases();
	}
}
