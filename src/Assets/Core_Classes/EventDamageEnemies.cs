// strikes every enemy on the board: each takes the damage rolled for it, then the chain goes on
public class EventDamageEnemies : IEvent
{
	/// <summary>
	/// A dice expression, rolled through DiceMaths once for each enemy struck.
	/// </summary>
	private string m_damage;
	private int m_nextEvent;

	public EventDamageEnemies(NSMutableDictionary dictionary) : base(dictionary)
	{
		m_damage = dictionary.objectForKey("damage").stringValue();
		m_nextEvent = dictionary.objectForKey("next_event").intValue();
	}

	private static IEventRegistrar s_registrar = new IEventRegistrar(getNameStatic(), new IEventCreationFunction(create), null, new EditorImportFunction(convertSQLDictionaryToGameDictionary));

	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary game = new NSMutableDictionary();
		game.setObjectforKey(sql.objectForKey("id"), "id");
		game.setObjectforKey(sql.objectForKey(typeIdentifier), "type");
		game.setObjectforKey(sql.objectForKey("p1").stringValue(), "damage");
		game.setObjectforKey(sql.objectForKey("p2").intValue(), "next_event");
		return game;
	}

	public static IEvent create(NSMutableDictionary dictionary)
	{
		return new EventDamageEnemies(dictionary);
	}

	public static string getNameStatic()
	{
		return "dun_damage_enemies";
	}

	public override string getNameIEvent()
	{
		return getNameStatic();
	}

	public override bool respondsToIEvent(string typeName)
	{
		if (typeName.Equals(getNameStatic()))
			return true;
		return base.respondsToIEvent(typeName);
	}

	public override void onEventBegin()
	{
		// Every unit group is scanned, not only the enemy ones; the filter below picks the units.
		for (int g = 0; g < Dungeon.it().getUnitGroupCount(); ++g)
		{
			UnitGroup group = Dungeon.it().getUnitGroup(g);
			for (int i = 0; i < group.getUnitCount(); ++i)
			{
				Unit unit = group.getUnit(i);
				// Only AI units that are placed and alive are struck.
				if (unit.getPlayerType() == ePlayerType.ePlayerAI && unit.isPlaced() && unit.isAlive())
				{
					// The roll happens inside the loop, so each enemy can take a different amount.
					// The damage source is null.
					CombatManager.it().applyDamage(null, unit, (uint)DiceMaths.it().getResultFromString(m_damage, DiceRollMode.eDiceRollResult));
				}
			}
		}

		addEventToChain(m_nextEvent);
		requestFinishEvent();
	}
}
