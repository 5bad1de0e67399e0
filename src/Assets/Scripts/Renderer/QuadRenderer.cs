/*
 * Reference-counted singleton that fetches two shader asset handles through AssetManager and
 * builds a six-vertex quad mesh spanning -1 to 1 in X and Y. initialise creates the instance on
 * its first call and bumps the static count on every call. destroy lowers the count and disposes
 * the instance when the count reaches zero or forced is nonzero; after that it() returns null and
 * isActive() is false.
 */
using System;
using UnityEngine;
using ELROREL;


public class QuadRenderer
{
    /// <summary>
    /// Static, so the count belongs to the class rather than an instance: each initialise call adds
    /// one and each destroy call removes one.
    /// </summary>
    public static int s_refCount;

    private Mesh unityMeshSquare;

    private AssetHandle m_pointFilter = new AssetHandle();
    private AssetHandle m_bilinearFilter = new AssetHandle();


    public QuadRenderer()
    {
        AssetInit pointFilterAssetInit = new AssetInit(eAssetType.eAssetTypeShader);
        pointFilterAssetInit.setFilename("quad_renderer");
        pointFilterAssetInit.setExtension("shader");
        this.m_pointFilter.CopyFrom(AssetManager.it().getAsset(pointFilterAssetInit));

        AssetInit bilinearFilterAssetInit = new AssetInit(eAssetType.eAssetTypeShader);
        bilinearFilterAssetInit.setFilename("quad_renderer");
        bilinearFilterAssetInit.setExtension("shader");
        this.m_bilinearFilter.CopyFrom(AssetManager.it().getAsset(bilinearFilterAssetInit));

        // Two separate triangles with no shared vertices: 0-1-2 covers the lower-left half and
        // 3-4-5 the upper-right, which is why tris is simply 0 to 5 in order.
        Vector3[] vertices = new Vector3[]
		{
			new Vector3(-1, -1, 0),
			new Vector3(1, -1, 0),
			new Vector3(-1, 1, 0),
			new Vector3(1, -1, 0),
			new Vector3(1, 1, 0),
			new Vector3(-1, 1, 0),
		};

        // V runs against Y: vertex (-1,-1) gets (0,1) and vertex (1,1) gets (1,0), so the top edge
        // of the quad samples v = 0.
        Vector2[] uvs = new Vector2[]
		{
			new Vector2(0, 1),
			new Vector2(1, 1),
			new Vector2(0, 0),
			new Vector2(1, 1),
			new Vector2(1, 0),
			new Vector2(0, 0),
		};

        int[] tris = new int[] { 0, 1, 2, 3, 4, 5 };

        unityMeshSquare = new Mesh();
        unityMeshSquare.vertices = vertices;
        unityMeshSquare.uv = uvs;
        unityMeshSquare.triangles = tris;
    }

    // STATIC Singleton Methods.

    // m_singleton ...

    private static QuadRenderer s_singleton = null;

    public static QuadRenderer initialise()
    {
        if (s_singleton == null)
        {
            s_singleton = new QuadRenderer();
        }

        s_singleton.addReference();

        return s_singleton;
    }

    /// <summary>
    /// removeReference is called on s_singleton before any null test, so initialise must have run
    /// first.
    /// </summary>
    public static void destroy(int forced = 0)
    {
        s_singleton.removeReference();

        if (s_singleton.getReferenceCount() == 0 || forced != 0)
        {
            if (s_singleton != null)
                s_singleton.Dispose();
            s_singleton = null;
        }
    }

    public static QuadRenderer it()
    {
        return s_singleton;
    }

    public static bool isActive()
    {
        return s_singleton != null;
    }

    // Instanced Reference Counting ...

    protected void removeReference(int count = 1)
    {
        s_refCount -= count;
    }

    public void addReference()
    {
        s_refCount++;
    }

    public int getReferenceCount()
    {
        return s_refCount;
    }


	public void renderFullScreenQuad(uint target, QuadRendererFilter filter = QuadRendererFilter.eQuadPoint)
	{
		throw new System.Exception();
	}


	public void renderFullScreenQuad(AssetHandle texture, QuadRendererFilter filter = QuadRendererFilter.eQuadPoint)
	{
		throw new System.Exception();
}

    public virtual void Dispose()
    {
    }
}
