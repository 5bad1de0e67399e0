/*
 * Configures the base material with the name and shader "effect" and the second shader
 * "default-g", and keeps the base unit quad.
 */
using ELROREL;


public class MaterialEffect : Material
{
	//initWithNothing
	public MaterialEffect() : base( "effect", "effect", "default-g") //initWithName@"effect"
	{
	}
	
	public override void Dispose() //void dealloc
	{
		base.Dispose();
	}		
	
	//- (void)render:(RenderableInstance*)instance
	public override void render( RenderableInstance instance, float depth )
	{	
	}

	public override void renderGBuffer( RenderableInstance instance, float depth = 0.0f ) //RenderableInstance*, float
	{
	}
};
