/*
 * Water material on the "water" shader and the "default-g" second shader, holding 32 default
 * texture handles. render casts its instance to RenderableInstanceWater, which throws for any
 * other instance type.
 */
using ELROREL;


public class MaterialWater : Material
{
	private AssetHandle[] m_waterTextures = Arrays.InitializeWithDefaultInstances<AssetHandle>( 32 );//AssetHandle*, []
	
	//init
	public MaterialWater() : base( "water", "water", "default-g")//initWithName:"water"
	{
	}
	
	public override void Dispose()
	{
		base.Dispose();//[super dealloc];
	}

	//- (void)render:(RenderableInstance*)instance
	public override void render( RenderableInstance instance, float depth )
	{
		RenderableInstanceWater instanceWater = (RenderableInstanceWater)(instance);
	}
		
	public override void renderGBuffer( RenderableInstance instance, float depth = 0.0f ) //RenderableInstance*, float
	{
	}

}
