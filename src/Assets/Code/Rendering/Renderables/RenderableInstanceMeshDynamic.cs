/*
 * Mesh renderable that can load its mesh by name after construction: loadMesh builds a mesh-type
 * asset request with the mesh extension and passes the result to setMesh.
 */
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
        AssetInit init = new AssetInit(eAssetType.eAssetTypeMesh);
        init.setFilename(meshName);
        init.setExtension("mesh");
        setMesh(AssetManager.it().getAsset(init));
    }

    public void reduce()
    {

    }
}
