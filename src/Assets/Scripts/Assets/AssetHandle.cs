/// <summary>
/// A reference-counted pointer to shared AssetHandleData. Each constructor given data, another
/// handle or an asset counts itself in when there is data, and Dispose or CopyFrom counts it out.
/// Handles compare equal when they point at the same data object. create and destroy build and drop
/// the asset on that data through AssetManager, leaving the count alone.
/// </summary>
public class AssetHandle
{
	protected AssetHandleData m_data;

	public AssetHandle()
	{
		m_data = null;
	}

	public AssetHandle(AssetHandleData data)
	{
		m_data = data;
		retain();
	}

	public AssetHandle(AssetHandle other)
	{
		m_data = (other != null) ? other.m_data : null;
		retain();
	}

	public AssetHandle(Asset asset)
	{
		// Wrapping an asset makes new data, so two handles built from one asset compare unequal.
		m_data = (asset != null) ? new AssetHandleData(asset, asset.getAssetInit()) : null;
		retain();
	}

	// two handles are the same when they hold the same asset data, as the engine's handles compare
	public static bool operator ==(AssetHandle a, AssetHandle b)
	{
		if (ReferenceEquals(a, b))
		{
			return true;
		}
		if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
		{
			return false;
		}
		// The data objects are compared by reference, as AssetHandleData defines no equality of
		// its own.
		return a.m_data == b.m_data;
	}

	public static bool operator !=(AssetHandle a, AssetHandle b)
	{
		return !(a == b);
	}

	public override bool Equals(object obj)
	{
		return this == (obj as AssetHandle);
	}

	public override int GetHashCode()
	{
		return (m_data != null) ? m_data.GetHashCode() : 0;
	}

	public void CopyFrom(AssetHandle other)
	{
		if (ReferenceEquals(other, this))
		{
			return;
		}
		// The old data is counted out before the new is counted in; the self check keeps a handle
		// from clearing itself and then copying its own emptied data.
		Dispose();
		m_data = (other != null) ? other.m_data : null;
		retain();
	}

	private void retain()
	{
		if (m_data != null)
		{
			m_data.m_refCount++;
		}
	}

	public void Dispose()
	{
		if (m_data != null)
		{
			// Clearing m_data means a second Dispose counts nothing out.
			m_data.m_refCount--;
			m_data = null;
		}
	}

	public bool isValid()
	{
		return m_data != null;
	}

	public AssetHandleData getData()
	{
		return m_data;
	}

	public int getRefCount()
	{
		return (m_data != null) ? m_data.m_refCount : 0;
	}

	public AssetInit getAssetInit()
	{
		return (m_data != null) ? m_data.m_init : null;
	}

	public eAssetType getAssetType()
	{
		return (m_data != null) ? m_data.m_init.getType() : eAssetType.eAssetTypeInvalid;
	}

	public bool needsCreation()
	{
		return m_data != null && m_data.m_asset == null;
	}

	public void create()
	{
		if (m_data == null || m_data.m_asset != null)
		{
			return;
		}
		// The asset's life isn't tied to the count: only create and destroy build and drop it.
		m_data.m_asset = AssetManager.it().createAsset(m_data.m_init);
	}

	public void destroy()
	{
		if (m_data == null || m_data.m_asset == null)
		{
			return;
		}
		m_data.m_asset.Dispose();
		m_data.m_asset = null;
	}

	public Asset Dereference()
	{
		return (m_data != null) ? m_data.m_asset : null;
	}

	public T getAsset<T>() where T : Asset
	{
		return Dereference() as T;
	}
}
