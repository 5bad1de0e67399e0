/// <summary>
/// Random and small geometry helpers. GetRandomValueWeighted subtracts each weight from the roll
/// until the roll falls below one; for example, weights {2,3,5} and roll 4 give index 1, and a roll
/// beyond the sum gives count - 1. Without repeats, GetRandomFromSet moves the last remaining index
/// into the picked slot, so each index is used at most once. Matrix3DMakeIdentity sets only m_11
/// and m_22, and translation writes x and y into m_31 and m_32.
/// </summary>
public static class GlobalMembersMathsFunctions
{
	// picks an index from weights[0..count), each chosen with a chance of weights[i] in total
	public static int GetRandomValueWeighted(int[] weights, int count, int total)
	{
		int roll = RandomNumbers.NextNumber(total);
		for (int i = 0; i < count; ++i)
		{
			if (roll < weights[i])
			{
				return i;
			}
			roll -= weights[i];
		}

		return count - 1;
	}

	// fills result[0..count) with indices from [0, setSize); -1 where the set has run out
	public static void GetRandomFromSet(int[] result, int setSize, int count, bool allowRepeats)
	{
		int[] remaining = new int[setSize];
		for (int i = 0; i < setSize; ++i)
		{
			remaining[i] = i;
		}

		int remainingCount = setSize;
		for (int i = 0; i < count; ++i)
		{
			if (allowRepeats)
			{
				result[i] = (setSize > 0) ? RandomNumbers.NextNumber(setSize) : -1;
				continue;
			}

			if (remainingCount == 0)
			{
				result[i] = -1;
				continue;
			}

			int pick = RandomNumbers.NextNumber(remainingCount);
			result[i] = remaining[pick];
			remaining[pick] = remaining[remainingCount - 1];
			remainingCount--;
		}
	}

	public static Vector2D Vector2DMake(float x, float y)
	{
		return new Vector2D(x, y);
	}

	public static Matrix3D Matrix3DMakeIdentity()
	{
		Matrix3D m = new Matrix3D();
		m.m_11 = 1.0f;
		m.m_22 = 1.0f;
		return m;
	}

	public static Matrix3D Matrix3DMakeTranslation(float x, float y)
	{
		Matrix3D m = Matrix3DMakeIdentity();
		m.m_31 = x;
		m.m_32 = y;
		return m;
	}
}
