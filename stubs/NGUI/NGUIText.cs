// Stand-in for the NGUI UI toolkit: state only, renders nothing.
public static class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified,
	}
}
