// shows the combat complete report, which hands the warriors' dungeon XP and gold to the adventure, then pops itself
public class DungeonEventRewardXP : DungeonState
{
	/// <summary>
	/// Set by onCombatCompleteFinished, or at once in onPush when there is no overlay; the next
	/// update then pops this state.
	/// </summary>
	private static DungeonStateRegistrar s_registrar = new DungeonStateRegistrar(DungeonEventRewardXP.getNameStatic(), new DungeonStateCreationFunction(DungeonEventRewardXP.create), null, null);

	private bool m_finished;

	public DungeonEventRewardXP(NSMutableDictionary dict) : base(dict)
	{
	}

	public static DungeonState create(NSMutableDictionary dict)
	{
		return new DungeonEventRewardXP(dict);
	}

	public static string getNameStatic()
	{
		return "rewardxp";
	}

	public override string getNameDungeonState()
	{
		return DungeonEventRewardXP.getNameStatic();
	}

	public override bool respondsToDungeonState(string typeName)
	{
		// Any name other than "rewardxp" is handed to the base class, so this state also answers
		// to whatever names the base class answers to.
		if (!typeName.Equals(DungeonEventRewardXP.getNameStatic()))
			return base.respondsToDungeonState(typeName);
		return true;
	}

	public override void onPush()
	{
		base.onPush();

		m_finished = false;
		OverlayCombatComplete overlay = (OverlayCombatComplete)OverlayManager.it().getComponent(OverlayComponentType.eOverlayCombatComplete);
		// Without the combat complete overlay there is nothing to wait for, so the state marks
		// itself finished and pops on its first update.
		if (overlay == null)
		{
			m_finished = true;
			return;
		}
		overlay.onCombatCompleteWithState(this);
	}

	public override void update(float timeStep)
	{
		base.update(timeStep);

		if (m_finished)
		{
			Dungeon.it().popState();
			return;
		}
		// The overlay is shown again on every update until m_finished is set;
		// onCombatCompleteFinished is the only other code that sets it.
		OverlayManager.it().showComponent(OverlayComponentType.eOverlayCombatComplete);
	}

	public void onCombatCompleteFinished()
	{
		m_finished = true;
	}
}
