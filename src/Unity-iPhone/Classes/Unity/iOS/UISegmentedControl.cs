/*
 * Maps a segmented control onto the UIToggle children of its widget. initWithCoder collects them,
 * inactive ones included. The selected index is the first toggle whose value is true, or -1 if
 * none is. UISegmentedControlAttachment remembers the last index and runs its callback from
 * TransitionDone only when the index has changed.
 */
using UnityEngine;

public class UISegmentedControl : UIView
{
	public string[] segmentTitles;
	public UIToggle[] unityToggles;

	public override object initWithCoder(NSCoder aDecoder)
	{
		base.initWithCoder(aDecoder);
		unityToggles = unityWidget.GetComponentsInChildren<UIToggle>(true);
		return this;
	}

	public int selectedSegmentIndex {
		get
		{
			for (int i = 0; i < unityToggles.Length; i++)
				if (unityToggles[i].value)
					return i;
			return -1;
		}
		set {
			// Turns the indexed toggle on; an index outside the toggle array throws.
			unityToggles[value].value = true;
		}
	}

	public void release ()
	{
	}

	public int numberOfSegments()
	{
		return 0;
	}

	public void setTitleforSegmentAtIndex(string title, int index)
	{
		segmentTitles[index] = title;
	}

	public string titleForSegmentAtIndex(int index)
	{
		return segmentTitles[index];
	}
}

public class UISegmentedControlAttachment : MonoBehaviour
{
	public delegate void Callback();

	public Callback callback = null;
	private UISegmentedControl control;

	private int lastValue = -1;

	/// <summary>
	/// Must be called before TransitionDone, which reads control and compares against the index
	/// recorded here.
	/// </summary>
	public void SetControl(UISegmentedControl c)
	{
		control = c;
		lastValue = control.selectedSegmentIndex;
	}

	public void TransitionDone ()
	{
		int newValue = control.selectedSegmentIndex;
		if (newValue != lastValue && callback != null)
			callback.Invoke();
		lastValue = newValue;
	}
}
