using UnityEngine;

public class TextureAsset : Asset
{
	public Texture texture;

	private bool m_isReady;

	public TextureAsset(AssetInit init)
		: base(init)
	{
		texture = null;
		m_isReady = false;

		string path = AssetManager.getFilePath(init.getFilename(), "png");
		if (path != null)
		{
			texture = Resources.Load<Texture2D>(path);
		}

		if (texture != null)
		{
			m_isReady = true;
			return;
		}

		// dungeon tiles live in their own folders
		AssetManager.it().addDeferredDungeonTextureLoad(init.getFilename(),
			delegate(Texture2D loadedTexture)
		{
			// a texture that isn't there loads as a blank placeholder
			texture = (loadedTexture != null) ? loadedTexture : new Texture2D(1, 1);
			m_isReady = true;
		}
		);
	}

	public override void Dispose()
	{
		texture = null;
		base.Dispose();
	}

	public bool isReady()
	{
		return m_isReady;
	}
}
