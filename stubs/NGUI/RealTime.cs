// Stand-in for the NGUI UI toolkit: state only, renders nothing.
using UnityEngine;

public class RealTime : MonoBehaviour
{
	public static float time
	{
		get { return Time.realtimeSinceStartup; }
	}
}
