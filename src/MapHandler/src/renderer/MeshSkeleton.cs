/*
 * Keeps mesh nodes in a dictionary keyed by name. addNode and replaceNode create a fresh MeshNode
 * each time and overwrite any entry under the same name. Dispose disposes every node and then
 * empties the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using ExtensionMethods;


public class MeshNode
{
	private string m_name; //NSString*
	
	public MeshNode( string name )
	{
		m_name = StringFunctions.initWithString( name );
	}

	public virtual void Dispose()
	{
		m_name.release();
	}

	public string getName() //NSString*
	{
		return m_name;
	}
}


public class MeshSkeleton
{
	private Dictionary<string, MeshNode> m_skeleton = new Dictionary<string, MeshNode>(); //NSMutableDictionary*
	
	public MeshSkeleton()
	{
	}

	public virtual void Dispose()
	{
		foreach( MeshNode node in m_skeleton.Values ) //allValues )
		{
			if (node != null)
				node.Dispose();
		}
		
		m_skeleton.Clear(); //[m_skeleton removeAllObjects];
	}
	
	public void addNode( string name ) //NSString*
	{
		MeshNode node = new MeshNode( name ); //MeshNode* node 
		m_skeleton[name] = node;
	}		

	public MeshNode getNode( string name )
	{
		MeshNode node = null;
		// A null name returns null instead of reaching the dictionary, which would throw on a null
		// key.
		if( name != null )
			m_skeleton.TryGetValue( name, out node );
		return node;
	}

	public void removeNode( string name ) //NSString*
	{
		m_skeleton.Remove( name );
	}
	
	public void replaceNode( string oldName, string newName )
	{
		// The indexer throws KeyNotFoundException when oldName is absent, so the old name must
		// exist.
		MeshNode meshNode = m_skeleton[ oldName ];
		m_skeleton.Remove( oldName );
		
		m_skeleton[ newName ] = new MeshNode( newName );
	}

}
