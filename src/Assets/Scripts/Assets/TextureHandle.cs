/// <summary>
/// Handle whose Dereference gives a TextureAsset, or null otherwise.
/// </summary>
public class TextureHandle : AssetHandle
{
	public TextureHandle()
	{
	}

	public TextureHandle(AssetHandleData data)
		: base(data)
	{
	}

	public new TextureAsset Dereference()
	{
		return base.Dereference() as TextureAsset;
	}
}
