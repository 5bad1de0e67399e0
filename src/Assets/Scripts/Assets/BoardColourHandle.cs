/// <summary>
/// Handle built only from shared data; Dereference is the base one, returning Asset.
/// </summary>
public class BoardColourHandle : AssetHandle
{
	public BoardColourHandle(AssetHandleData data)
		: base(data)
	{
	}
}
