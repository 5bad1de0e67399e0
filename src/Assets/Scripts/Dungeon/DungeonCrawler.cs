using UnityEngine;

// the controller cursor on the dungeon board: while it has the input focus it marks the tile the controller points at
public class DungeonCrawler
{
	private static bool s_hasFocus = false;
	private static Vector3 s_position = new Vector3(0, 0, 0);

	public static bool Active { get { return s_hasFocus && DungeonFocus.isEnabled(); } }

	public static Vector3 getPosition()
	{
		return s_position;
	}

	public static void TakeInputFocus(Vector4 position)
	{
		s_position = new Vector3(position.x, position.y, position.z);
		s_hasFocus = true;
	}

	public static void ReleaseInputFocus()
	{
		s_hasFocus = false;
	}

	// a touch gesture took over the camera; the cursor itself never turns the camera, so there is nothing to stop
	public static void cancelRotate()
	{
	}
}
