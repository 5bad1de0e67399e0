// the fonts RGLabel and RGButton draw with, by RGFont index; [2] is the body font, swapped for a plain one when the high-visibility font is on
public static class GlobalMembersRGLabel
{
	public static string[] s_fontNames = new string[] { "JSLAncient", "CaslonLTStd-Antique", "CaslonLTStd-Antique" };
}
