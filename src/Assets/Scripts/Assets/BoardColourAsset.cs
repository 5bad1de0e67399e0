/// <summary>
/// An asset adding nothing to the base; it holds only its init.
/// </summary>
public class BoardColourAsset : Asset
{
	public BoardColourAsset(AssetInit init)
		: base(init)
	{
	}
}
