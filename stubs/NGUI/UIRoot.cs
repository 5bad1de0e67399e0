// Stand-in for the NGUI UI toolkit: state only, renders nothing.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	// The UI is laid out for a fixed height, whatever the screen's.
	public int activeHeight
	{
		get { return manualHeight; }
	}
}
