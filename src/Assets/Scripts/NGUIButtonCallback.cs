/*
 * Holds one public string that names the callback for a pressed button.
 */
using UnityEngine;

public class NGUIButtonCallback : MonoBehaviour
{
	public string onPressedCallback;
}
