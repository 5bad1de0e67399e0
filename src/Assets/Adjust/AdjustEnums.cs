/*
 * Enumerates Adjust SDK environments and log levels; log levels count up from Verbose at 1, ending
 * with Assert at 6.
 */
namespace com.adjust.sdk
{
	public enum AdjustEnvironment
	{
		Sandbox = 0,
		Production = 1,
	}

	public enum AdjustLogLevel
	{
		Verbose = 1,
		Debug,
		Info,
		Warn,
		Error,
		Assert,
	}
}
