// turns a unit to a new facing and waits until it faces that way
public class CAUnitFacing : IChoreographedAction
{
	private Unit m_unit;
	private float m_facing;
	private bool m_started;

	public CAUnitFacing(Unit unit, float facing)
	{
		m_unit = unit;
		m_facing = facing;
		m_started = false;
	}

	public override bool isTrivial()
	{
		return true;
	}

	public override bool execute(float timeStep)
	{
		if (m_unit == null)
		{
			return true;
		}
		if (!m_started)
		{
			m_started = true;
			m_unit.setTargetFacing(m_facing);
		}
		return m_unit.getFacing() == m_unit.getTargetFacing();
	}
}
