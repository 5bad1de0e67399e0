/*
 * Configures the base material under the name "effect_light", with a shader file the caller
 * chooses and "effect_light_g" as the second shader, and keeps the base unit quad.
 */
using ELROREL;


public class MaterialEffectLight : Material
{
	//init:
	public MaterialEffectLight( string shader ) : base( "effect_light", shader, "effect_light_g" ) //initWithName:book:"effect_light"
	{
	}
	
	public override void Dispose() //dealloc
	{
		base.Dispose();
	}		
	
	//- (void)render:(RenderableInstance*)instance
	public override void render( RenderableInstance instance, float depth )
	{	
	}

	//- (void)renderGBuffer:(RenderableInstance*)instance
	public override void renderGBuffer( RenderableInstance instance, float depth = 0.0f ) //RenderableInstance*, float
	{
	}
};
