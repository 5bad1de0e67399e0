/*
 * Holds two shared static float values, 90 and -90.
 */
using UnityEngine;

public static class GlobalMembersOverlayTutorialBanner
{
	
	internal static float value1 = 90f;
	internal static float value2 = - 90f;
}
