/*
 * Runs the AI side's turn. On push it gathers one controller for each AI group that still has
 * units, and each controller is prepared and given targets once. Each update then waits until the
 * dungeon, the choreographer and the event manager are all idle. Once they are, it lets the
 * current controller move one unit, stepping past controllers that have finished. When every
 * controller is done, it increments the turn count and replaces itself with the power phase.
 */
using System.Collections.Generic;

// the enemies' turn: each AI group controller acts unit by unit until all are done; then a new turn begins
public class DungeonStateEnemyTurn : DungeonState
{
	private static DungeonStateRegistrar s_registrar = new DungeonStateRegistrar(DungeonStateEnemyTurn.getNameStatic(), new DungeonStateCreationFunction(DungeonStateEnemyTurn.create), null, null);

	/// <summary>
	/// Controllers in the order the dungeon lists their groups; a controller shared by several
	/// groups appears once.
	/// </summary>
	private List<UnitGroupAIController> m_controllers = new List<UnitGroupAIController>();
	/// <summary>
	/// Index of the controller that is acting now; it only moves forward.
	/// </summary>
	private int m_currentController;

	public DungeonStateEnemyTurn(NSMutableDictionary dict) : base(dict)
	{
	}

	public static DungeonState create(NSMutableDictionary dict)
	{
		return new DungeonStateEnemyTurn(dict);
	}

	public static string getNameStatic()
	{
		return "enemyturn";
	}

	public override string getNameDungeonState()
	{
		return DungeonStateEnemyTurn.getNameStatic();
	}

	public override bool respondsToDungeonState(string typeName)
	{
		if (!typeName.Equals(DungeonStateEnemyTurn.getNameStatic()))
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

	public override void onPush()
	{
		base.onPush();

		m_controllers.Clear();
		m_currentController = 0;
		for (int i = 0, imax = Dungeon.it().getUnitGroupCount(); i < imax; ++i)
		{
			UnitGroup group = Dungeon.it().getUnitGroup(i);
			// The group is skipped if it is the local player, is defeated or has no units, or if
			// its first unit is not AI-controlled; only the first unit's player type is checked.
			if (group == null || group.isLocalPlayer() || group.isDefeated() || group.getUnitCount() == 0 || group.getUnit(0).getPlayerType() != ePlayerType.ePlayerAI)
			{
				continue;
			}
			UnitGroupAIController controller = group.getAIController();
			if (controller == null)
			{
				// A group without a controller gets its own controller, which is stored on the
				// group so later turns reuse it.
				controller = new UnitGroupAIController();
				controller.addUnitGroup(group);
				group.setAIController(controller);
			}
			// The Contains test means a controller shared by several groups runs prepareForTurn
			// and target selection only once.
			if (!m_controllers.Contains(controller))
			{
				controller.prepareForTurn();
				controller.validateTargets();
				controller.selectTargets();
				m_controllers.Add(controller);
			}
		}
	}

	public override void update(float timeStep)
	{
		base.update(timeStep);

		OverlayManager.it().showComponent(OverlayComponentType.eOverlayEnemyTurn);

		if (!Dungeon.it().isIdle() || !Choreographer.it().isIdle() || EventManager.it().getCurrentEvent() != null)
		{
			return;
		}
		// While a defeat has been detected, this state stops advancing and the turn goes no
		// further.
		if (GlobalMembersDungeonHelper.checkForDungeonDefeated())
		{
			return;
		}

		while (m_currentController < m_controllers.Count)
		{
			UnitGroupAIController controller = m_controllers[m_currentController];
			// Units are checked again every frame, because earlier actions may have killed some of
			// them.
			controller.validateUnits();
			if (controller.hasFinishedTurn())
			{
				// Example: with controllers A and B, once A has finished the index moves to 1 in
				// the same frame and B acts at once.
				m_currentController++;
				continue;
			}
			// one unit acts a frame; its actions are queued with the choreographer
			controller.takeTurn();
			return;
		}

		Dungeon.it().incrementTurnCount();
		Dungeon.it().replaceState(DungeonStatePowerPhase.getNameStatic());
	}
}
