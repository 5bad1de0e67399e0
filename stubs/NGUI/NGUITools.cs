// Stand-in for the NGUI UI toolkit: state only, renders nothing.
using UnityEngine;

public static class NGUITools
{
	public static T AddMissingComponent<T>(GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		return comp;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		T comp = go.GetComponent<T>();
		Transform t = go.transform.parent;
		while (t != null && comp == null)
		{
			comp = t.gameObject.GetComponent<T>();
			t = t.parent;
		}
		return comp;
	}

	// The camera that draws the given layer.
	public static Camera FindCameraForLayer(int layer)
	{
		UICamera uiCam = UICamera.FindCameraForLayer(layer);
		if (uiCam != null) return uiCam.cachedCamera;
		// Only Camera.main is tried after the UICamera lookup. NGUI also searches the other
		// cameras.
		Camera cam = Camera.main;
		if (cam != null && (cam.cullingMask & (1 << layer)) != 0) return cam;
		return null;
	}

	// Fits the box collider to the widget on its object, or else to the widgets below it.
	public static void UpdateWidgetCollider(BoxCollider box, bool considerInactive)
	{
		if (box == null) return;
		UIWidget w = box.GetComponent<UIWidget>();
		if (w != null)
		{
			Vector3[] corners = w.localCorners;
			box.center = Vector3.Lerp(corners[0], corners[2], 0.5f);
			box.size = corners[2] - corners[0];
		}
		else
		{
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(box.transform, considerInactive);
			box.center = b.center;
			box.size = new Vector3(b.size.x, b.size.y, 0f);
		}
	}
}
