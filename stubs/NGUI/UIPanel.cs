// Stand-in for the NGUI UI toolkit: state only, renders nothing.
using UnityEngine;

public class UIPanel : UIRect
{
	public bool suppressCulling = false;

	float mAlpha = 1f;
	int mDepth = 0;
	UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	Vector2 mClipOffset = Vector2.zero;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public UIDrawCall.Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	// Centre (x, y) and size (z, w) of the clipped area.
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	public float width
	{
		get { return GetViewSize().x; }
	}

	public float height
	{
		get { return GetViewSize().y; }
	}

	// A clipped panel is the size of its clip region; an unclipped one sees the whole screen.
	internal Vector2 GetViewSize()
	{
		if (mClipping != UIDrawCall.Clipping.None)
			return new Vector2(mClipRange.z, mClipRange.w);
		UIRoot rt = root;
		float h = (rt != null) ? rt.activeHeight : Screen.height;
		return new Vector2(h * Screen.width / Screen.height, h);
	}

	public void SetRect(float x, float y, float width, float height)
	{
		int finalWidth = Mathf.Max(Mathf.FloorToInt(width + 0.5f), 2);
		int finalHeight = Mathf.Max(Mathf.FloorToInt(height + 0.5f), 2);
		mClipRange = new Vector4(Mathf.Floor(x + 0.5f), Mathf.Floor(y + 0.5f), finalWidth, finalHeight);
	}

	// Nothing is drawn, so there are no draw calls to rebuild.
	public void Refresh() { }
}
