/*
 * Forwards a slider's value change to an optional parameterless callback, doing nothing when it is
 * unset.
 */
using UnityEngine;

public class UISliderCallback : MonoBehaviour {

	public Callback callback;

	public delegate void Callback();

	public void changedValue () {
		if (callback != null) {
			callback();
		}
	}
}
