/*
 * Loads a Shader from Resources by the asset's filename on construction.
 */
using UnityEngine;

public class ShaderAsset : Asset
{
    private Shader unityShader;
	
	public ShaderAsset( AssetInit init)
		: base(init)
	{
        unityShader = (Shader)Resources.Load(init.getFilename(), typeof(Shader));
	}
}
