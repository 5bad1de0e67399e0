// a label showing a number that counts up or down to a new value over a time
public class RGLabelCounter : RGLabel
{
	public bool showPositiveSign;

	private int m_value;
	private int m_startValue;
	private int m_targetValue;
	private float m_time;
	private float m_duration;

	public void initialiseLabel()
	{
		m_value = m_startValue = m_targetValue = 0;
		m_time = m_duration = 0.0f;
		showPositiveSign = false;
	}

	/// <summary>
	/// Animation starts from the value currently shown, not the previous target. A duration of zero
	/// or less jumps straight to the value and shows it.
	/// </summary>
	public void setIntegerValueoverSeconds(int value, float seconds)
	{
		m_startValue = m_value;
		m_targetValue = value;
		m_time = 0.0f;
		m_duration = seconds;

		if (seconds <= 0.0f)
		{
			m_value = value;
			showValue();
		}
	}

	public void updateLabel(float timeStep)
	{
		if (m_value == m_targetValue)
		{
			return;
		}

		m_time += timeStep;
		if (m_time >= m_duration)
		{
			m_value = m_targetValue;
		}
		else
		{
			// Linear and truncated. For example, 10 to 20 over 2 s at 1.5 s gives 10 + (int)(10 *
			// 0.75) = 17.
			m_value = m_startValue + (int)((m_targetValue - m_startValue) * (m_time / m_duration));
		}
		showValue();
	}

	private void showValue()
	{
		// The plus sign appears only for values above zero, so zero shows as "0".
		setText(((showPositiveSign && m_value > 0) ? "+" : string.Empty) + m_value);
	}
}
