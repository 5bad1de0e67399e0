/*
 * Holds one map location built from a data dictionary: id, region, localised display name, map
 * position, optional intro and background video names, and its location type. The constructor
 * reads every key once, and the getters return the stored values. isSettlement and isDungeon ask
 * the location type, so both give false once Dispose has cleared it.
 */
using ExtensionMethods;

public class MapLocation
{
	public MapLocation(NSDictionary dictionary, MapLocationType locationType)
	{
		// The id, region, name and position keys are read with no presence check; only the two
		// video keys go through getOptionalString.
		m_id = dictionary.objectForKey("id").intValue();
		m_regionID = (WQMapRegion)dictionary.objectForKey("map_region_id").intValue();
		m_displayName = Localisation.GetLocalisedString((string)dictionary.objectForKey("display_name"));
		m_x = dictionary.objectForKey("x").floatValue();
		m_y = dictionary.objectForKey("y").floatValue();
		m_videoIntroName = getOptionalString(dictionary, "video_intro");
		m_videoBackgroundName = getOptionalString(dictionary, "video_background");
		m_locationType = locationType;
	}

	public virtual void Dispose()
	{
		m_locationType = null;
	}

	public int getID()
	{
		return m_id;
	}

	public string getDisplayName()
	{
		return m_displayName;
	}

	public WQMapRegion getRegionID()
	{
		return m_regionID;
	}

	public MapLocationType getLocationType()
	{
		return m_locationType;
	}

	public void getPosition(ref float x, ref float y)
	{
		x = m_x;
		y = m_y;
	}

	public bool isSettlement()
	{
		return m_locationType != null && m_locationType.isSettlement();
	}

	public bool isDungeon()
	{
		return m_locationType != null && m_locationType.isDungeon();
	}

	public string getVideoIntroName()
	{
		return m_videoIntroName;
	}

	public string getVideoBackgroundName()
	{
		return m_videoBackgroundName;
	}

	private static string getOptionalString(NSDictionary dictionary, string key)
	{
		if (!dictionary.ContainsKey(key))
		{
			return null;
		}

		string value = (string)dictionary.objectForKey(key);
		// An empty video name counts as absent, so callers need only test the result for null.
		if (value == null || value.Length == 0)
		{
			return null;
		}
		return value;
	}

	int m_id;
	WQMapRegion m_regionID;
	string m_displayName;
	float m_x;
	float m_y;
	string m_videoIntroName;
	string m_videoBackgroundName;
	MapLocationType m_locationType;
}
