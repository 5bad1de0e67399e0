// Stand-in for the NGUI UI toolkit: state only, renders nothing.
using UnityEngine;

public static class NGUIMath
{
	// World-space bounds of the enabled widgets at and below the transform.
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		if (trans == null) return new Bounds(Vector3.zero, Vector3.zero);
		UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(trans.position, Vector3.zero);

		Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		bool isSet = false;
		for (int i = 0; i < widgets.Length; ++i)
		{
			UIWidget w = widgets[i];
			if (!w.enabled) continue;
			Vector3[] corners = w.localCorners;
			for (int j = 0; j < 4; ++j)
			{
				Vector3 v = w.transform.TransformPoint(corners[j]);
				vMax = Vector3.Max(v, vMax);
				vMin = Vector3.Min(v, vMin);
				isSet = true;
			}
		}
		if (!isSet) return new Bounds(trans.position, Vector3.zero);
		Bounds b = new Bounds(vMin, Vector3.zero);
		b.Encapsulate(vMax);
		return b;
	}

	// Bounds of the widgets at and below the transform, in the transform's own space.
	public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive)
	{
		if (trans == null) return new Bounds(Vector3.zero, Vector3.zero);
		UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>(considerInactive);
		Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		bool isSet = false;
		for (int i = 0; i < widgets.Length; ++i)
		{
			UIWidget w = widgets[i];
			if (!considerInactive && !w.enabled) continue;
			Vector3[] corners = w.localCorners;
			for (int j = 0; j < 4; ++j)
			{
				Vector3 v = trans.InverseTransformPoint(w.transform.TransformPoint(corners[j]));
				vMax = Vector3.Max(v, vMax);
				vMin = Vector3.Min(v, vMin);
				isSet = true;
			}
		}
		if (!isSet) return new Bounds(Vector3.zero, Vector3.zero);
		Bounds b = new Bounds(vMin, Vector3.zero);
		b.Encapsulate(vMax);
		return b;
	}
}
