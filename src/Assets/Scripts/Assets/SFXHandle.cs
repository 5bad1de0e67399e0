/// <summary>
/// Handle with only the data constructor; it counts itself in unless the data is null.
/// </summary>
public class SFXHandle : AssetHandle
{
	public SFXHandle(AssetHandleData data)
		: base(data)
	{
	}
}
