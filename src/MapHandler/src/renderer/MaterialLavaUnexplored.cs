/*
 * Same setup as the lava material, but named and shaded "lava_unexplored". The base quad is
 * replaced by a quad with two uv sets, and Dispose frees the lava stream when one is set.
 */
using UnityEngine;
using ELROREL;


public class MaterialLavaUnexplored : ELROREL.Material
{
	private MeshStream m_lavaStream;//MeshStream*
	private AssetHandle m_lavaTexture = new AssetHandle();//AssetHandle
	
	//init:
	public MaterialLavaUnexplored() : base( "lava_unexplored", "lava_unexplored", "default-g") //initWithName:book:"lava"
	{
        Vector3[] vertices = new Vector3[6];
        vertices[0] = new Vector3(-0.5f, -0.5f, 0f);
        vertices[1] = new Vector3(0.5f, -0.5f, 0f);
        vertices[2] = new Vector3(-0.5f, 0.5f, 0f);
        vertices[3] = new Vector3(0.5f, -0.5f, 0f);
        vertices[4] = new Vector3(0.5f, 0.5f, 0f);
        vertices[5] = new Vector3(-0.5f, 0.5f, 0f);

        Vector2[] uvs = new Vector2[6];
        // First uv set: the left half of the texture, u 0 to 0.5, with v 0.75 at the bottom
        // vertices and 0 at the top vertices.
        uvs[0] = new Vector2(0, 0.75f);
        uvs[1] = new Vector2(0.5f, 0.75f);
        uvs[2] = new Vector2(0f, 0f);
        uvs[3] = new Vector2(0.5f, 0.75f);
        uvs[4] = new Vector2(0.5f, 0f);
        uvs[5] = new Vector2(0f, 0f);

        Vector2[] uv1 = new Vector2[6];
        // Second uv set: the right half, u 0.5 to 1, over the full height, with v 1 at the bottom
        // and 0 at the top.
        uv1[0] = new Vector2(0.5f, 1f);
        uv1[1] = new Vector2(1f, 1f);
        uv1[2] = new Vector2(0.5f, 0f);
        uv1[3] = new Vector2(1f, 1f);
        uv1[4] = new Vector2(1f, 0f);
        uv1[5] = new Vector2(0.5f, 0f);

        int[] triangles = new int[6] { 0, 1, 2, 3, 4, 5 };

        // Assigning a new mesh here drops the reference to the quad the base constructor built.
        unityMeshSquare = new Mesh();
        unityMeshSquare.vertices = vertices;
        unityMeshSquare.uv = uvs;
        unityMeshSquare.uv1 = uv1;
        unityMeshSquare.triangles = triangles;
    }
	
	public override void Dispose()
	{
		if( m_lavaStream != null )
		{
			m_lavaStream.Dispose();
		}
		base.Dispose();//[super dealloc];
	}

	//- (void)render:(RenderableInstance*)instance
	public override void render( RenderableInstance instance, float depth )
	{
	}

	//- (void)renderGBuffer:(RenderableInstance*)instance
	public override void renderGBuffer( RenderableInstance instance, float depth = 0.0f ) //RenderableInstance*, float
	{
	}
}
