/*
 * Wraps a Unity Color in an iOS-style colour object, built either from red, green, blue and alpha
 * floats or from named presets. Each preset property makes a new UIColor on every read, so
 * changing the color field of one instance never alters a preset.
 */
using UnityEngine;

public class UIColor
{
	public Color color;

	public UIColor(Color color)
	{
		this.color = color;
	}

	public static UIColor colorWithRedgreenbluealpha(float red, float green, float blue, float alpha)
	{
		return new UIColor(new Color(red, green, blue, alpha));
	}

	public static UIColor whiteColor { get { return new UIColor(Color.white); } }
	public static UIColor blackColor { get { return new UIColor(Color.black); } }
	public static UIColor clearColor { get { return new UIColor(Color.clear); } }
	public static UIColor redColor { get { return new UIColor(Color.red); } }
	public static UIColor greenColor { get { return new UIColor(Color.green); } }
	public static UIColor blueColor { get { return new UIColor(Color.blue); } }
	public static UIColor yellowColor { get { return new UIColor(Color.yellow); } }
	public static UIColor grayColor { get { return new UIColor(Color.gray); } }
}
