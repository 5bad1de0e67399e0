/*
 * Room material whose name follows the room specular reflection feature: "room" when it is on and
 * "room_nospec" when it is off. The name also picks the Unity material. The shader comes from
 * GameSettings for eShaderRoom, and "default-g" is always the second shader.
 */
using UnityEngine;
using ELROREL;


public class MaterialRoom : ELROREL.Material
{
	public static int s_diffuseTextureIndex = 0;
	
	//init
	public MaterialRoom() : base( GameSettings.it().getFeature( eFeature.eFeatureRoomSpecularReflection ) ? "room" : "room_nospec", GameSettings.it().getShader( eShader.eShaderRoom ), "default-g") //initWithName:"room"
	{
	}
	
	public override void Dispose()
	{
		base.Dispose();//[super dealloc];
	}

	//- (void)render:(RenderableInstance*)instance
	public override void render( RenderableInstance instance, float depth )
	{
	}
	
	public override void renderGBuffer( RenderableInstance instance, float depth = 0.0f ) //RenderableInstance*, float
	{
	}
}
