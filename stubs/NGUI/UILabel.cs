// Stand-in for the NGUI UI toolkit: state only, renders nothing.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline,
		Outline8,
	}

	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	string mText = "";
	Font mTrueTypeFont;
	int mFontSize = 16;
	NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	Effect mEffectStyle = Effect.None;
	Color mEffectColor = Color.black;
	Vector2 mEffectDistance = Vector2.one;
	Overflow mOverflow = Overflow.ShrinkContent;

	public string text
	{
		get { return mText; }
		// Only stores the string; NGUI also marks the label as changed and lays out the text
		// again.
		set { mText = (value == null) ? "" : value; }
	}

	public Font trueTypeFont
	{
		get { return mTrueTypeFont; }
		set { mTrueTypeFont = value; }
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { mFontSize = value; }
	}

	public NGUIText.Alignment alignment
	{
		get { return mAlignment; }
		set { mAlignment = value; }
	}

	public Effect effectStyle
	{
		get { return mEffectStyle; }
		set { mEffectStyle = value; }
	}

	public Color effectColor
	{
		get { return mEffectColor; }
		set { mEffectColor = value; }
	}

	public Vector2 effectDistance
	{
		get { return mEffectDistance; }
		set { mEffectDistance = value; }
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set { mOverflow = value; }
	}

	// Nothing is printed, so there is no text layout to prepare.
	public void UpdateNGUIText() { }
}
