// the dungeon board as a focus for controller input; overlays that cover the board switch it off while they show
public class DungeonFocus
{
	private static DungeonFocus s_singleton = null;

	private bool m_enabled;

	public static void initialise()
	{
		if (s_singleton == null)
		{
			s_singleton = new DungeonFocus();
			s_singleton.m_enabled = true;
		}
	}

	public static void destroy()
	{
		s_singleton = null;
	}

	public static bool isEnabled()
	{
		return s_singleton != null && s_singleton.m_enabled;
	}

	public static void Enable(bool enabled)
	{
		if (s_singleton != null)
		{
			s_singleton.m_enabled = enabled;
		}
	}
}
