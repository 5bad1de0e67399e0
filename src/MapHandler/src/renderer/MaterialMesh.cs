/*
 * Mesh material named "mesh", whose main shader file comes from GameSettings for eShaderMesh,
 * paired with "mesh-g"; GameSettings must exist before construction.
 */
using UnityEngine;
using ELROREL;


public class MaterialMesh : ELROREL.Material
{
	//initWithNothing
	public MaterialMesh() : base( "mesh", GameSettings.it().getShader( eShader.eShaderMesh ), "mesh-g") //initWithName@"mesh"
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
