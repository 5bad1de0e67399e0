/*
 * Unexplored-room material whose name and second shader follow the room specular reflection
 * feature. When it is on, the name is "room_unexplored" with "default-g"; when it is off, the name
 * is "room_unexplored_nospec" with no second shader.
 */
using UnityEngine;
using ELROREL;


public class MaterialRoomUnexplored : ELROREL.Material
{
	//init
	public MaterialRoomUnexplored() : base( GameSettings.it().getFeature( eFeature.eFeatureRoomSpecularReflection ) ? "room_unexplored" 
		: "room_unexplored_nospec", GameSettings.it().getShader( eShader.eShaderRoomUnexplored ), 
		GameSettings.it().getFeature( eFeature.eFeatureRoomSpecularReflection ) ? "default-g" : null ) //initWithName:"room
	{
	}
	
	public override void Dispose()
	{
		base.Dispose();//[super dealloc];
	}

	//- (void)render:(RenderableInstance*)instance
	public override void render( RenderableInstance instance, float depth )
	{
		// The explicit cast throws for any instance that is not a RenderableInstanceRoom, and a
		// room that is not ready makes render return at once.
		RenderableInstanceRoom roomInstance = (RenderableInstanceRoom)instance;
		if( !roomInstance.isReady() )
		{
			return;
		}
	}
	
	public override void renderGBuffer( RenderableInstance instance, float depth = 0.0f ) //RenderableInstance*, float
	{
	}
}
