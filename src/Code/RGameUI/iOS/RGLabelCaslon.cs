/// <summary>
/// After loading from a nib, swaps in the body font while keeping the nib's point size.
/// </summary>
public class RGLabelCaslon : RGLabelLocalised
{
	public override void awakeFromNib()
	{
		base.awakeFromNib();
		setFont(ELROREL.UIFont.fontWithNamesize(GlobalMembersRGLabel.s_fontNames[(int)RGFont.eRGFontBody], font.pointSize));
	}
}
