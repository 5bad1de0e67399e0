// Stand-in for the NGUI UI toolkit: state only, renders nothing.
using UnityEngine;

public class UIStretch : MonoBehaviour
{
	public enum Style
	{
		None,
		Horizontal,
		Vertical,
		Both,
		BasedOnHeight,
		FillKeepingRatio,
		FitInternalKeepingRatio,
	}

	/// <summary>
	/// The uiCamera field is never read here, so the screen size is always used, whereas NGUI's
	/// UIStretch measures the given camera's viewport.
	/// </summary>
	public Camera uiCamera;
	public Style style = Style.None;
	public Vector2 initialSize = Vector2.one;

	// Sizes the widget to the screen, in UI units.
	void Update()
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget == null || style == Style.None) return;

		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		float adjustment = (root != null) ? (float)root.activeHeight / Screen.height : 1f;
		float rectWidth = Screen.width * adjustment;
		float rectHeight = Screen.height * adjustment;
		float width = widget.width;
		float height = widget.height;

		if (style == Style.FillKeepingRatio || style == Style.FitInternalKeepingRatio)
		{
			float screenRatio = rectWidth / rectHeight;
			float imageRatio = initialSize.x / initialSize.y;
			bool byHeight = (imageRatio < screenRatio) == (style == Style.FitInternalKeepingRatio);
			if (byHeight)
			{
				width = rectHeight * imageRatio;
				height = rectHeight;
			}
			else
			{
				width = rectWidth;
				height = rectWidth / imageRatio;
			}
		}
		else
		{
			if (style == Style.Horizontal || style == Style.Both) width = rectWidth;
			if (style == Style.Vertical || style == Style.Both || style == Style.BasedOnHeight) height = rectHeight;
			if (style == Style.BasedOnHeight) width = rectHeight * initialSize.x / initialSize.y;
		}
		widget.SetDimensions(Mathf.RoundToInt(width), Mathf.RoundToInt(height));
	}
}
