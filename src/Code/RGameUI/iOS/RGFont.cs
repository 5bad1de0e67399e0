// indices into GlobalMembersRGLabel.s_fontNames
public enum RGFont
{
	eRGFontJSLAncient = 0,
	eRGFontCaslon,
	eRGFontBody
}
