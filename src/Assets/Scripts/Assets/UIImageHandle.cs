/// <summary>
/// Handle whose Dereference gives a UIImageAsset, or null otherwise.
/// </summary>
public class UIImageHandle : AssetHandle
{
	public UIImageHandle()
	{
	}

	public UIImageHandle(AssetHandleData data)
		: base(data)
	{
	}

	public new UIImageAsset Dereference()
	{
		return base.Dereference() as UIImageAsset;
	}
}
