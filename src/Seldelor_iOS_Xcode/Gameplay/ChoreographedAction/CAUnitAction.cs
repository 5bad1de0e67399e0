using UnityEngine;

// a unit uses one of its talents at a place: it turns to the given facing, then a skill becomes the unit's state, any other talent goes off
public class CAUnitAction : IChoreographedAction
{
	private IUnitTalent m_talent;
	private Vector4 m_worldPos;
	private float m_facing;
	private bool m_hasFacing;
	private bool m_started;

	public CAUnitAction(IUnitTalent talent, Vector4 worldPos)
	{
		m_talent = talent;
		m_worldPos = worldPos;
		m_hasFacing = false;
		m_started = false;
	}

	public CAUnitAction(IUnitTalent talent, Vector4 worldPos, float facing)
	{
		m_talent = talent;
		m_worldPos = worldPos;
		m_facing = facing;
		m_hasFacing = true;
		m_started = false;
	}

	public override bool isTrivial()
	{
		return false;
	}

	public override bool execute(float timeStep)
	{
		Unit owner = (m_talent != null) ? m_talent.getOwner() : null;
		if (owner == null)
		{
			return true;
		}

		if (!m_started)
		{
			m_started = true;
			if (m_hasFacing)
			{
				owner.setTargetFacing(m_facing);
			}
		}

		IUnitSkill skill = m_talent as IUnitSkill;
		if (skill != null)
		{
			if (!skill.isReady())
			{
				return false;
			}
			owner.pushState(skill);
		}
		else
		{
			m_talent.performMechanic();
		}
		return true;
	}
}
