// in the order of the names GlobalMembersRendererHelper.getMaterialType reads
public enum MaterialType
{
	eMaterialDefault = 0,
	eMaterialNormal,
	eMaterialMesh,
	eMaterialMeshSkinned,
	eMaterialRoom,
	eMaterialRoomUnexplored,
	eMaterialRoomTest,
	eMaterialPointLight,
	eMaterialShadow,
	eMaterialWater,
	eMaterialLava,
	eMaterialLavaUnexplored,
	eMaterialEffect,
	eMaterialEffectLight,
	eMaterialMapDesat,
	eMaterialMapPaint,
	/// <summary>
	/// eMaterialTypeLast is 16, the count of distinct material types; the aliases below reuse
	/// earlier values instead of adding new types.
	/// </summary>
	eMaterialTypeLast,

	eMaterialMap = eMaterialMapDesat,
	MATERIAL_NORMAL = eMaterialMesh,
	MATERIAL_SKINNED = eMaterialMeshSkinned
}
