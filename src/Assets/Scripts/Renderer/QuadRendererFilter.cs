/// <summary>
/// Quad texture sampling: point (nearest) at zero or bilinear filtering.
/// </summary>
public enum QuadRendererFilter
{
	eQuadPoint = 0,
	eQuadBilinear
}
