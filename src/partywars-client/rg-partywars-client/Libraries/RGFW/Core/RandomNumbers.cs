using System;

/// <summary>
/// One shared generator, created with a default seed on first use if Seed was not called first.
/// </summary>
static class RandomNumbers
{
	private static Random r;

	/// <summary>
	/// 
	/// Returns a random number between 0 and +2147483647
	/// 
	/// </summary>
	/// <returns></returns>
	internal static int NextNumber()
	{
		if (r == null)
			Seed ();

		// The range is 0 to int.MaxValue - 1; int.MaxValue itself is never returned.
		return r.Next(); 
	}


	/// <summary>
	/// 
	/// Returns a random number between 0 and ceiling
	/// 
	/// </summary>
	/// <param name="ceiling"></param>
	/// <returns></returns>
	internal static int NextNumber(int ceiling)
	{
		if (r == null)
			Seed ();

		// The result is 0 to ceiling - 1. A ceiling of 0 returns 0, and a negative ceiling throws
		// ArgumentOutOfRangeException.
		return r.Next(ceiling);
	}


	/// <summary>
	/// 
	/// Seeds the generator
	/// 
	/// </summary>
	internal static void Seed()
	{
		r = new Random();
	}


	/// <summary>
	/// 
	/// Seeds the generator using the supplied seed
	/// 
	/// </summary>
	/// <param name="seed"></param>
	internal static void Seed(int seed)
	{
		// A fixed seed repeats the same sequence. Either Seed overload replaces the current
		// generator.
		r = new Random(seed);
	}
}
