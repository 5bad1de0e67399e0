/*
 * Configures the base material with the name and shader "point_light" and no second shader, so
 * only the main shader asset is requested; the base quad is kept.
 */
using UnityEngine;
using ELROREL;


public class MaterialPointLight : ELROREL.Material
{
	//initWithNothing
	public MaterialPointLight() : base ("point_light", "point_light", null) //initWithName:"point_light"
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
		
	//- (void)renderGBuffer:(RenderableInstance*)instance
	public override void renderGBuffer( RenderableInstance instance, float depth = 0.0f ) //RenderableInstance*, float
	{
	}
}
