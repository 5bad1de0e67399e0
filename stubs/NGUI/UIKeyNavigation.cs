// Stand-in for the NGUI UI toolkit: state only, renders nothing.
using UnityEngine;

public class UIKeyNavigation : MonoBehaviour
{
	public static BetterList<UIKeyNavigation> list = new BetterList<UIKeyNavigation>();

	public GameObject onUp;
	public GameObject onDown;
	public GameObject onLeft;
	public GameObject onRight;
	public GameObject onClick;
	public bool allowOver45Degrees = false;

	protected virtual void OnEnable()
	{
		list.Add(this);
	}

	protected virtual void OnDisable()
	{
		list.Remove(this);
	}

	static bool IsActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	// The navigable object nearest in that direction, unless the way is set explicitly.
	GameObject Get(GameObject explicitTarget, Vector3 myDir, bool horizontal)
	{
		if (IsActive(explicitTarget)) return explicitTarget;
		Transform t = transform;
		myDir = t.TransformDirection(myDir);
		Vector3 myCenter = GetCenter(gameObject);
		float min = float.MaxValue;
		GameObject go = null;

		for (int i = 0; i < list.size; ++i)
		{
			UIKeyNavigation nav = list[i];
			if (nav == this) continue;
			UIButton btn = nav.GetComponent<UIButton>();
			if (btn != null && !btn.isEnabled) continue;

			Vector3 dir = GetCenter(nav.gameObject) - myCenter;
			float dot = Vector3.Dot(myDir, dir.normalized);
			if (dot <= 0f || (!allowOver45Degrees && dot < 0.707f)) continue;

			dir = t.InverseTransformDirection(dir);
			if (horizontal) dir.y *= 2f;
			else dir.x *= 2f;

			float mag = dir.sqrMagnitude;
			if (mag > min) continue;
			go = nav.gameObject;
			min = mag;
		}
		return go;
	}

	static Vector3 GetCenter(GameObject go)
	{
		UIWidget w = go.GetComponent<UIWidget>();
		if (w != null)
		{
			Vector3[] corners = w.localCorners;
			return go.transform.TransformPoint((corners[0] + corners[2]) * 0.5f);
		}
		return go.transform.position;
	}

	protected virtual void OnKey(KeyCode key)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;

		GameObject go = null;
		switch (key)
		{
			case KeyCode.LeftArrow: go = Get(onLeft, Vector3.left, true); break;
			case KeyCode.RightArrow: go = Get(onRight, Vector3.right, true); break;
			case KeyCode.UpArrow: go = Get(onUp, Vector3.up, false); break;
			case KeyCode.DownArrow: go = Get(onDown, Vector3.down, false); break;
		}
		if (go != null) UICamera.selectedObject = go;
	}

	protected virtual void OnClick()
	{
		if (enabled && gameObject.activeInHierarchy && IsActive(onClick)) UICamera.selectedObject = onClick;
	}
}
