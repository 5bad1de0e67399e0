// raises every fallen warrior of the dungeon party: one killed off the board is put back beside a warrior still standing;
// each gets back the wounds given, then the chain goes on
public class EventResurrectParty : IEvent
{
	private int m_wounds;
	private int m_nextEvent;

	public EventResurrectParty(NSMutableDictionary dictionary) : base(dictionary)
	{
		m_wounds = dictionary.objectForKey("wounds").intValue();
		m_nextEvent = dictionary.objectForKey("next_event").intValue();
	}

	private static IEventRegistrar s_registrar = new IEventRegistrar(getNameStatic(), new IEventCreationFunction(create), null, new EditorImportFunction(convertSQLDictionaryToGameDictionary));

	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary game = new NSMutableDictionary();
		game.setObjectforKey(sql.objectForKey("id"), "id");
		game.setObjectforKey(sql.objectForKey(typeIdentifier), "type");
		game.setObjectforKey(sql.objectForKey("p1").intValue(), "wounds");
		game.setObjectforKey(sql.objectForKey("p2").intValue(), "next_event");
		return game;
	}

	public static IEvent create(NSMutableDictionary dictionary)
	{
		return new EventResurrectParty(dictionary);
	}

	public static string getNameStatic()
	{
		return "dun_resurrect_party";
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
		UnitGroup playerGroup = Dungeon.it().getPlayerUnitGroup();
		// Without a player group the loop does not run, and the chain still continues.
		for (int i = 0; playerGroup != null && i < playerGroup.getUnitCount(); ++i)
		{
			Unit unit = playerGroup.getUnit(i);
			if (unit.isAlive())
				continue;
			// A dead unit that is off the board needs a free tile first. If none is found, that
			// unit is skipped entirely and is not healed.
			if (!unit.isPlaced())
			{
				DungeonTile tile = getTileBesideTheParty(playerGroup);
				if (tile == null)
					continue;
				((StandST)unit.getStand()).placeOnBoard(tile);
				// The unit is flagged as not removed and gets a new health bar after it returns to
				// the board.
				unit.removedAfterDeath = false;
				unit.createHealthbar();
			}
			UnitCombatReport report = CombatManager.it().getCombatReportForUnit(unit);
			if (report != null)
				report.onResurrected();
			// A dead unit still on the board is healed where it lies. Each raised unit gets
			// m_wounds back and is set to idle.
			unit.getGetHitTalent().applyHealing(m_wounds, false);
			unit.requestAnimation("idle", false, 1.0f);
		}

		addEventToChain(m_nextEvent);
		requestFinishEvent();
	}

	/// <summary>
	/// Takes the first unit that is placed, alive and has an empty neighbour, and returns a random
	/// empty tile beside it. It returns null when no unit qualifies.
	/// </summary>
	private DungeonTile getTileBesideTheParty(UnitGroup playerGroup)
	{
		for (int i = 0; i < playerGroup.getUnitCount(); ++i)
		{
			Unit unit = playerGroup.getUnit(i);
			if (unit.isPlaced() && unit.isAlive() && unit.hasAdjacentEmptyTile())
				return unit.getRandomAdjacentEmptyTile();
		}
		return null;
	}
}
