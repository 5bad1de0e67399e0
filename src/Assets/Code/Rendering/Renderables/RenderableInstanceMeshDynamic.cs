using UnityEngine;

public class RenderableInstanceMeshDynamic : RenderableInstanceMesh
{
    public RenderableInstanceMeshDynamic(MaterialType material, AssetHandle meshAssetHandle = null) : base(material, meshAssetHandle)
    {

    }

    public override void Dispose()
    {
    }

    public void loadMesh(string meshName)
    {

    }

    public void reduce()
    {

    }
}
