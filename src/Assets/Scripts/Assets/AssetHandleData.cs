/// <summary>
/// Shared state behind handles: the asset, a copy of its init, and a count starting at zero.
/// </summary>
public class AssetHandleData
{
	public Asset m_asset;
	public AssetInit m_init;
	public int m_refCount;

	public AssetHandleData(Asset asset, AssetInit init)
	{
		m_asset = asset;
		m_init = new AssetInit(init);
		m_refCount = 0;
	}
}
