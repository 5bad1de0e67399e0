// Stand-in for the NGUI UI toolkit: state only, renders nothing.
using UnityEngine;

public class UITexture : UIWidget
{
	Texture mTexture;
	Material mMat;

	public override Material material
	{
		get { return mMat; }
		set { mMat = value; }
	}

	public override Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}
}
