/*
 * Material named "Room Test" on the "room" shader and the "default-g" second shader. It starts a
 * frame counter at zero and holds a default reflection texture handle. Its name is also the
 * Resources path under "Materials/" used for its Unity material.
 */
using UnityEngine;
using ELROREL;


public class MaterialRoomTest : ELROREL.Material
{
	private float m_frameCounter;
	private AssetHandle m_reflectionTexture = new AssetHandle();//AssetHandle
	
	//initWithNothing
	public MaterialRoomTest() : base ( "Room Test", "room", "default-g" )//initWithName:"Room Test"
	{
		m_frameCounter = 0;
	}

	public override void Dispose()
	{
		base.Dispose();//dealloc [super dealloc]
	}

	//--------------

	//- (void)render:(RenderableInstance*)instance
	public override void render( RenderableInstance instance, float depth )
	{
	}

	//- (void)renderGBuffer:(RenderableInstance*)instance
	public override void renderGBuffer( RenderableInstance instance, float depth = 0.0f ) //RenderableInstance*, float
	{
	}
}
