// Stand-in for the NGUI UI toolkit: state only, renders nothing.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public delegate void OnDragFinished();

	public Transform thumb;
	public int numberOfSteps = 0;
	public OnDragFinished onDragFinished;

	float mValue = 1f;

	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set { mValue = Mathf.Clamp01(value); }
	}
}
