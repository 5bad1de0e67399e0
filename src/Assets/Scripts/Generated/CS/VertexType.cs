/// <summary>
/// Names the vertex attributes, numbered from zero; eVertexTypeLast counts them.
/// </summary>
public enum VertexType
{
	eVertexPosition = 0,
	eVertexNormal,
	eVertexTexCoord,
	eVertexColour,
	eVertexTypeLast
}
