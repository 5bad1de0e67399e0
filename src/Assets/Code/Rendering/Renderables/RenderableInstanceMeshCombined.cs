/*
 * Renders several mesh assets through one prefab instance: the first asset in mMeshAssets supplies
 * the prefab, and the node names of all the assets decide which parts of it stay active. The mesh
 * stream and skeleton are handed in from outside and owned here, so replacing them or disposing
 * this instance disposes the ones held.
 */
using UnityEngine;
using System.Collections.Generic;

public class RenderableInstanceMeshCombined : RenderableInstanceMesh
{
    private MeshStream m_combinedStream;
    private MeshSkeleton m_meshSkeleton;
    /// <summary>
    /// hasMeshLoaded and createUnityObjects read entry 0, so the list needs at least one asset
    /// before the first submit.
    /// </summary>
    public ListHelper<AssetHandle> mMeshAssets = new ListHelper<AssetHandle>();

    public RenderableInstanceMeshCombined(MaterialType material) : base(material)
    {
        m_combinedStream = null;
        m_meshSkeleton = null;
    }

    public override void Dispose()
    {
        if (m_combinedStream != null)
        {
            m_combinedStream.Dispose();
        }

        if (m_meshSkeleton != null)
        {
            m_meshSkeleton.Dispose();
        }

        base.Dispose();
    }

    /// <summary>
    /// Disposes the stream held before taking the new one; the instance owns whatever stream it was
    /// last given.
    /// </summary>
    public void setMeshStream(MeshStream meshStream)
    {
        if (m_combinedStream != null)
        {
            m_combinedStream.Dispose();
        }
        m_combinedStream = meshStream;
    }

    public override MeshStream getMeshStream()
    {
        return m_combinedStream;
    }

    public void setMeshSkeleton(MeshSkeleton meshSkeleton)
    {
        if (m_meshSkeleton != null)
        {
            m_meshSkeleton.Dispose();
        }
        m_meshSkeleton = meshSkeleton;
    }

    public override MeshSkeleton getMeshSkeleton()
    {
        return m_meshSkeleton;
    }

    public override bool hasMeshLoaded()
    {
        return ((MeshAsset)mMeshAssets[0].Dereference()).unityMeshPrefab != null;
    }

    public override void createUnityObjects()
    {
        unityGameObject = new GameObject();

        GameObject zup = new GameObject();
        zup.transform.parent = unityGameObject.transform;
        zup.name = "RotateToZUp";

        GameObject meshInstance = createUnityMeshInstance(zup.transform, ((MeshAsset)mMeshAssets[0].Dereference()).unityMeshPrefab);

        List<string> nodeNames = new List<string>();
        foreach (AssetHandle ah in mMeshAssets)
        {
            nodeNames.AddRange(((MeshAsset)ah.Dereference()).mNodeNames);
        }

        // Everything under the instance is deactivated first, then nodes named by any asset, and
        // their ancestors up to the instance root, are reactivated. Example: assets listing head
        // and arms leave both active and hide every other node.
        DisableAllNodes();

        Transform[] transformList = meshInstance.GetComponentsInChildren<Transform>(true);
        for (int index = 0; index < transformList.Length; ++index)
        {
            if (nodeNames.Contains(transformList[index].name))
            {
                transformList[index].gameObject.SetActive(true);
                Transform parentNode = transformList[index].parent;
                while (parentNode != unityMeshInstanceObject.transform && parentNode != null)
                {
                    parentNode.gameObject.SetActive(true);
                    parentNode = parentNode.parent;
                }
            }
        }
        
        unityGameObject.name = "RenderableInstanceMeshCombined";
        zup.transform.rotation = Quaternion.Euler(90,0,0);
    }
}
