/*
 * Declares MeshStream with a constructor and a Dispose method and no stored data.
 */
using UnityEngine;


public class MeshStream
{
	public MeshStream()
	{
	}
	
	public virtual void Dispose()
	{
	}
}
