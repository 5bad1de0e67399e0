/*
 * Configures the base material with the name and shader "map_desat" and no second shader, so only
 * the main shader asset is requested; the base quad is still built.
 */
using ELROREL;


public class MaterialMap : Material
{
	//initWithNothing
	public MaterialMap() : base ("map_desat", "map_desat", null) //initWithName:shader:"map_desat"
	{		
	}
	
	public override void Dispose() //dealloc
	{
		base.Dispose();//[super dealloc];
	}

	//- (void)render:(RenderableInstance*)instance
	public override void render( RenderableInstance instance, float depth = 0.0f ) //(RenderableInstance*, float)
	{		
	}

	//- (void)renderGBuffer:(RenderableInstance*)instance
	public override void renderGBuffer( RenderableInstance instance, float depth = 0.0f ) //RenderableInstance*, float
	{
	}
}
