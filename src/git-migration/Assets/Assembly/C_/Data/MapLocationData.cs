/*
 * Loads every map location type and map location from the database once, storing each under the
 * decimal string of its ID, and hands out one shared instance by reference count. Types are read
 * first because each location row looks up its type through the row's "type" column. Each
 * initialise call adds a reference and each destroy removes one; the data is disposed when the
 * count reaches zero, or at once when destroy is forced.
 */
using ExtensionMethods;

// every MapLocation row of the database, and the MapLocationTypes they are
public class MapLocationData
{
	/// <summary>
	/// Static and not reset by Dispose, so the count carries over to any instance made later.
	/// </summary>
	public static int s_refCount;

	private static MapLocationData s_singleton = null;
	public static MapLocationData initialise()
	{
		if (null == s_singleton)
		{
			s_singleton = new MapLocationData();
		}
		// Every call adds a reference, including the first one that creates the data, so two
		// initialise calls need two destroy calls.
		s_singleton.addReference();
		return s_singleton;
	}

	public static void destroy(int forced = 0)
	{
		if (null == s_singleton)
		{
			return;
		}

		s_singleton.removeReference();
		// Example: with a count of 2, one destroy leaves 1 and keeps the data, and the next brings
		// it to 0 and disposes it; a nonzero forced argument disposes at once.
		if (s_singleton.getReferenceCount() == 0 || forced != 0)
		{
			s_singleton.Dispose();
			s_singleton = null;
		}
	}

	public static MapLocationData it()
	{
		// Returns null before initialise and after the data has been disposed.
		return s_singleton;
	}

	protected void removeReference(int count = 1)
	{
		s_refCount -= count;
	}
	public void addReference() { ++s_refCount; }
	public int getReferenceCount() { return s_refCount; }

	public MapLocationData()
	{
		m_locationTypes = new NSMutableDictionary();
		m_mapLocations = new NSMutableDictionary();

		SQLResult typeResult = new SQLResult(Database.it().queryDatabase("SELECT * FROM MapLocationTypes"));
		for (int i = 0; i < typeResult.getRowCount(); ++i)
		{
			MapLocationType locationType = new MapLocationType(typeResult.getSQLRow(i));
			m_locationTypes.setObjectforKey(locationType, NSString.stringWithFormat("%i", locationType.getID()));
		}

		SQLResult locationResult = new SQLResult(Database.it().queryDatabase("SELECT * FROM MapLocation"));
		for (int i = 0; i < locationResult.getRowCount(); ++i)
		{
			NSMutableDictionary row = locationResult.getSQLRow(i);
			MapLocationType locationType = (MapLocationType)m_locationTypes.objectForKey(row.objectForKey("type").intValue()).pointerValue();
			MapLocation location = new MapLocation(row, locationType);
			m_mapLocations.setObjectforKey(location, NSString.stringWithFormat("%i", location.getID()));
		}
	}

	public virtual void Dispose()
	{
		// Locations are disposed before the types they point to.
		foreach (DictionaryValueItem item in m_mapLocations.Values)
		{
			((MapLocation)item.pointerValue()).Dispose();
		}
		m_mapLocations.removeAllObjects();

		foreach (DictionaryValueItem item in m_locationTypes.Values)
		{
			((MapLocationType)item.pointerValue()).Dispose();
		}
		m_locationTypes.removeAllObjects();
	}

	public MapLocation getMapLocation(int locationID)
	{
		return (MapLocation)m_mapLocations.objectForKey(locationID).pointerValue();
	}

	public NSDictionary getMapLocations()
	{
		return m_mapLocations;
	}

	/// <summary>
	/// Both maps are filled only in the constructor and emptied by Dispose.
	/// </summary>
	NSMutableDictionary m_locationTypes;
	NSMutableDictionary m_mapLocations;
}
