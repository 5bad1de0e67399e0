/// <summary>
/// Describes an asset to load: its type, file name, extension and a wait-for-creation flag that
/// starts true. The == operator compares type, file name and extension only, so two inits that
/// differ just in that flag name the same asset. Equals and GetHashCode aren't overridden, so
/// collections keyed on inits compare them by reference.
/// </summary>
public class AssetInit
{
	private eAssetType m_type;
	private string m_filename;
	private string m_extension;
	private bool m_waitForCreation;

	public AssetInit(eAssetType type)
	{
		m_type = type;
		m_filename = null;
		m_extension = null;
		m_waitForCreation = true;
	}

	public AssetInit(AssetInit other)
	{
		m_type = other.m_type;
		m_filename = other.m_filename;
		m_extension = other.m_extension;
		m_waitForCreation = other.m_waitForCreation;
	}

	public eAssetType getType()
	{
		return m_type;
	}

	public void setFilename(string filename)
	{
		m_filename = filename;
	}

	public string getFilename()
	{
		return m_filename;
	}

	public void setExtension(string extension)
	{
		m_extension = extension;
	}

	public string getExtension()
	{
		return m_extension;
	}

	public void setWaitForCreation(bool waitForCreation)
	{
		m_waitForCreation = waitForCreation;
	}

	public bool getWaitForCreation()
	{
		return m_waitForCreation;
	}

	// two inits name the same asset when type, file and extension match
	public static bool operator ==(AssetInit lhs, AssetInit rhs)
	{
		if (ReferenceEquals(lhs, rhs))
		{
			return true;
		}
		if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null))
		{
			return false;
		}
		// String == compares by value, and two null file names or extensions match.
		return lhs.m_type == rhs.m_type && lhs.m_filename == rhs.m_filename && lhs.m_extension == rhs.m_extension;
	}

	public static bool operator !=(AssetInit lhs, AssetInit rhs)
	{
		return !(lhs == rhs);
	}
}
