// monsters arrive in the event's room: a party from one of the quest's monster tables on the dungeon's blackboard
// (p1: 0 the wandering monsters, 1 a room's, 2 the objective room's), or the row the quest names for the room
// (specific_monster_table_id), is brought in and the fight begins
public class EventSpawnMonsters : IEvent
{
	/// <summary>
	/// Registers "dun_spawn_monsters" with its creation, editor export and SQL import functions.
	/// </summary>
	private static IEventRegistrar s_registrar = new IEventRegistrar(getNameStatic(),
		new IEventCreationFunction(create),
		new EditorExportFunction(getEditorExportDictionary),
		new EditorImportFunction(convertSQLDictionaryToGameDictionary));

	private int m_table;
	private int m_specificMonsterTableID;
	/// <summary>
	/// The room the monsters arrive in, taken as the raw object under IEvent.s_targetRoom; null
	/// when the key is missing or holds null.
	/// </summary>
	private object m_targetRoom;

	public EventSpawnMonsters(NSMutableDictionary dictionary) : base(dictionary)
	{
		m_table = dictionary.objectForKey("table").intValue();
		m_specificMonsterTableID = dictionary.objectForKey("specific_monster_table_id").intValue();
		DictionaryValueItem targetRoom = dictionary.objectForKey(IEvent.s_targetRoom);
		m_targetRoom = (targetRoom != null) ? targetRoom.pointerValue() : null;
	}

	/// <summary>
	/// Editor description: the event name with empty required and optional parameter sets.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary mutableDictionary = new NSMutableDictionary();
		mutableDictionary.setObjectforKey(getNameStatic(), "name");
		mutableDictionary.setObjectforKey(new NSMutableDictionary(), "required");
		mutableDictionary.setObjectforKey(new NSMutableDictionary(), "optional");
		return mutableDictionary;
	}

	/// <summary>
	/// Rows imported here carry no specific_monster_table_id, so the constructor reads it as zero
	/// and onEventBegin takes the random table path; id and type are copied only when present.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary mutableDictionary = new NSMutableDictionary();

		object id = sql.objectForKey("id");
		if (id != null)
			mutableDictionary.setObjectforKey(id, "id");

		object type = sql.objectForKey(typeIdentifier);
		if (type != null)
			mutableDictionary.setObjectforKey(type, "type");

		mutableDictionary.setObjectforKey(NSNumber.numberWithInt(sql.objectForKey("p1").intValue()), "table");

		return mutableDictionary;
	}

	public static IEvent create(NSMutableDictionary dictionary)
	{
		return new EventSpawnMonsters(dictionary);
	}

	public static string getNameStatic()
	{
		return "dun_spawn_monsters";
	}

	public override string getNameIEvent()
	{
		return getNameStatic();
	}

	public override bool respondsToIEvent(string typeName)
	{
		if (!typeName.Equals(getNameStatic()))
		{
			return base.respondsToIEvent(typeName);
		}
		return true;
	}

	public override void onEventBegin()
	{
		string[] tableKeys = new string[] {
			GlobalMembersBlackboard.s_dungeonRandomMonsterTable,
			GlobalMembersBlackboard.s_dungeonDungeonRoomMonsterTable,
			GlobalMembersBlackboard.s_dungeonObjectiveRoomMonsterTable };
		NSMutableDictionary dungeonFolder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder);
		// A specific table id from the quest takes priority; only zero falls back to a random
		// pick.
		int monsterTableID = m_specificMonsterTableID;
		if (monsterTableID == 0)
		{
			// An out-of-range table index, such as 3 or -1, or a missing or empty id list ends the
			// event without spawning anything.
			NSMutableArray tableIDs = (m_table >= 0 && m_table < tableKeys.Length) ? (NSMutableArray)dungeonFolder.objectForKey(tableKeys[m_table]) : null;
			if (tableIDs == null || tableIDs.count() == 0)
			{
				requestFinishEvent();
				return;
			}
			// One table id is drawn by the subset built from the listed ids.
			monsterTableID = new MonsterTableSubset(tableIDs).getRandomMonsterTableID();
		}
		MonsterTable monsterTable = new MonsterTable();
		// Passed by ref to the request and not read afterward here.
		WQDenizen denizen = WQDenizen.eWQDenizenOrcsGoblins;
		NSMutableArray groups = monsterTable.requestMonstersWithMonsterTableID(monsterTableID, ref denizen);
		if (groups == null)
		{
			requestFinishEvent();
			return;
		}

		// The spawn is a dungeon state of the DungeonEventSpawnUnits type, carrying the groups,
		// their group name and, if known, the target room wrapped back in an NSValue.
		NSMutableDictionary spawn = new NSMutableDictionary();
		spawn.setObjectforKey(DungeonEventSpawnUnits.getNameStatic(), "type");
		spawn.setObjectforKey(groups, "units");
		spawn.setObjectforKey(monsterTable.getNameForMonsterGroup(monsterTableID), "group_name");
		if (m_targetRoom != null)
		{
			spawn.setObjectforKey(NSValue.valueWithPointer(m_targetRoom), IEvent.s_targetRoom);
		}
		// The spawn state is pushed before combat starts, and the event finishes at once instead
		// of waiting for the fight.
		Dungeon.it().pushState(DungeonStateFactory.it().createObject(spawn));
		CombatManager.it().startCombat();

		requestFinishEvent();
	}
}
