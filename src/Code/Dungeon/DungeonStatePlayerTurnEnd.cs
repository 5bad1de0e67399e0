// between the player's turn and the enemies': lets the end-of-turn talents run out before the enemies move
public class DungeonStatePlayerTurnEnd : DungeonState
{
	/// <summary>
	/// The static initialiser registers create under "playerturnend". This lets the state be built
	/// from its name alone.
	/// </summary>
	private static DungeonStateRegistrar s_registrar = new DungeonStateRegistrar(DungeonStatePlayerTurnEnd.getNameStatic(), new DungeonStateCreationFunction(DungeonStatePlayerTurnEnd.create), null, null);

	public DungeonStatePlayerTurnEnd(NSMutableDictionary dict) : base(dict)
	{
	}

	public static DungeonState create(NSMutableDictionary dict)
	{
		return new DungeonStatePlayerTurnEnd(dict);
	}

	public static string getNameStatic()
	{
		return "playerturnend";
	}

	public override string getNameDungeonState()
	{
		return DungeonStatePlayerTurnEnd.getNameStatic();
	}

	public override bool respondsToDungeonState(string typeName)
	{
		// Names other than this state's own fall through to the base class, which decides them.
		if (!typeName.Equals(DungeonStatePlayerTurnEnd.getNameStatic()))
			return base.respondsToDungeonState(typeName);
		return true;
	}

	public override bool broadcastOnPush()
	{
		return true;
	}

	public override bool broadcastOnPop()
	{
		return true;
	}

	public override void update(float timeStep)
	{
		base.update(timeStep);

		// The state waits until the dungeon and the choreographer are idle and no event is
		// current. Only then does it pass the turn, replacing itself with the enemy turn instead
		// of pushing on top.
		if (!Dungeon.it().isIdle() || !Choreographer.it().isIdle() || EventManager.it().getCurrentEvent() != null)
		{
			return;
		}

		Dungeon.it().replaceState(DungeonStateEnemyTurn.getNameStatic());
	}
}
