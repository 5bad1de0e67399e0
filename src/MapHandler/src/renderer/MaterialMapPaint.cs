/*
 * Configures the base material with the name and shader "map_paint" and no second shader, so only
 * one shader asset is requested, alongside the base unit quad.
 */
using ELROREL;


public class MaterialMapPaint : Material
{
	//initWithNothing
	public MaterialMapPaint() : base( "map_paint", "map_paint", null) //initWithName:shader:"map_paint"
	{
	}
	
	public override void Dispose() //dealloc
	{
		base.Dispose();//[super dealloc];
	}
	
	//- (void)render:(RenderableInstance*)instance
	public override void render( RenderableInstance instance, float depth = 0.0f )
	{
	}
	
	//- (void)renderGBuffer:(RenderableInstance*)instance
	public override void renderGBuffer( RenderableInstance instance, float depth = 0.0f ) //RenderableInstance*, float
	{
	}
}
