/*
 * Holds one map location type read from a dictionary: its localised name, id, icon id, and its
 * settlement, dungeon and event-spawner flags. The four dungeon colour flags come from the id
 * alone, not from dictionary keys.
 */
using ExtensionMethods;
public class MapLocationType {
	public MapLocationType(NSDictionary dictionary) {
		m_name = StringFunctions.initWithString(Localisation.GetLocalisedString((string)dictionary.objectForKey("name")));
		m_id = dictionary.objectForKey("id").intValue();
		m_iconID = dictionary.objectForKey("icon").intValue();
		m_isSettlement = dictionary.objectForKey("issettlement").boolValue();
		m_isEventSpawner = dictionary.objectForKey("iseventspawner").boolValue();
		m_isDungeon = dictionary.objectForKey("isdungeon").boolValue();

		
		// Ids 4, 5, 6 and 7 mark white, red, black and blue dungeons. Each flag compares the same
		// id, so at most one is true, and none of them depends on the isdungeon entry.
		m_isWhiteDungeon = (m_id == 4);
		m_isRedDungeon = (m_id == 5);
		m_isBlackDungeon = (m_id == 6);
		m_isBlueDungeon = (m_id == 7);
	}

	public virtual void Dispose() {
		m_name.release();
	}

	public string getName() {
		return m_name;
	}

	public int getID() {
		return m_id;
	}

	public int getIconID() {
		return m_iconID;
	}
	
	public bool isSettlement() {
		return m_isSettlement;
	}
	
	public bool isDungeon() {
		return m_isDungeon;
	}

	public bool isEventSpawner() {
		return m_isEventSpawner;
	}

	public bool isWhiteDungeon() {
		return m_isWhiteDungeon;
	}
	
	public bool isRedDungeon() {
		return m_isRedDungeon;
	}
	
	public bool isBlackDungeon() {
		return m_isBlackDungeon;
	}
	
	public bool isBlueDungeon() {
		return m_isBlueDungeon;
	}

	string m_name;
	int m_id;
	int m_iconID;
	bool m_isSettlement;
	bool m_isDungeon;
	bool m_isEventSpawner;
	bool m_isWhiteDungeon;
	bool m_isRedDungeon;
	bool m_isBlackDungeon;
	bool m_isBlueDungeon;
}
