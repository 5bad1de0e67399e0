/*
 * Material named and shaded "shadow", with no second shader. Calling render throws a plain
 * Exception, while renderGBuffer returns without effect.
 */
using System;
using ELROREL;


public class MaterialShadow : Material
{
	//initWithNothing
	public MaterialShadow() : base ( "shadow", "shadow", null ) //initWithName:"shadow"
	{
	}
	
	public override void Dispose()
	{
		base.Dispose();//[super dealloc];
	}

	//- (void)render:(RenderableInstance*)instance
	public override void render(RenderableInstance instance, float depth = 0.0f )
	{
        throw new Exception();
	}
	
	//- (void)renderGBuffer:(RenderableInstance*)instance
	public override void renderGBuffer( RenderableInstance instance, float depth = 0.0f ) //RenderableInstance*, float
	{
	}
}
