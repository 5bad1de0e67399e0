/*
 * Makes its object the selected UI object at start, then on each click passes userSender to
 * action.
 */
using UnityEngine;

public class UIButtonCallback : MonoBehaviour {

	private void Start() {
		UICamera.selectedObject = gameObject;
	}

    private void OnClick()
    {
        action(userSender);
    }

    public delegate void CallbackDelegate(object sender);
    public UIButtonCallback.CallbackDelegate action = null;
    public object userSender = null;
}
