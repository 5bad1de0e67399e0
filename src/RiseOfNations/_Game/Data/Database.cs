/*
 * Wraps one SQL database and caches small id-to-value tables read from it. The singleton is
 * reference-counted, and destroy disposes it when the count reaches zero or when forced. Queries
 * return null until loadDatabase has run; loadDatabase first disposes, dropping the caches and any
 * previously open database. getItem loads a whole table on first access and answers later lookups
 * from memory.
 */
using System.Collections.Generic;
using System.Data;

public class Database
{
	#region Singleton Pattern
	private static Database s_singleton = null;
	/// <summary>
	/// Static, so all initialise and destroy calls share this count.
	/// </summary>
	public static int s_refCount;

	public static Database initialise()
	{
		if (s_singleton == null)
		{
			s_singleton = new Database();
		}
		s_singleton.addReference();
		return s_singleton;
	}

	public static void destroy(int forced = 0)
	{
		if (s_singleton == null)
		{
			return;
		}
		s_singleton.removeReference(1);
		if ((s_singleton.getReferenceCount() == 0) || (forced != 0))
		{
			s_singleton.Dispose();
			s_singleton = null;
		}
	}

	public static Database it()
	{
		return s_singleton;
	}

	public static bool isActive()
	{
		return s_singleton != null;
	}
	#endregion

	private SQLDatabase m_database;
	private Dictionary<WQCachedTables, Dictionary<int, object>> m_cachedTables = new Dictionary<WQCachedTables, Dictionary<int, object>>();

	public Database()
	{
		m_database = null;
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

	public virtual void Dispose()
	{
		// Clearing the caches here makes tables reload from whichever database is loaded next.
		m_cachedTables.Clear();
		if (m_database != null)
		{
			m_database.Dispose();
			m_database = null;
		}
	}

	public void loadDatabase(string name)
	{
		Dispose();
		m_database = new SQLDatabase(name);
	}

	public IDataReader queryDatabase(string sql)
	{
		// With no database loaded, callers get null instead of a reader.
		if (m_database == null)
		{
			return null;
		}
		return m_database.querySQL(sql);
	}

	public object getItem(WQCachedTables table, int id)
	{
		Dictionary<int, object> cache;
		if (!m_cachedTables.TryGetValue(table, out cache))
		{
			// The loaded table is stored even when empty, so each table is queried at most once
			// until Dispose.
			cache = loadCachedTable(table);
			m_cachedTables[table] = cache;
		}

		object item;
		if (cache.TryGetValue(id, out item))
		{
			return item;
		}
		return null;
	}

	private Dictionary<int, object> loadCachedTable(WQCachedTables table)
	{
		string query = null;
		switch (table)
		{
		case WQCachedTables.eWQTableEquipType:
			query = "SELECT id,name FROM ItemEquippableTypes";
			break;
		case WQCachedTables.eWQTableEquipTypeSlot1:
			query = "SELECT id,item_slot_id FROM ItemEquippableTypes";
			break;
		case WQCachedTables.eWQTableImage:
			query = "SELECT id,filename FROM Images";
			break;
		}

		Dictionary<int, object> cache = new Dictionary<int, object>();
		SQLResult result = new SQLResult(queryDatabase(query));
		for (int row = 0; row < result.getRowCount(); ++row)
		{
			int id = result.intForColumnIndex(row, 0);
			// The slot table holds ints from column 1; every other table holds strings.
			if (table == WQCachedTables.eWQTableEquipTypeSlot1)
			{
				cache[id] = result.intForColumnIndex(row, 1);
			}
			else
			{
				cache[id] = result.stringForColumnIndex(row, 1);
			}
		}
		return cache;
	}

	// The key in a mini's dictionary naming the animation set to use while an item of this type is held
	public string getAnimationSetNameModifier(WQEquipType equipType)
	{
		switch (equipType)
		{
		case WQEquipType.eWQEquipWeapon1H:
			return "animationset";
		case WQEquipType.eWQEquipWeapon2H:
			return "animationset2h";
		case WQEquipType.eWQEquipStaff:
			return "animationsetstaff";
		// Other equip types have no animation set key, so callers get null.
		default:
			return null;
		}
	}
}
