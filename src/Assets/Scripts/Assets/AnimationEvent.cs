/// <summary>
/// Immutable record of one animation event: its type, the time matched against event windows, and a
/// name.
/// </summary>
public class AnimationEvent
{
	private eAnimationEventType m_type;
	private float m_time;
	private string m_name;

	public AnimationEvent(eAnimationEventType type, float time, string name)
	{
		m_type = type;
		m_time = time;
		m_name = name;
	}

	public eAnimationEventType getType()
	{
		return m_type;
	}

	public float getTime()
	{
		return m_time;
	}

	public string getName()
	{
		return m_name;
	}
}
