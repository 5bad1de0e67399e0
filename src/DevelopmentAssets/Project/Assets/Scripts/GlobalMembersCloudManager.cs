/// <summary>
/// Static CloudManager reference, null until something assigns it.
/// </summary>
public static class GlobalMembersCloudManager
{
	public static CloudManager s_singleton = null;
}
