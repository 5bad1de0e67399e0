// Stand-in for the NGUI UI toolkit: state only, renders nothing.
using UnityEngine;

public class UISprite : UIWidget
{
	public UIAtlas atlas;

	string mSpriteName;
	Material mBlankMaterial;

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	// The atlas is art: where it isn't there, the sprite has a blank material.
	public override Material material
	{
		get
		{
			if (atlas != null && atlas.spriteMaterial != null) return atlas.spriteMaterial;
			if (mBlankMaterial == null) mBlankMaterial = new Material(Shader.Find("Unlit/Transparent Colored"));
			return mBlankMaterial;
		}
		set { }
	}
}
