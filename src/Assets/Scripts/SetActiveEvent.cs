using UnityEngine;

// Script class to allow button click events to set active on the given object.
// Cannot do this in NGUI without a script, so wrote this wrapper that can be dragged onto the object.
// NGUI OnClick on the button (or widget, et al) should call TriggerSetActive.
public class SetActiveEvent : MonoBehaviour
{
	/// <summary>
	/// Both methods act on the object this script is attached to, not on the widget that fires the
	/// event.
	/// </summary>
	public void TriggerSetActive()
	{
		gameObject.SetActive(true);
	}

	public void TriggerSetInactive()
	{
		gameObject.SetActive(false);
	}
}
