/*
 * Base for the renderer's materials. It loads a Unity material by name from Resources under
 * "Materials/", and it requests a main shader asset and an optional second one through
 * AssetManager. When asked, it also builds a unit quad mesh. Subclasses pass their names to the
 * constructor and override render and renderGBuffer. onInstanceCreated and onInstanceDestroyed
 * raise and lower an instance count.
 */
using System;
using UnityEngine;
using ExtensionMethods;


namespace ELROREL
{
	public class Material
	{
		protected string m_name;								//NSString*
		protected AssetHandle m_shader = new AssetHandle();		//AssetHandle
		protected AssetHandle m_gBufferShader = new AssetHandle();
		protected Mesh unityMeshSquare;
		private MaterialType m_type;                            //Type
		public UnityEngine.Material unityMaterial;
		private int m_instanceCount;
		
		//init:shaderFilename:createSquare
		public Material( string name, string shaderFilename, string gBufferShader, bool createSquare = true )
		{
			m_instanceCount = 0;
			unityMeshSquare = null;
			
			m_name = StringFunctions.initWithString( name );

            unityMaterial = Resources.Load<UnityEngine.Material>("Materials/" + name);
            // If the Unity material is missing, the error is logged and construction goes on with
            // unityMaterial null.
            if (unityMaterial == null)
            {
                Debug.LogError("Failed to create material " + name);
            }

            AssetInit assetInit = new AssetInit( eAssetType.eAssetTypeShader );

            assetInit.setFilename( shaderFilename );
            assetInit.setExtension( "shader" );
            m_shader.CopyFrom( AssetManager.it().getAsset( assetInit ) );
			
			// A null second shader name leaves m_gBufferShader as the default handle created with
			// the field.
			if( gBufferShader != null )
			{
				AssetInit gBufferAssetInit = new AssetInit( eAssetType.eAssetTypeShader );
				gBufferAssetInit.setFilename( gBufferShader );
				gBufferAssetInit.setExtension( "shader" );
				m_gBufferShader.CopyFrom( AssetManager.it().getAsset( gBufferAssetInit ) );
			}

			if( createSquare )
            {
                // Two triangles with six unshared vertices cover a one-unit square centred on the
                // origin in the z = 0 plane, with uvs from 0 to 1.
                Vector3[] vertices = new Vector3[6];
                vertices[0] = new Vector3(-0.5f,-0.5f,0f);
                vertices[1] = new Vector3(0.5f,-0.5f,0f);
                vertices[2] = new Vector3(-0.5f,0.5f,0f);
                vertices[3] = new Vector3(0.5f,-0.5f,0f);
                vertices[4] = new Vector3(0.5f,0.5f,0f);
                vertices[5] = new Vector3(-0.5f,0.5f,0f);

                Vector2[] uvs = new Vector2[6];
                uvs[0] = new Vector2(0f, 0f);
                uvs[1] = new Vector2(1f, 0f);
                uvs[2] = new Vector2(0f, 1f);
                uvs[3] = new Vector2(1f, 0f);
                uvs[4] = new Vector2(1f, 1f);
                uvs[5] = new Vector2(0f, 1f);

                int[] triangles = new int[6] { 0, 1, 2, 3, 4, 5 };

                unityMeshSquare = new Mesh();
                unityMeshSquare.vertices = vertices;
                unityMeshSquare.uv = uvs;
                unityMeshSquare.triangles = triangles;
			}
		}

		//dealloc
		public virtual void Dispose()
		{	
			m_name.release();
			m_name = null;
		}

		public string getName() //NSString*
		{
			return m_name;
		}

		public MaterialType getType() //Type
		{
			return m_type;
		}
		
		public virtual void render( RenderableInstance instance, float depth = 0.0f ) //RenderableInstance*, float
		{
        }
		
		public virtual void renderGBuffer( RenderableInstance instance, float depth = 0.0f ) //RenderableInstance*, float
		{
		}
		
		/// <summary>
		/// This replaces the quad built by the constructor, or provides one when createSquare was
		/// false.
		/// </summary>
		public void setMeshStream( Mesh mesh )
		{
			unityMeshSquare = mesh;
		}	
	
		public Mesh getMeshStream()
		{
			return unityMeshSquare;
		}
	
		public void onInstanceCreated()
		{
			m_instanceCount++;
		}
		
		public void onInstanceDestroyed()
		{
			m_instanceCount--;
		}
	}
}
