/*
 * A rectangle as origin plus size; Make builds one from four floats.
 */
using UnityEngine;

public struct CGRect
{
	public Vector2 origin;
	public CGSize size;

	public static CGRect Make(float x, float y, float width, float height)
	{
		CGRect rect = default(CGRect);
		rect.origin = new Vector2(x, y);
		rect.size = new CGSize(width, height);
		return rect;
	}
}
