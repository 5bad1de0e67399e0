// a dungeon state about one room, handed over as "target_room"
public abstract class DungeonStateWithTargetRoom : DungeonState
{
	private DungeonRoom m_targetRoom;

	public DungeonStateWithTargetRoom(NSMutableDictionary dict) : base(dict)
	{
		// Reads the room pointer handed in under IEvent.s_targetRoom. The as cast leaves the field
		// null when the value is not a DungeonRoom.
		m_targetRoom = m_dictionary.objectForKey(IEvent.s_targetRoom).pointerValue() as DungeonRoom;
	}

	public static string getNameStatic()
	{
		return "withtargetroom";
	}

	public override bool respondsToDungeonState(string typeName)
	{
		return dungeonStateRespondsToDungeonState(typeName);
	}

	/// <summary>
	/// Answers true for "withtargetroom" and otherwise defers to DungeonState. Subclasses can call
	/// it to add this level to their own name checks.
	/// </summary>
	public bool dungeonStateRespondsToDungeonState(string typeName)
	{
		if (typeName.Equals(DungeonStateWithTargetRoom.getNameStatic()))
		{
			return true;
		}
		return base.respondsToDungeonState(typeName);
	}

	public DungeonRoom getTargetRoom()
	{
		return m_targetRoom;
	}
}
