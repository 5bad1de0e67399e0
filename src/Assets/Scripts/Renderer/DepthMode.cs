// the numbers the renderer XML gives in a layer's "depth" and "gdepth"
public enum DepthMode
{
	eDepthNone = 0,
	eDepthTest,
	eDepthWrite,
	eDepthTestWrite
}
