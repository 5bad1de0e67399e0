// a talent whose roll came up goes off, the camera following its unit if asked
public class CATalentRoll : IChoreographedAction
{
	private IUnitTalent m_talent;
	private bool m_enableCameraControl;
	private bool m_waitUntilIdle;

	/// <summary>
	/// Both options start off, so by default the action neither moves the camera nor waits for the
	/// dungeon to go idle.
	/// </summary>
	public CATalentRoll(IUnitTalent talent)
	{
		m_talent = talent;
		m_enableCameraControl = false;
		m_waitUntilIdle = false;
	}

	public void setEnableCameraControl(bool enable)
	{
		m_enableCameraControl = enable;
	}

	public void setWaitUntilIdle(bool wait)
	{
		m_waitUntilIdle = wait;
	}

	public override bool isTrivial()
	{
		return false;
	}

	public override bool isReady()
	{
		// When waiting is asked for, readiness rests only on the dungeon being idle, and the base
		// check is skipped.
		if (m_waitUntilIdle)
		{
			return Dungeon.it().isIdle();
		}
		return base.isReady();
	}

	public override bool execute(float timeStep)
	{
		// A missing talent or one with no owner counts as done at once, so it cannot hold up the
		// queue.
		if (m_talent == null || m_talent.getOwner() == null)
		{
			return true;
		}
		if (m_enableCameraControl)
		{
			ELROREL.Camera camera = ELROREL.Camera.getActiveCamera();
			if (camera != null)
			{
				camera.moveToLocation(m_talent.getOwner().getPosition(), 0.0f, 0.4f, true);
			}
		}
		m_talent.performMechanic();
		// The action finishes on its first execute call.
		return true;
	}
}
