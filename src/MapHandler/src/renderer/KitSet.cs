/*
 * Holds named groups of mesh and texture file names and picks one member of a group at random. A
 * KitSet owns a list of KitPiece objects filled through addKitPiece. getRandomKitPiece uses
 * Dungeon.it().rollDice when a dungeon is active, loaded and past its intro state, and
 * RandomNumbers otherwise. KitPiece stores four names and builds a mesh asset request from its
 * mesh name when asked.
 */
using System;
using UnityEngine;
using ExtensionMethods;


public class KitPiece
{
	private string m_meshName; //NSString*
	private string m_textureName; //NSString*
	private string m_normalTextureName; //NSString*
	private string m_specularTextureName; //NSString*
	
	
	//initWithMesh:normalMap:texture:specularTexture:
	public KitPiece( string meshName, string textureName, string normalTextureName, string specularTextureName )
	{
		m_meshName = StringFunctions.initWithString( meshName );
		m_textureName = StringFunctions.initWithString( textureName );
		m_normalTextureName = StringFunctions.initWithString( normalTextureName );
		
		// When no specular name is given, the diffuse texture name is used for it too.
		if( specularTextureName != null )
			m_specularTextureName = StringFunctions.initWithString( specularTextureName );
		else
			m_specularTextureName = StringFunctions.initWithString( textureName );
	}

	//-(void)dealloc
	public virtual void Dispose()
	{
		m_specularTextureName.release();
		m_normalTextureName.release();
		m_textureName.release();
		m_meshName.release();
	}

	public string getMeshName() //NSString*
	{
		return m_meshName;
	}

	public string getTextureName() //NSString*
	{
		return m_textureName;
	}

	public string getNormalTextureName() //NSString*
	{
		return m_normalTextureName;
	}

	public string getSpecularTextureName() //NSString*
	{
		return m_specularTextureName;
	}


	public AssetHandle getMeshAsset()
	{
		// The request pairs the stored mesh name with the "mesh" extension, and AssetManager
		// returns the handle.
		AssetInit assetInit = new AssetInit( eAssetType.eAssetTypeMesh );
		assetInit.setFilename( m_meshName );
		assetInit.setExtension( "mesh" );
		return AssetManager.it().getAsset( assetInit );
	}
	
	public void verifyKitPiece()
	{
		if( m_textureName == null )
		{
		}
		else 
		{
			// Each non-null texture name is looked up with the "pvr.zip" extension through
			// AssetManager.getFilePath.
			string texturePath = AssetManager.getFilePath( m_textureName, "pvr.zip" );
			if( texturePath == null )
			{
			}
		}
			
		if( m_normalTextureName == null )
		{
		}
		else 
		{
			string texturePath = AssetManager.getFilePath( m_normalTextureName, "pvr.zip" );
			if (texturePath == null)
			{
			}
		}
			
		if( m_specularTextureName == null )
		{
		}
		else 
		{
			string texturePath = AssetManager.getFilePath( m_specularTextureName, "pvr.zip" );
			if( texturePath == null )
			{
			}
		}
		
		//--------- optimise file reads -------
		
		if( ( m_textureName != null ) && ( m_specularTextureName != null ) && ( m_textureName.Equals( m_specularTextureName ) ) )
		{
		}
	}
}


public class KitSet
{
	private string m_name; //NSString*
	private NSMutableArray<KitPiece> m_kitPieces;//NSMutableArray*
	
	
	//initWithName:
	public KitSet( string name )
	{
		m_name = StringFunctions.initWithString( name );
		m_kitPieces = new NSMutableArray<KitPiece>().initWithCapacity( 0 );
	}

	//dealloc
	public virtual void Dispose()
	{
		m_kitPieces.release();
		m_kitPieces = null;
		m_name.release();
		m_name = null;
	}
	
	public string getName() //NSString*
	{
		return m_name;
	}
	
	public void addKitPiece( KitPiece kitPiece )
	{
		m_kitPieces.addObject( kitPiece );
	}

	//getRandomKitPiece
	public KitPiece getRandomKitPiece()
	{
		int kitPieceIndex;
		if( (Dungeon.isActive()) && (!Dungeon.it().isLoading())
			&& (Dungeon.it().getState().getNameDungeonState() != DungeonStateIntro.getNameStatic()) )
		{
			// The roll minus one is used as the index, so a roll of 1 selects the first piece.
			kitPieceIndex = Dungeon.it().rollDice( 1, m_kitPieces.count() ) - 1;
		}
		else
		{
			// The modulo keeps the index below the piece count, so 17 with 5 pieces gives index 2;
			// the set must hold at least one piece.
			kitPieceIndex = RandomNumbers.NextNumber() % m_kitPieces.count();
		}
		
		KitPiece kitPiece = m_kitPieces.objectAtIndex( kitPieceIndex );

		return kitPiece;
	}
	
	//verifyKitSet
	public void verifyKitSet()
	{
		foreach( KitPiece kitPiece in m_kitPieces )
		{
			kitPiece.verifyKitPiece();
		}
	}
}
