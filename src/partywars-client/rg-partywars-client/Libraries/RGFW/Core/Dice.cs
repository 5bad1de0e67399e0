// A seeded dice: its whole state is the seed, so saving the seed saves the sequence.
public class Dice
{
	private uint m_seed;

	public Dice()
	{
		m_seed = 1;
	}

	public virtual void Dispose()
	{
	}

	public void setSeed(int seed)
	{
		m_seed = (uint)seed;
	}

	public int getSeed()
	{
		return (int)m_seed;
	}

	public uint rand()
	{
		m_seed = m_seed * 1103515245 + 12345;
		return (m_seed >> 16) & 0x7fff;
	}

	// A number from min to max, both included
	public int roll(int min, int max)
	{
		if (max <= min)
		{
			return min;
		}
		return min + (int)(rand() % (uint)(max - min + 1));
	}
}
