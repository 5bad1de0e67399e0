/*
 * Collects mesh file names. buildMeshStream then loads each one as a mesh asset, keeps its handle
 * in mMeshAssets and adds every node name it lists to the given skeleton.
 */
using UnityEngine;


public class MeshBuilder
{
	public NSMutableArray m_meshFilenames; //NSMutableArray*
	public ListHelper<AssetHandle> mMeshAssets = new ListHelper<AssetHandle>();

	public MeshBuilder()
	{
		m_meshFilenames = new NSMutableArray();
	}

	public virtual void Dispose()
	{
		m_meshFilenames.release();
	}

	public void addMesh( string mesh )
	{
		m_meshFilenames.addObject( mesh );
	}
		

	//-(MeshStream*)buildMeshStream:(MeshSkeleton*)skeleton
	public MeshStream buildMeshStream( MeshSkeleton skeleton )
	{
		int totalVertexCount = 0;
		
		foreach( string meshName in m_meshFilenames )
		{
			AssetInit assetInit = new AssetInit( eAssetType.eAssetTypeMesh );
			assetInit.setFilename( meshName );						//setFilename:meshName
			assetInit.setExtension( "mesh" );						//extension:"mesh"
			AssetHandle mesh = AssetManager.it().getAsset( assetInit );		//mesh
			// Handles pile up across calls, so building twice adds the same meshes again.
			mMeshAssets.Add( mesh );
			MeshAsset meshAsset = (MeshAsset)mesh.Dereference();	//meshAsset

			foreach( string nodeName in meshAsset.mNodeNames )
			{
				// Node names repeated across meshes overwrite the earlier skeleton entry, because
				// addNode assigns through the indexer.
				skeleton.addNode( nodeName );
				totalVertexCount++;
			}
		}
		
		return null;
	}	
}
