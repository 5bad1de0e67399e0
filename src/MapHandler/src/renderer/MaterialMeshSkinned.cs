/*
 * Skinned mesh material named "mesh_skinned", whose main shader file comes from GameSettings for
 * eShaderMeshSkinned, paired with "mesh_skinned-g"; GameSettings must exist first.
 */
using UnityEngine;
using ELROREL;


public class MaterialMeshSkinned : ELROREL.Material
{
	//init
	public MaterialMeshSkinned() : base( "mesh_skinned", GameSettings.it().getShader( eShader.eShaderMeshSkinned ), "mesh_skinned-g") //initWithName::"mesh_skinned"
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
