// a label whose text in the layout is a string table key
public class RGLabelLocalised : RGLabel
{
	/// <summary>
	/// After the base runs, text holds the layout's key; it is replaced with the localised string.
	/// </summary>
	public override void awakeFromNib()
	{
		base.awakeFromNib();
		setText(Localisation.GetLocalisedString(text));
	}
}
