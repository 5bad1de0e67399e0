/// <summary>
/// A UILabel set up with frame, text and a font chosen by RGFont index into
/// GlobalMembersRGLabel.s_fontNames.
/// </summary>
public class RGLabel : ELROREL.UILabel
{
	public RGLabel initWithTextandFramewithFontTypeandSize(string text, CGRect frame, RGFont fontType, int size)
	{
		initWithFrame(frame);
		setFont(ELROREL.UIFont.fontWithNamesize(GlobalMembersRGLabel.s_fontNames[(int)fontType], size));
		setText(text);
		return this;
	}
}
