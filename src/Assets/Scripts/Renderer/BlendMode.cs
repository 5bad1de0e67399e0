// the numbers the renderer XML gives in a layer's "blend" and "gblend"
public enum BlendMode
{
	eBlendNone = 0,
	eBlendAlpha,
	eBlendAdditiveAlpha,
	eBlendPremultipliedAlpha
}
