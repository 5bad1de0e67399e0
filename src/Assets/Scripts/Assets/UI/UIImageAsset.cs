/*
 * Loads a UIImage from the asset's resolved path, logs when it has no texture, and releases it on
 * Dispose.
 */
using UnityEngine;

public class UIImageAsset : Asset
{
    private UIImage m_image;

	public UIImageAsset( AssetInit init)
		: base(init)
	{
		string filename = AssetManager.getFilePath(init);
		m_image = UIImage.imageWithContentsOfFile(filename);
		
        // A failed load only logs; the image object is still kept and returned by getImage.
        if (m_image.unityTexture == null)
		{
            Debug.LogError("Failed to load UIImage " + init.getFilename());
			return;
		}
	}

	public override void Dispose()
	{
        m_image.release();
        m_image = null;

		base.Dispose();
	}

    public UIImage getImage()
    {
        return m_image;
    }
}
