// Stand-in for the NGUI UI toolkit: state only, renders nothing.
using System.Collections.Generic;
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public delegate void OnDragFinished();

	public static UISlider current;

	public Transform thumb;
	public int numberOfSteps = 0;
	public OnDragFinished onDragFinished;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	float mValue = 1f;

	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set
		{
			float before = this.value;
			// The thumb is not moved and nothing is redrawn, unlike NGUI's slider.
			mValue = Mathf.Clamp01(value);
			if (before != this.value && current == null)
			{
				current = this;
				EventDelegate.Execute(onChange);
				current = null;
			}
		}
	}
}
