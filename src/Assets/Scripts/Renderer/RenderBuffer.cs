// in the order of GlobalMembersRendererEnums.s_renderBufferConvertNames
public enum RenderBuffer
{
	eRenderInvalid = -1,
	/// <summary>
	/// Each buffer is followed by its depth buffer, so eRenderLast counts twelve; eRenderInvalid
	/// sits below zero.
	/// </summary>
	eRenderGBuffer = 0,
	eRenderGBufferDepth,
	eRenderColour,
	eRenderColourDepth,
	eRenderAux0,
	eRenderAux0Depth,
	eRenderAux1,
	eRenderAux1Depth,
	eRenderAux2,
	eRenderAux2Depth,
	eRenderAux3,
	eRenderAux3Depth,
	eRenderLast
}
